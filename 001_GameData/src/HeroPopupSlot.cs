/*
 * One equipment-slot button on the hero screen. Refresh shows the equipped item's icon on a glass
 * button, or the slot's empty sprite when nothing is equipped. It also derives the pressed and
 * hover state names from the chosen sprite. The new-item badge is updated only after Activate has
 * been called, and then on every Refresh.
 */
using UnityEngine;
using GameData;
using RalteNex;

public class HeroPopupSlot : MonoBehaviour
{
	/// <summary>
	/// Indexed by (int)slot, so the order must follow PlayerItemSlot; a slot value of 4 or more
	/// would index past the array.
	/// </summary>
	static readonly string[] itemSprites = new []{ "button_hat", "button_sword", "button_belt", "button_armour" };

	public PPOpacityController		opacityController;
	public PPSprite					buttonImage;
	public PPSpriteButton			button;
	public ParticleReference		isNewImage;
	public PPSprite					itemImage;
	[HideInInspector]
	public PlayerItemSlot			slot;
	
	bool							_active;
	
	public void Configure(PlayerItemSlot slot, PPOpacityController controller)
	{
		opacityController.opacityController = controller;
		this.slot = slot;
	}
	
	public void Refresh()
	{
		var player = Save.Current.Player;
		if (_active)
		{
			RefreshNew(player);
		}
		var item = player.GetEquippedItem(slot);
		string buttonSprite;
		if (item != null)
		{
			itemImage.ChangeBundle(item.iconBundle);
			itemImage.Play(item.iconSprite);
			buttonSprite = "button_glass";
		}
		else
		{
			itemImage.Play(null);
			buttonSprite = itemSprites[(int)slot];
		}
		buttonImage.Play(buttonSprite);
		button.NormalState = buttonSprite;
		// For example "button_glass" gives "button_glass_tap" and "button_glass_hover".
		button.PressedState = buttonSprite + "_tap";
		button.HoverState = buttonSprite + "_hover";
	}
	
	public void Activate()
	{
		_active = true;
		RefreshNew(Save.Current.Player);
	}
	
	/// <summary>
	/// Plays the badge if any unseen owned item fits this slot, skipping null entries and entries
	/// without an Item; otherwise stops it.
	/// </summary>
	void RefreshNew(GameData.Player player)
	{
		bool hasItem = false;
		foreach (var pi in player.Items)
		{
			if (pi != null && pi.IsNew && pi.Item != null && pi.Item.slot == slot)
			{
				hasItem = true;
				break;
			}
		}
		if (hasItem)
		{
			isNewImage.Play();
		}
		else
		{
			isNewImage.Stop();
		}
	}
}
