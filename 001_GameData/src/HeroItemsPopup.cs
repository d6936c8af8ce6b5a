/*
 * Shows the player's owned items for one equipment slot and lets the player equip, unequip or sell
 * them. OnConfigure reads `slot`, so it has to be assigned before configuration runs. It builds
 * one row per matching owned item from itemPrototype, fills itemContainers in order, and marks the
 * row holding the equipped item as accepted. Row taps change the equipped item through
 * Save.Current.Player. The sell button runs a yes/no prompt coroutine that removes the item, pays
 * half its cost and packs the remaining rows upward. `_items` and `_acceptedItem` are shared by
 * the tap handlers and the tutorial coroutine.
 */
using System;
using System.Collections.Generic;
using RalteNex;
using GameData;
using UnityEngine;

public class HeroItemsPopup : Popup
{
	public HeroItemsPopupItem		itemPrototype;
	public Transform[]						itemContainers;
	public PPButtonBase				okButton;
	[HideInInspector]
	public PlayerItemSlot							slot;
	
	protected override void OnConfigure()
	{
		var player = Save.Current.Player;
		var currentItem = player.GetEquippedItem(slot);
		// The capacity is the smaller of the owned-item count and the container count, because the
		// loop never makes more rows than there are containers.
		_items = new List<HeroItemsPopupItem>(Mathf.Min(player.Items.Count, itemContainers.Length));
		// `i` counts filled containers and `j` walks the owned items; `i` only advances when a row
		// is made, so skipped items leave no gaps. Example: 3 containers and items [hat, sword,
		// hat] for the hat slot put rows in containers 0 and 1.
		for (int i = 0, j = 0; i < itemContainers.Length && j < player.Items.Count; ++j)
		{
			var playerItem = player.Items[j];
			if (playerItem == null || playerItem.Item == null)
			{
				continue;
			}
			if (playerItem.Item.slot != slot)
			{
				continue;
			}
			var item = (HeroItemsPopupItem)Instantiate(itemPrototype, itemContainers[i].position, Quaternion.identity);
			item.transform.parent = itemContainers[i];
			// Chains the row's opacity to this popup's controller so the rows fade together with
			// the popup.
			item.opacityController.opacityController = opacityController;
			item.Configure(playerItem.Item, playerItem.IsNew);
			// The match is by reference to the equipped Item. If two owned entries hold the same
			// Item, the later row takes the accepted mark and the earlier one is cleared.
			if (playerItem.Item == currentItem)
			{
				if (_acceptedItem != null)
				{
					_acceptedItem.Accept(false);
				}
				_acceptedItem = item;
				_acceptedItem.Accept(true);
			}
            item.itemButton.Tap = OnItemTap;
            item.sellButton.Tap = OnItemSell;
			item.gameObject.SetActive(true);
            _items.Add(item);
            // The row already received IsNew in Configure, so the new badge shows on this opening
            // only and is cleared in the save from now on.
            playerItem.IsNew = false;
			i++;
		}
	}
	
	protected override void OnOpen()
	{
		okButton.Tap = Close;
		if (ShopPopup.isTutorialActive)
		{
			StartCoroutine("ShopTutorial");
		}
	}

	/// <summary>
	/// Tutorial step: blocks all input, then enables only the tutorial item's row if it is not
	/// already equipped. It shows an arrow and polls until that row is tapped; the tap still goes
	/// through OnItemTap. Then it enables OK with its own arrow and waits for it.
	/// </summary>
	System.Collections.IEnumerator ShopTutorial()
	{
		okButton.ShouldReceiveInput = false;
		for (int i = 0; i < _items.Count; ++i)
		{
			var it = _items[i];
			it.iconButton.ShouldReceiveInput = false;
			it.itemButton.ShouldReceiveInput = false;
			it.sellButton.ShouldReceiveInput = false;
		}

		var item = ShopPopup.tutorialItem;
		if (item != null)
		{
			for (int i = 0; i < _items.Count; ++i)
			{
				var it = _items[i];
				if (it.item == item && _acceptedItem != it)
				{
					it.itemButton.ShouldReceiveInput = true;
					var pos = it.itemButton.transform.position;
					pos.x -= 5f;
					var msg = (BattleTutorialMessageArrow)GameObject.Instantiate(WorldMap.current.tutorialMessagePrototype, pos, Quaternion.identity);
					// The arrow's direction flags come from the signs of the button's world x and
					// y.
					msg.right = pos.x > 0;
					msg.down = pos.y < 0;
					msg.text = Localization.GetMessage("Tutorial.Shop.4");
                	while (!it.itemButton.fireAction)
                	{
                		yield return null;
                	}
                	msg.Close();
					it.itemButton.ShouldReceiveInput = false;
					break;
				}
			}
		}

		okButton.ShouldReceiveInput = true;
		var closePos = okButton.transform.position;
		closePos.x -= 5f;
		var closeMsg = (BattleTutorialMessageArrow)GameObject.Instantiate(WorldMap.current.tutorialMessagePrototype, closePos, Quaternion.identity);
		closeMsg.right = true;
		closeMsg.down = true;
		closeMsg.text = Localization.GetMessage("Tutorial.Shop.Close");
		while (!okButton.fireAction)
		{
			yield return null;
		}
		closeMsg.Close();
	}
	
