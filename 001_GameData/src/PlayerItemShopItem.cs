/*
 * Sells an Item the player can own only once. CanBeBought and Buy both search the player's items
 * for this exact item reference. A purchase adds the item marked as new and sets the player's
 * NotifyHero flag, then runs the base purchase.
 */
using System.Collections;
using GameData;
using RalteNex;

public class PlayerItemShopItem : ShopItem
{
    public Item item;

    public override PPSpriteBundle GetIconBundle()
    {
        return item.iconBundle;
    }

    public override string GetIconSprite(out ShopItemIconPosition position)
    {
        position = ShopItemIconPosition.Center;
        return item.iconSprite;
    }

    public override int GetCost()
    {
        return item.cost;
    }

    public override bool CanBeBought()
    {
        return (GameData.Save.Current.Player.Items.Exists(
                x => x != null && x.Item != null && x.Item == item) == false);
    }

    public override System.Collections.IEnumerator Buy()
    {
        GameData.Player player = GameData.Save.Current.Player;
        // The ownership check is repeated here, so buying an item already owned adds nothing.
        if (player.Items.Exists(x => x != null && x.Item != null && x.Item == item))
        {
            // nothing
        } else
        {
            player.Items.Add(new PlayerItem() { 
                Item = item,
                IsNew = true
            });
            player.NotifyHero = true;
        }
        // This runs in both branches, so the onBuy script and map refresh happen even when nothing
        // was added.
        return base.Buy();
    }

    public override bool HasHint() { return true;}

    public override IEnumerator ShowHint()
    {
        ItemInfoPopup popup = WorldMap.current.MakeItemInfo(item);
        popup.transform.Translate(0, 0, -5);
        while (popup)
        {
            yield return null;
        }
    }
}
