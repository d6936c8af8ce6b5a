/*
 * Shows a single ShopItem inside ShopPopup. Start loads the icon, then calls Refresh, which sets
 * the hint button, the comment, the remaining count, the done marker and the price or free label.
 * Refresh also enables the buy button from the amount, CanBeBought and the player's gold. Buy and
 * hint taps are ignored while popup.locked is set. The Buy and Hint coroutines set that flag for
 * their whole run and then refresh every slot through the popup.
 */
using System;
using System.Collections;
using UnityEngine;
using RalteNex;

public class ShopPopupItemSlot : MonoBehaviour
{
	public PPOpacityController opacityController;
	public PPSprite image;
	public PPSprite doneSprite;
	public TextMesh priceText;
	public PPButtonBase buyButton;
	public TextMesh amountText;
	public PPOpacityController amountLabels;
	public PPOpacityController unitLabels;
	public TextMesh unitText;
	public PPSprite hintSprite;
	public PPSpriteButton hintButton;
	public PPSprite coinSprite;
	
	[NonSerialized]
	public ShopPopup popup;
	[NonSerialized]
	public ShopItem item;
	int _cost;
	BattleTutorialMessageArrow _msg;
	
	public void ShowTutorialMessage(BattleTutorialMessageArrow msg)
	{
		var pos = buyButton.transform.position;
		pos.z = pos.z - 5.0f;
		msg.transform.position = pos;
		_msg = msg;
	}
	
	public void Refresh()
	{
		if (item == null)
			return;

		if (item.HasHint())
		{
			hintSprite.opacity = 1;
			hintButton.IsEnabled = true;
			hintButton.Tap = OnHintTap;
		}
		else
		{
			hintSprite.opacity = 0;
			hintButton.IsEnabled = false;
			hintButton.Tap = null;
		}

		var unitDescr = item.GetComment();
		if (string.IsNullOrEmpty(unitDescr))
		{
			unitLabels.opacity = 0;
		}
		else
		{
			unitLabels.opacity = 1;
			unitText.text = unitDescr;
		}
		
		var amount = item.amount;
		// A count appears only for items that start with more than one unit and whose amount is
		// not negative.
		if (item.startAmount > 1 && amount >= 0)
		{
			amountText.text = amount.ToString();
			amountLabels.opacity = 1;
		}
		else
		{
			amountLabels.opacity = 0;
		}
		
		// The done marker shows whenever amount is zero or below, including negative amounts.
		doneSprite.opacity = (amount > 0) ? 0 : 1;
		
		_cost = item.GetCost();
		if (_cost > 0)
		{
			priceText.text = _cost.ToString();
			coinSprite.opacity = 1;
		}
		else
		{
			// The free label is centered at x = 0 because the coin icon is hidden.
			priceText.anchor = TextAnchor.MiddleCenter;
			var t = priceText.transform;
			var lp = t.localPosition;
			lp.x = 0;
			t.localPosition = lp;
			priceText.text = Localization.GetMessage("Shop.FreeSmall");
			coinSprite.opacity = 0;
		}
		
		if (amount == 0 || !item.CanBeBought())
		{
			buyButton.IsEnabled = false;
			buyButton.Tap = null;
		}
		else
		{
			// With 40 gold and a cost of 50, the button stays disabled.
			if (GameData.Save.Current.Player.Gold >= _cost)
			{
				buyButton.IsEnabled = true;
				buyButton.Tap = OnBuyTap;
			}
			else
			{
				buyButton.IsEnabled = false;
				buyButton.Tap = null;
			}
		}
	}

	void Start()
	{
		// Disabled first, so a slot with no item is never clickable.
		buyButton.IsEnabled = false;

		if (item == null)
		{
			Debug.LogError("No shop item");
			return;
		}

		PPSpriteBundle iconBundle = item.GetIconBundle();
		ShopItemIconPosition iconPosition;
		string iconSprite = item.GetIconSprite(out iconPosition);
		if (iconBundle != null && !string.IsNullOrEmpty(iconSprite))
		{
			image.ChangeBundle(iconBundle);
			image.Play(iconSprite);
			if (iconPosition == ShopItemIconPosition.TopRightSkipPriceLabel)
			{
				image.offset = new Vector2(0, 57);
			}
		}

		Refresh();
	}
	
	void OnBuyTap(PPButtonBase button)
	{
		if (popup.locked)
			return;

		GameData.Player player = GameData.Save.Current.Player;
		// If spending fails, every slot is refreshed so their buttons match the current gold.
		if (!player.SpendGold(_cost))
		{
			popup.Refresh();
			return;
		}

		var amount = item.amount;
		// A negative amount is left unchanged, and Refresh does not treat it as sold out.
		if (amount > 0)
		{
			item.amount = amount - 1;
		}
		StartCoroutine(Buy());
	}

	void OnHintTap(PPButtonBase button)
	{
		if (popup.locked)
			return;
		
		StartCoroutine(Hint());
	}
	
	IEnumerator Buy()
	{
		popup.locked = true;
		
		// A null enumerator skips straight to the refresh; otherwise each step is passed on to
		// Unity.
		var r = item.Buy();
		if (r != null)
			while (r.MoveNext())
				yield return r.Current;

		popup.Refresh();
		popup.locked = false;
		
		// Only the tutorial slot holds _msg, so this hands the tutorial over to the close button
		// after the purchase.
		if (_msg != null)
		{
			_msg.Close();
			_msg = null;
			buyButton.ShouldReceiveInput = false;
			popup.SetTutorialClose();
		}
	}
	
	IEnumerator Hint()
	{
		popup.locked = true;
		
		var r = item.ShowHint();
		if (r != null)
			while (r.MoveNext())
				yield return r.Current;
		
		popup.Refresh();
		popup.locked = false;
	}
}