	/// <summary>
	/// ComponentReference is cast to the row. Tapping the accepted row unequips the slot; tapping
	/// any other row moves the accepted mark there and equips its Item.
	/// </summary>
	void OnItemTap(PPButtonBase button)
	{
		var item = (HeroItemsPopupItem)button.ComponentReference;
		if (_acceptedItem == item)
		{
			_acceptedItem.Accept(false);
			_acceptedItem = null;
			Save.Current.Player.SetEquippedItem(slot, null);
		}
		else
		{
			if (_acceptedItem != null)
			{
				_acceptedItem.Accept(false);
			}
			_acceptedItem = item;
			_acceptedItem.Accept(true);
			Save.Current.Player.SetEquippedItem(slot, item.item);
		}
	}

    void OnItemSell(PPButtonBase button)
    {
        var item = (HeroItemsPopupItem)button.ComponentReference;
		StartCoroutine("SellItem", item);
    }

    /// <summary>
    /// The prompt is placed 5 units nearer in z so it sits in front. The coroutine waits while the
    /// prompt exists and stops unless "yes" was seen before it closed. After a sale it rebuilds the
    /// layout from the containers rather than from `_items`.
    /// </summary>
    System.Collections.IEnumerator SellItem(HeroItemsPopupItem item)
    {
	    var popup = PromptPopup.Create(transform.position.z - 5f, Localization.GetMessage("Hero.SellPrompt"));
    	bool yes = false;
    	while (popup)
    	{
    		if (popup.currentEvent == "yes")
    		{
    			yes = true;
    			break;
		    }
		    yield return null;
    	}

    	if (!yes)
    	{
    		yield break;
		}
		
		var p = Save.Current.Player;
		bool sold = false;
		// Searching from the end removes exactly one entry, the last one that references this
		// Item.
		for (int i = p.Items.Count - 1; i >= 0; --i)
		{
			if (p.Items[i].Item == item.item)
			{
				p.Items.RemoveAt(i);
				sold = true;
				break;
			}
		}

		// If no entry matched, nothing is paid and the row stays.
		if (!sold)
		{
			yield break;
		}

        if (_acceptedItem == item)
        {
            _acceptedItem = null;
            Save.Current.Player.SetEquippedItem(this.slot, null);
		}

		// Integer division, matching the row's sell label: a cost of 75 pays 37.
		Save.Current.Player.AddGold(item.item.cost / 2);

		var items = new List<HeroItemsPopupItem>(itemContainers.Length);
		for (int i = 0; i < itemContainers.Length; i++)
		{
			// Only the first row under each container is taken. The sold row is still parented
			// here until the end, so it is excluded explicitly.
			var it = itemContainers[i].GetComponentInChildren<HeroItemsPopupItem>();
			if (it != null && it != item)
			{
				items.Add(it);
			}
		}

		// Sorts by descending y so the top rows come first; rows with equal y compare as 0.
		items.Sort((a, b) =>
		{
			var pa = a.transform.position;
			var pb = b.transform.position;
			if (pb.y > pa.y)
			{
				return 1;
			}
			if (pa.y > pb.y)
			{
				return -1;
			}
			return 0;
		});
		
		// Rows are reparented to containers from index 0 upward and snapped to their origin, which
		// closes the gap left by the sold row.
		int container = 0;
		for (int i = 0; i < items.Count; i++)
		{
			var it = items[i];
			var t = it.transform;
			t.parent = this.itemContainers[container];
			t.localPosition = Vector3.zero;
			container++;
		}
		
		Destroy(item.gameObject);
	}
    
    /// <summary>
    /// Rows created in OnConfigure, read by the tutorial coroutine.
    /// </summary>
    List<HeroItemsPopupItem>	_items;
    /// <summary>
    /// Row currently shown as equipped, or null when the slot is empty.
    /// </summary>
    HeroItemsPopupItem		_acceptedItem;
}
