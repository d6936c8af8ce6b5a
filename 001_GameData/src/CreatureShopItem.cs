/*
 * Sells one unit of a creature per purchase. The cap is the player's Leadership attribute divided
 * by the creature's leadership. GetComment and CanBeBought each total the units of the same class
 * across the player's available armies and compare that total with the cap. Buy adds one creature
 * and then runs the base purchase.
 */
using System.Collections;
using UnityEngine;
using GameData;

public class CreatureShopItem : ShopItem
{
    public CreatureMetadata creature;

    public override RalteNex.PPSpriteBundle GetIconBundle()
    {
        return creature.iconSpriteBundle;
    }

    public override string GetIconSprite(out ShopItemIconPosition position)
    {
        position = ShopItemIconPosition.Bottom;
        return creature.iconSprite;
    }
    
    public override string GetComment()
    {
        // Integer division truncates, so Leadership 250 with a creature leadership of 60 allows 4.
        int allowed = GameData.Save.Current.Player.GetAttributeValue(PlayerAttribute.Leadership) / creature.leadership;
        int bought = 0;
        // Matching is by className, so units of this creature in every army slot count toward the
        // cap.
        foreach (PlayerArmy p in GameData.Save.Current.Player.AvailableArmy)
            if (p != null && p.Creature != null && p.Creature.className == creature.className)
            {
                bought += p.Count;
            }
        // The count turns green once the cap is reached, for example "<color=#6f6>4</color>/4",
        // and stays white while it is below.
        if (bought >= allowed)
            return string.Format("<color=#6f6>{0}</color>/{1}", bought.ToString(), allowed.ToString());
        return string.Format("<color=#fff>{0}</color>/{1}", bought.ToString(), allowed.ToString());
    }

    public override int GetCost()
    {
        return creature.cost;
    }

    public override bool CanBeBought()
    {
        GameData.Player player = GameData.Save.Current.Player;

        int limit = player.GetAttributeValue(PlayerAttribute.Leadership) / creature.leadership;

        int count = 0;
        for (int i = 0; i < player.AvailableArmy.Count; ++i)
        {
            PlayerArmy pa = player.AvailableArmy[i];
            if (pa != null && pa.Creature != null && pa.Creature.className == creature.className)
                count += pa.Count;
        }
        // Buying is refused at the cap itself, so with a cap of 4 the fifth unit cannot be bought.
        return count < limit;
    }

    public override System.Collections.IEnumerator Buy()
    {
        GameData.Save.Current.Player.AddCreatures(creature, 1);
        return base.Buy();
    }

    public override bool HasHint() { return true;}

    public override IEnumerator ShowHint()
    {
        UnitInfoShortPopup popup = WorldMap.current.MakeUnitShortInfo(creature);
        popup.transform.Translate(0, 0, -5);
        while (popup)
        {
            yield return null;
        }
        
    }
}
