/*
 * Lists test levels as buttons once loading is done, then hides the loader.
 */
using System;
using System.Collections;
using UnityEngine;

public class MainMenuSoundScreen : MonoBehaviour
{
	public PPBackground background;
	public Transform levels;
	
	private IEnumerator Start()
	{
		var loader = Loader.FinishLoading();
		
		while (GlobalSingletonBehaviour<PPTextureManager>.current.isLoading ||
				GlobalSingletonBehaviour<PPSoundManager>.current.isLoading)
		{
			yield return null;
		}
		
		var levels = this.levels.GetComponentsInChildren<PPSpriteButton>();
		foreach (var l in levels) l.Tap = OnLevelTap;
		
		yield return loader.Hide();
	}
	
	private void OnLevelTap(PPButtonBase button)
	{
		// A negative Index loads the scene named by Tag. Any other index starts the battle named
		// by Tag.
		if (button.Index < 0)
		{
			Application.LoadLevel(button.Tag);
		}
		else
		{
			BattleScene.StartBattle(button.Tag);
		}
	}
}
