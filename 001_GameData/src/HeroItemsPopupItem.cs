/*
 * Fills one row of the item list from an Item: icon, title, description wrapped at 45, half-price
 * sell label and a row of attribute bonus badges. Accept switches the equipped look. Tapping the
 * icon forwards to whatever handler the owner put on itemButton.
 */
using UnityEngine;
using RalteNex;

public class HeroItemsPopupItem : MonoBehaviour
{
	public ParticleReference		isNewImage;
	public PPSprite					isAcceptedImage;
	public PPSprite					itemImage;
	public PPSprite					overlay;
	public PPTextMesh				title;
	public PPTextMesh				description;
	public HeroItemsPopupAttribute	attributePrototype;
	public Transform				attributeContainer;
	public float					attributeSpacing;
	[PPSpriteProperty("@overlay")]
	public string					selectedOverlaySprite;
	public PPOpacityController		opacityController;
    public PPButtonBase				itemButton;
    public PPButtonBase				iconButton;
    public PPButtonBase				sellButton;
    public TextMesh					sellCostText;
	[HideInInspector]
	public Item						item;
	
	public void Configure(Item item, bool isNew)
	{
		this.item = item;
		if (isNew)
		{
			isNewImage.Play();
		}
		itemImage.ChangeBundle(item.iconBundle);
		itemImage.Play(item.iconSprite);
		title.text = item.title;
		description.text = RalteNex.PPText.Wrap(item.description, 45);
		if (item.attributeBonuses != null && item.attributeBonuses.Length > 0)
		{
			var pos = attributeContainer.position;
			// The start is shifted left by (n-1) spacings, and each badge then steps one spacing
			// right. Example: 3 bonuses with spacing 10 give x-20, x-10 and x, so the last badge
			// lands on the container.
			pos.x -= (item.attributeBonuses.Length - 1) * attributeSpacing;
			for (int i = 0; i < item.attributeBonuses.Length; ++i)
			{
				var bonus = item.attributeBonuses[i];
				var attr = (HeroItemsPopupAttribute)Instantiate(attributePrototype, pos, Quaternion.identity);
				attr.transform.parent = attributeContainer;
				attr.Configure(bonus.attribute, bonus.value);
				attr.opacityController.opacityController = opacityController;
				attr.gameObject.SetActive(true);
				pos.x += attributeSpacing;
			}
		}
	    // Half the cost by integer division, the same amount HeroItemsPopup.SellItem pays out.
	    sellCostText.text = (item.cost / 2).ToString();
		iconButton.Tap = OnIconButtonTap;
	}
	
	public void Accept(bool accept)
	{
		// Shows the accepted marker and the selected overlay sprite, or hides the marker and
		// restores the overlay's start sprite.
		isAcceptedImage.opacity = accept ? 1f : 0f;
		overlay.Play(accept ? selectedOverlaySprite : overlay.startSprite);
	}
	
	void OnIconButtonTap(PPButtonBase button)
	{
        // The icon does nothing until the owner assigns itemButton.Tap.
        if (itemButton.Tap != null)
        {
            itemButton.Tap(itemButton);
        }
	}
}
