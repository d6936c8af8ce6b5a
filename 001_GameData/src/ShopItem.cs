/*
 * Base class for a shop entry owned by a ShopEvent. Its amount and enabled flag are saved under
 * the shop's "items" entry, keyed by the GameObject name. Subclasses override icon, cost,
 * availability, purchase and hint. The base Buy runs the named onBuy map script with this item, if
 * one is set, and then refreshes the whole map. Subclasses apply their own effect first and then
 * return base.Buy().
 */
using UnityEngine;
using System.Collections;
using RalteNex;

public class ShopItem : MonoBehaviour
{
    [WorldMapEvent(typeof(ShopItem))]
    public string onBuy;
    public int startAmount = -1;
    public bool startEnabled = true;

    public ShopEvent shop { get; set; }

    public int amount
    {
        // Falls back to startAmount when the save holds no "amount".
        get { return config.Int("amount", startAmount); }
        set { configW["amount"] = value; }
    }

    public bool isEnabled
    {
        get { return config.Bool("enabled", startEnabled); }
        set { configW["enabled"] = value; }
    }

    public ElementaryDictionary configW {
        // shop must be set before the first write.
        get { return _config ?? (_config = shop.configW.DictionaryW("items").DictionaryW(name)); }
    }
    private ElementaryDictionary _config;

    public ElementaryDictionary config {
        get { return _config; }
    }
    
    public virtual void Configure(ElementaryDictionary config)
    {
        _config = config;
    }

    public virtual PPSpriteBundle GetIconBundle()
    {
        return null;
    }

    public virtual string GetIconSprite(out ShopItemIconPosition position)
    {
        position = ShopItemIconPosition.Center;
        return null;
    }

    public virtual string GetComment()
    {
        return null;
    }

    /// <summary>
    /// Every item costs 1 unless a subclass overrides this.
    /// </summary>
    public virtual int GetCost()
    {
        return 1;
    }

    public virtual bool CanBeBought()
    {
        return true;
    }

    public virtual IEnumerator Buy()
    {
        if (!string.IsNullOrEmpty(onBuy))
        {
            // The map refresh waits until the script coroutine has finished.
            yield return shop.node.map.script.StartCoroutine(onBuy, this);
        }
        shop.node.map.Refresh();
    }

    public virtual bool HasHint() { return false;}

    public virtual IEnumerator ShowHint() { return null;}
}
