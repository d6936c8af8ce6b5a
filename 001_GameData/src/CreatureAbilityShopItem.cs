/*
 * Sells a creature ability that is recorded as a boolean save variable. The item can be bought
 * while the variable named by flagName differs from flagValue. Buying writes flagValue, rechecks
 * achievements and then runs the base purchase coroutine. The hint looks up the action at
 * creatureAbilityIndex on the creature and shows its localized title and text.
 */
using System.Collections;
using GameData;
using UnityEngine;
using RalteNex;

public class CreatureAbilityShopItem : ShopItem
{
    [Flag]
    public string flagName;
    public bool flagValue = true;
    public PPSpriteBundle iconBundle;
    [PPSpriteProperty("@iconBundle")]
    public string iconSprite;
    public Creature creature;
    public int creatureAbilityIndex;
    public int cost;

    public override PPSpriteBundle GetIconBundle()
    {
        return iconBundle;
    }

    public override string GetIconSprite(out ShopItemIconPosition position)
    {
        position = ShopItemIconPosition.Center;
        return iconSprite;
    }

    public override int GetCost()
    {
        return cost;
    }

    public override bool CanBeBought()
    {
        // A missing variable reads as false. With the default flagValue of true, an unset flag
        // leaves the item buyable, and once it has been bought the values match.
        return (GameData.Save.Current.Variables.Data.Bool(flagName, false) != flagValue);
    }

    public override System.Collections.IEnumerator Buy()
    {
        GameData.Save.Current.Variables.Data[flagName] = flagValue;
        
        AchievmentHelper.CheckVariables();
        
        return base.Buy();
    }

    public override bool HasHint()
    {
        // ShowHint indexes specialActions without checks, so it depends on this returning true
        // first.
        return creature != null && 
            creature.specialActions != null &&
            creatureAbilityIndex >= 0 &&
            creatureAbilityIndex < creature.specialActions.Length &&
            creature.specialActions[creatureAbilityIndex] != null;
    }

    public override IEnumerator ShowHint()
    {
        CreatureAction action = creature.specialActions[creatureAbilityIndex];
        Localization.Load("Actions");
        InfoPopup popup = WorldMap.current.MakeInfo(
            Localization.GetMessage("Actions." + action.className + ".Title"),
            Localization.GetMessage("Actions." + action.className + ".Text"),
            action.iconSpriteBundle,
            action.iconSprite);
        popup.transform.Translate(0, 0, -5);
        // A destroyed Unity object compares as false, so the coroutine ends when the popup is
        // closed.
        while (popup)
        {
            yield return null;
        }
    }
}
