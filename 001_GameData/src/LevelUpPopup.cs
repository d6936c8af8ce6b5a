/*
 * Level-up choice popup. It shows the next level, the Leadership gain between the current and next
 * level tables, and two attribute options from GetAttributesToLevelUp. Tapping an option applies
 * LevelUp, stores the save and closes the popup. A sound is requested in OnConfigure, played in
 * OnOpen and released in OnDestroy.
 */
using UnityEngine;
using GameData;

public class LevelUpPopup : Popup
{
	public LevelUpPopupAttribute	ability1;
	public LevelUpPopupAttribute 	ability2;
    public TextMesh                 level;
    public TextMesh                 leadership;

    [PPSoundAlias]
    public string                   sound;
    
    PPSound                         _sound;

	protected override void OnConfigure()
	{
	    base.OnConfigure();
		var player = Save.Current.Player;
	    // The player has not levelled yet, since LevelUp runs on tap, so the next level is Level +
	    // 1.
	    level.text = (player.Level + 1).ToString();
	    leadership.text = Tables.Attributes[(int)PlayerAttribute.Leadership].GetLocalizedTitle() + " +" + (Tables.Levels[player.Level + 1].Leadership - Tables.Levels[player.Level].Leadership);
		PlayerAttribute attr1;
		PlayerAttribute attr2;
		var attrCount = player.GetAttributesToLevelUp(player.Level, out attr1, out attr2);
		// With fewer or more than two options, it logs and returns. This leaves both options
		// unconfigured and the sound unrequested.
		if (attrCount != 2)
		{
            UnityEngine.Debug.LogError("No more attributes available!");
			return;
		}
		// An attribute gains 2 levels when the other one is more than 3 levels ahead, otherwise 1.
		// Example: levels 2 and 6 differ by 4, so attr1 gets +2 and attr2 gets +1.
		var attr1Inc = player.AttributeLevels[attr2] - player.AttributeLevels[attr1] > 3 ? 2 : 1;
		var attr2Inc = player.AttributeLevels[attr1] - player.AttributeLevels[attr2] > 3 ? 2 : 1;
		ability1.Configure(player, attr1, attr1Inc);
		ability2.Configure(player, attr2, attr2Inc);
        _sound = GlobalSingletonBehaviour<PPSoundManager>.current.RequestSound(sound);
	}

	protected override void OnOpen()
	{
		base.OnOpen();
	    GlobalSingletonBehaviour<PPSoundManager>.current.PlaySound(_sound);
		ability1.GetComponent<PPButtonBase>().Tap = OnAbilityTap;
		ability2.GetComponent<PPButtonBase>().Tap = OnAbilityTap;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		GlobalSingletonBehaviour<PPSoundManager>.current.ReleaseSound(_sound);
	}

	void OnAbilityTap(PPButtonBase button)
	{
		var ability = button.GetComponent<LevelUpPopupAttribute>();
		// Both handlers are cleared first so a second tap cannot level up twice.
		ability1.GetComponent<PPButtonBase>().Tap = null;
		ability2.GetComponent<PPButtonBase>().Tap = null;
		var player = Save.Current.Player;
		player.LevelUp(ability.attribute, ability.increment);
		Save.Current.Store();
		Close(button);
	}
}
