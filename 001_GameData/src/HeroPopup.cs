/*
 * Hero screen: shows the level, an XP bar, attribute values and one button per equipment slot, and
 * opens item or army popups from there. OnConfigure gathers the attribute widgets already under
 * attributesContainer and creates one slot button per slotContainers entry. A slot tap opens a
 * HeroItemsPopup 5 units nearer in z. WaitForItems hides this popup while the child is shown, then
 * refreshes the attributes and slots. `_locked` blocks slot, army and close taps during the
 * tutorial and after the army popup starts opening. CheckTooltips runs only outside the tutorial.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalteNex;
using GameData;

public class HeroPopup : Popup
{
	public HeroPopupAttribute			attributePrototype;
	public Transform						attributesContainer;
	public TextMesh						level;
	public TextMesh 				xp;
	public PPCroppedSprite		xpFill;
	public HeroPopupSlot				slotPrototype;
	public Transform[]					slotContainers;
	public HeroItemsPopup				itemsPopupPrototype;
    public ArmyPopup                    armyPopupPrototype;
	public Tooltip						tooltipPrototype;
	public PPButtonBase					okButton;
	public PPButtonBase					armyButton;
	
	List<HeroPopupAttribute>		_attrs;
	List<HeroPopupSlot>				_slots;
	
	bool 								_locked;
	Tooltip								_tooltip;

	protected override void OnConfigure()
	{
		var player = Save.Current.Player;
		level.text = player.Level.ToString();
		_attrs = new List<HeroPopupAttribute>(attributesContainer.GetComponentsInChildren<HeroPopupAttribute>());
		// The XP target shown is the threshold stored at the current level's index.
		xp.text = string.Format(Localization.GetMessage("Hero.XP"), player.XP.ToString(), Tables.Levels[player.Level].XP.ToString());

		// The bar spans from the previous threshold to the current one, and progress is clamped to
		// [0, range]; the right crop hides the unearned fraction. Example: thresholds 100 and 300,
		// XP 150 and width 120 give range 200, progress 50 and crop floor(120*150/200)=90. This
		// needs Level >= 1 and a non-zero range.
		var xpRange = Tables.Levels[player.Level].XP - Tables.Levels[player.Level - 1].XP;
		var xpStart = Mathf.Max(0, Mathf.Min(xpRange, player.XP - Tables.Levels[player.Level - 1].XP));
		var spriteRect = xpFill.GetSpriteArea();
		xpFill.crop.right = Mathf.FloorToInt(spriteRect.width * (xpRange - xpStart) / xpRange);
		xpFill.UpdateCrop();

		_slots = new List<HeroPopupSlot>(slotContainers.Length);
		for (int i = 0; i < slotContainers.Length; ++i)
		{
			var container = slotContainers[i];
			var slot = (HeroPopupSlot)Instantiate(slotPrototype, container.position, Quaternion.identity);
			slot.transform.parent = container;
			// The container index is cast to PlayerItemSlot, so the container order must follow
			// the enum order.
			slot.Configure((PlayerItemSlot)i, opacityController);
			slot.GetComponent<PPButtonBase>().Tap = OnSlotTap;
			slot.gameObject.SetActive(true);
			_slots.Add(slot);
		}
		
		Refresh();
	}
	
	protected override void OnOpen()
	{
		okButton.Tap = OnCloseTap;
		armyButton.Tap = OnArmyTap;
		Save.Current.Player.NotifyHero = false;
		// Activate lets each slot start showing its new-item badge.
		foreach (var item in _slots) item.Activate();
		if (ShopPopup.isTutorialActive)
		{
			StartCoroutine("ShopTutorial");
		}
		else
		{
			StartCoroutine("CheckTooltips");
		}
	}

	protected override void OnClose()
	{
		okButton.Tap = null;
		armyButton.Tap = null;
		// Only CheckTooltips is stopped here; an open tooltip is closed and cleared.
		StopCoroutine("CheckTooltips");
		if (_tooltip)
		{
			_tooltip.Close();
			_tooltip = null;
		}
	}
	
	/// <summary>
	/// While `_locked` is set, OnSlotTap ignores the tutorial slot's tap, so this coroutine opens
	/// the items popup itself once fireAction is seen. OnCloseTap would also be blocked, so the
	/// coroutine calls Close(okButton) directly.
	/// </summary>
	System.Collections.IEnumerator ShopTutorial()
	{
		okButton.ShouldReceiveInput = false;
		armyButton.ShouldReceiveInput = false;
		for (int i = 0; i < _slots.Count; ++i)
		{
			_slots[i].button.ShouldReceiveInput = false;
		}
		_locked = true;
		
		var item = ShopPopup.tutorialItem;
		if (item != null)
		{
			for (int i = 0; i < _slots.Count; ++i)
			{
				if (_slots[i].slot == item.slot)
				{
					var slotButton = _slots[i].button;
					slotButton.ShouldReceiveInput = true;
					var pos = slotButton.transform.position;
					pos.x -= 5f;
					var msg = (BattleTutorialMessageArrow)GameObject.Instantiate(WorldMap.current.tutorialMessagePrototype, pos, Quaternion.identity);
					msg.right = pos.x > 0;
					msg.text = Localization.GetMessage("Tutorial.Shop.3");
                	while (!slotButton.fireAction)
                	{
                		yield return null;
                	}
                	msg.Close();
					
					pos = this.transform.position;
					pos.z -= 5f;
					var popup = (HeroItemsPopup)Instantiate(itemsPopupPrototype, pos, Quaternion.identity);
					popup.slot = item.slot;
					popup.gameObject.SetActive(true);
					StartCoroutine(WaitForItems(popup));
					slotButton.ShouldReceiveInput = false;
					break;
				}
			}
		}

		// The OK arrow appears right after the items popup is started; the coroutine does not wait
		// for that popup to finish.
		okButton.ShouldReceiveInput = true;

		var closePos = okButton.transform.position;
		closePos.x -= 5f;
		var closeMsg = (BattleTutorialMessageArrow)GameObject.Instantiate(WorldMap.current.tutorialMessagePrototype, closePos, Quaternion.identity);
		closeMsg.right = true;
		closeMsg.text = Localization.GetMessage("Tutorial.Shop.Close");
		while (!okButton.fireAction)
		{
			yield return null;
		}
		closeMsg.Close();
		Close(okButton);
	}

    /// <summary>
    /// Locks further taps and opens the army popup at this popup's position. This popup is pushed 5
    /// units back in z so the army popup is in front, and WaitForArmy closes it once the army popup
    /// shows. `_locked` is never cleared.
    /// </summary>
    void OnArmyTap(PPButtonBase button)
	{
		if (_locked)
		{
			return;
		}
		_locked = true;

        var popup = (ArmyPopup)GameObject.Instantiate(armyPopupPrototype, transform.position, Quaternion.identity);
        transform.Translate(0f, 0f, 5f);
        popup.gameObject.SetActive(true);
        StartCoroutine(WaitForArmy(popup));
	}
	
	void OnCloseTap(PPButtonBase button)
	{
		if (_locked)
		{
			return;
		}
		Close(button);
	}
	
	void OnSlotTap(PPButtonBase button)
	{
		if (_locked)
		{
			return;
		}
		// The tapped button sits on the HeroPopupSlot, which supplies the slot for the child
		// popup.
		var slotBehaviour = button.GetComponent<HeroPopupSlot>();
		var pos = transform.position;
		pos.z -= 5f;
		var popup = (HeroItemsPopup)Instantiate(itemsPopupPrototype, pos, Quaternion.identity);
		popup.slot = slotBehaviour.slot;
		popup.gameObject.SetActive(true);
		StartCoroutine(WaitForItems(popup));
	}
	
	/// <summary>
	/// Runs every frame. It first closes an open tooltip when any touch has ended. It then opens a
	/// tooltip for the first attribute whose hint button fired, 20 units above its icon and 3
	/// nearer in z, with the text "title. description.".
	/// </summary>
	IEnumerator CheckTooltips()
	{
		while (true)
		{
			if (_tooltip)
			{
				var touches = touchLayer.Touches;
				for (int i = 0; i < touches.Count; i++)
				{
					if (touches[i].State == PPTouchState.Ended)
					{
						_tooltip.Close();
						_tooltip = null;
						break;
					}
				}
			}
			for (int i = 0; i < _attrs.Count; i++)
			{
				if (_attrs[i].hintButton.fireAction)
				{
					if (_tooltip)
					{
						_tooltip.Close();
					}
					var pos = _attrs[i].icon.transform.position;
					pos.z -= 3f;
					pos.y += 20f;
					_tooltip = (Tooltip)GameObject.Instantiate(tooltipPrototype, pos, Quaternion.identity);
					_tooltip.text = Tables.Attributes[(int)_attrs[i].attribute].GetLocalizedTitle() + ". " + Tables.Attributes[(int)_attrs[i].attribute].GetLocalizedDescription() + ".";
					_tooltip.gameObject.SetActive(true);
					break;
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Waits at least one frame until the child is visible, then hides this popup. It waits until
	/// the child is destroyed or finished, re-reads the save and shows this popup again.
	/// </summary>
	IEnumerator WaitForItems(HeroItemsPopup popup)
	{
		do
		{
			yield return null;
		} while (!popup.isVisible);
		
		opacityController.opacity = 0f;

		while (popup && !popup.isFinished)
		{
			yield return null;
		}
		
		Refresh();
		
		opacityController.opacity = 1f;
	}
	
	/// <summary>
	/// Closes this popup as soon as the army popup becomes visible.
	/// </summary>
	IEnumerator WaitForArmy(ArmyPopup popup)
	{
		do
		{
			yield return null;
		} while (!popup.isVisible);
		Close(null);
	}

	/// <summary>
	/// Re-reads the save for every attribute widget and slot.
	/// </summary>
	void Refresh()
	{
		foreach (var item in _attrs) item.Refresh();
		foreach (var item in _slots) item.Refresh();
	}
}
