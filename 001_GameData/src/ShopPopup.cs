/*
 * Lays out one slot per entry in items in a row centered on slots, and keeps the gold label in
 * step with the player's gold through the GoldChanged event. items must be filled before
 * OnConfigure runs, because the slots are created from it then. On open it may start a one-time
 * shop tutorial. The tutorial picks the first free, in-stock, buyable player item and blocks every
 * other button until the player buys it. Destroying the popup unsubscribes from gold changes and
 * stores the save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RalteNex;

public class ShopPopup : Popup
{
	public const string TutorialId = "shop";
	public static bool isTutorialActive;
	public static Item tutorialItem;
	
	public Transform slots;
	public ShopPopupItemSlot slotPrototype;
    public float slotsSpacing;
	public PPButtonBase closeButton;
	public TextMesh goldText;
	public BattleTutorialMessageArrow tutorialMessagePrototype;
	ShopPopupItemSlot[] _slots;
	BattleTutorialMessageArrow _msg;
	
	public List<ShopItem> items { get; private set; }
	public bool locked { get; set; }

	public ShopPopup()
	{
		items = new List<ShopItem>(3);
	}
	
	public void Refresh()
	{
		foreach (var slot in _slots)
		{
			slot.Refresh();
		}
	}

	public void SetTutorialClose()
	{
		// OnOpen turned the close button off for the tutorial; this turns it back on once the slot
		// finishes the tutorial purchase.
		closeButton.ShouldReceiveInput = true;
		var pos = closeButton.transform.position;
		pos.z = pos.z - 5.0f;
		_msg = (BattleTutorialMessageArrow)Instantiate(tutorialMessagePrototype, pos, Quaternion.identity);
		_msg.right = true;
		_msg.text = Localization.GetMessage("Tutorial.Shop.Close");
	}
    
    protected override void OnConfigure()
    {
        base.OnConfigure();

		var pos = slots.position;
		// Shifts the first slot left so the row is centered; with 3 items and spacing 2, x moves
		// by -2, placing slots at -2, 0 and +2.
		pos.x -= (items.Count - 1) * 0.5f * slotsSpacing;
		_slots = new ShopPopupItemSlot[items.Count];
		for (var i = 0; i < items.Count; ++i)
		{
			var slot = (ShopPopupItemSlot)Instantiate(slotPrototype, pos, Quaternion.identity);
			slot.transform.parent = slots;
			slot.opacityController.opacityController = opacityController;
            pos.x += slotsSpacing;
			slot.popup = this;
			slot.item = items[i];
			_slots[i] = slot;
			slot.gameObject.SetActive(true);
		}

		goldText.text = GameData.Save.Current.Player.Gold.ToString();
		GameData.Save.Current.Player.GoldChanged += OnGoldChanged;
    }
	
	void OnGoldChanged(object sender, EventArgs e)
	{
		goldText.text = GameData.Save.Current.Player.Gold.ToString();
	}
    
    protected override void OnOpen()
    {
        base.OnOpen();
		
        closeButton.Tap += Close;
		
		// The tutorial is marked completed as soon as a candidate is found, so it never repeats
		// even if the player closes without buying.
		if (!GameData.Save.Current.Progress.disableTutorial && !GameData.Save.Current.Progress.completedTutorials.Contains(TutorialId))
		{
			int tutorialShopIndex = -1;
			for (var i = 0; i < _slots.Length; ++i)
			{
				var ps = _slots[i].item as PlayerItemShopItem;
				if (ps == null)
					continue;
				
				if (ps.amount > 0 && ps.CanBeBought() && ps.GetCost() == 0)
				{
					GameData.Save.Current.Progress.completedTutorials.Add(TutorialId);
					isTutorialActive = true;
					tutorialItem = ps.item;
					tutorialShopIndex = i;
					break;
				}
			}
			
			if (isTutorialActive)
			{
				closeButton.ShouldReceiveInput = false;
				for (var i = 0; i < _slots.Length; ++i)
				{
					var s = _slots[i];
					if (i == tutorialShopIndex)
					{
						s.hintButton.ShouldReceiveInput = false;
						var msg = (BattleTutorialMessageArrow)Instantiate(tutorialMessagePrototype);
						msg.text = Localization.GetMessage("Tutorial.Shop.1");
						s.ShowTutorialMessage(msg);
						// Integer division picks the side: with 3 slots, 3/2 is 1, so only index 2
						// gets a right-facing arrow.
						if (i > _slots.Length / 2)
							msg.right = true;
					}
					else
					{
						s.buyButton.ShouldReceiveInput = false;
						s.hintButton.ShouldReceiveInput = false;
					}
				}
			}
		}
		
    }

	protected override void OnClose()
	{
		if (_msg)
		{
			_msg.Close();
			_msg = null;
		}
	}

	protected override void OnDestroy()
	{
		// Matches the subscription made in OnConfigure.
		GameData.Save.Current.Player.GoldChanged -= OnGoldChanged;
        GameData.Save.Current.Store();
		base.OnDestroy();
	}
	
}
