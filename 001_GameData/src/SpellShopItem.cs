/*
 * Sells a spell the player can hold only once, matched by className. Buy places it in the first
 * empty slot of the player's fixed-length Spells array, and the base purchase runs in every case.
 * The hint shows the spell's title, description and icon.
 */
using System.Collections;
using GameData;
using RalteNex;

public class SpellShopItem : ShopItem
{
    public Spell spell;
    public int cost;

    public override PPSpriteBundle GetIconBundle()
    {
        return spell.iconSpriteBundle;
    }

    public override string GetIconSprite(out ShopItemIconPosition position)
    {
        position = ShopItemIconPosition.Bottom;
        return spell.iconSprite;
    }

    public override int GetCost()
    {
        return cost;
    }

    public override bool CanBeBought()
    {
        foreach(PlayerSpell item in GameData.Save.Current.Player.Spells)
        {
            if (item != null && item.Spell != null && item.Spell.className == spell.className)
                return false;
        }
        return true;
    }

    public override System.Collections.IEnumerator Buy()
    {
        GameData.Player player = GameData.Save.Current.Player;
        // If the spell is already known, nothing changes apart from the base purchase steps.
        foreach(PlayerSpell item in player.Spells)
        {
            if (item != null && item.Spell != null && item.Spell.className == spell.className)
                return base.Buy();
        }

        for (int i = 0; i < player.Spells.Length; ++i)
        {
            PlayerSpell item = player.Spells[i];
            // A null entry, or one with no Spell, counts as an empty slot.
            if (item == null || item.Spell == null)
            {
                player.Spells[i] = new PlayerSpell() { Spell = spell };
                return base.Buy();
            }
        }

        // With every slot filled the spell is not added, yet the base script and map refresh still
        // run.
        return base.Buy();
    }

    public override bool HasHint() { return true;}

    public override IEnumerator ShowHint()
    {
        InfoPopup popup = WorldMap.current.MakeInfo(spell.title, spell.description, spell.iconSpriteBundle, spell.iconSprite);
        popup.transform.Translate(0, 0, -5);
        // The hint coroutine stays alive until the popup object is destroyed.
        while (popup)
        {
            yield return null;
        }
        
    }
}
