/*
 * Debug tools for the world map. A coroutine polls keys each frame: 1 saves or loads slot "1", D
 * opens the panel, and G starts a battle. The panel's buttons call handlers that save, load,
 * reset, unlock the map, toggle ghost mode, set the difficulty or throw an exception. Save and
 * Load build a name from "Save", a suffix and the current slot. They convert the current save with
 * ToElementary or FromElementary, and a load then reloads the running scene. Panel and button
 * visibility switch through their opacity, and labels are recolored from the save state.
 */
using UnityEngine;
using System.Collections;

public class WorldMapDebugPanel : MonoBehaviour
{
	public PPTextMesh debugButtonText;
	public PPOpacityController debugButton;
	public PPOpacityController debugPanel;
	public PPButtonBase[] difficulties;
	public PPTextMesh ghostText;
	
	void Awake()
	{
		Destroy(gameObject);
	}
	
	IEnumerator Start()
	{
		foreach (PPButtonBase difficulty in difficulties)
		{
			difficulty.Tap += OnDifficultyTap;
		}
		
		while (true)
		{
			yield return null;
			if (Input.GetKeyDown(KeyCode.Alpha1))
			{
				// Holding Ctrl, Windows or Alt while pressing 1 saves under suffix "1"; pressing 1
				// alone loads it.
				var save = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftWindows) || Input.GetKey(KeyCode.RightWindows) || Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
				if (save) Save("1");
				else Load("1");
			}
			else if (Input.GetKeyDown(KeyCode.D))
			{
				// D only opens the panel while it is hidden, so the labels are refreshed before it
				// shows.
				if (debugPanel.opacity == 0) OnButtonDebugTap();
			}
			else if (Input.GetKeyDown(KeyCode.G))
			{
				// These static mission fields are cleared before "mission1" starts.
				BattleScene.missionNode = null;
				BattleScene.missionEvent = null;
				BattleScene.checkpoint = null;
				BattleScene.StartBattle("mission1");
			}
		}
	}
	
	void Save(string suffix)
	{
		// For example, suffix "2" becomes the base name "Save-2". A null or empty suffix leaves
		// just "Save".
		if (!string.IsNullOrEmpty(suffix))
			suffix = "-" + suffix;
		GameData.SaveManager.current.Save(GameData.SaveManager.MakeSlotName("Save" + suffix, GameData.SaveManager.current.currentSlot), GameData.Save.Current.ToElementary());
	}
	
	void Load(string suffix)
	{
		if (!string.IsNullOrEmpty(suffix))
			suffix = "-" + suffix;
		
		GameData.Save.Current.FromElementary(GameData.SaveManager.current.Load(GameData.SaveManager.MakeSlotName("Save" + suffix, GameData.SaveManager.current.currentSlot)));
		// The data is replaced first, then the current scene is loaded again.
		Loader.LoadLevel(Application.loadedLevelName);
	}
	
	void Reset()
	{
		// This writes null under the bare name "Save", without MakeSlotName, so the current slot
		// is not part of the name.
		GameData.SaveManager.current.Save("Save", null);
		GameData.Save.Current.FromElementary(null);
		Loader.LoadLevel(Application.loadedLevelName);
	}
	
	void OnButtonSave1Tap()
	{
		Save("1");
	}
	
	void OnButtonLoad1Tap()
	{
		Load("1");
	}
	
	void OnButtonSave2Tap()
	{
		Save("2");
	}
	
	void OnButtonLoad2Tap()
	{
		Load("2");
	}
	
	void OnButtonSave3Tap()
	{
		Save("3");
	}
	
	void OnButtonLoad3Tap()
	{
		Load("3");
	}
	
	void OnButtonResetTap()
	{
		Reset();
	}
	
	void OnButtonUnlockTap()
	{
		WorldMap.current.UnlockMap();
	}
	
	void OnButtonDebugTap()
	{
		UpdateDifficulties();
		UpdateGhost();
		debugPanel.opacity = 1.0f;
		debugButton.opacity = 0;
	}
	
	void OnButtonCloseDebugTap()
	{
		debugButton.opacity = 1.0f;
		debugPanel.opacity = 0;
	}
	
	void OnButtonGhostTap()
	{
		GameData.Save.Current.Player.GhostMode = !GameData.Save.Current.Player.GhostMode;
		UpdateGhost();
	}
	
	void OnDifficultyTap(PPButtonBase button)
	{
		// Index is zero-based, so the log shows it plus one: Index 0 logs "1".
		Debug.Log("Set difficulty to " + (button.Index + 1));
		GameData.Save.Current.Progress.difficulty = button.Index;
		GameData.Save.Current.Store();
		UpdateDifficulties();
	}
	
	void OnButtonCrashTap()
	{
		string a = null;
		// Calling a method on a null string throws NullReferenceException.
		a.Normalize();
	}
	
	void UpdateDifficulties()
	{
		foreach (var button in difficulties)
		{
			// The button whose Index equals the stored difficulty turns yellow; all others turn
			// black.
			button.GetComponentInChildren<TextMesh>().color =
				(button.Index == GameData.Save.Current.Progress.difficulty ? Color.yellow : Color.black);
		}
	}
	
	void UpdateGhost()
	{
		ghostText.color = GameData.Save.Current.Player.GhostMode ? Color.yellow : Color.black;
	}
}
