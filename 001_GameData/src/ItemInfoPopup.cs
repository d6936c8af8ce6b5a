/*
 * Shows an item: it fills InfoPopup's fields from item, builds a centered row of attribute bonus
 * entries, then defers to InfoPopup.OnConfigure to push the fields into the UI. item must be set
 * before configuration runs.
 */
using RalteNex;
using UnityEngine;

public class ItemInfoPopup: InfoPopup
{
  [SerializeField]
  protected HeroItemsPopupAttribute _attributePrototype;
  [SerializeField]
  protected Transform _attributes;
  [SerializeField]
  protected float _attributeSpacing;

  public Item item;
  
  public ItemInfoPopup()
    : base()
  {
  }

  protected override void OnConfigure()
  {
    title = item.title;
    // A blank description is replaced by a localized placeholder shown at 0.6 opacity.
    if (PPText.IsNullOrWhiteSpace(item.description))
    {
      description = Localization.GetMessage("Popups.Item.NoSpecialProperties");
      _description.opacity = 0.6f;
    }
    else
    {
      description = item.description;
      _description.opacity = 1;
    }
    iconSpriteBundle = item.iconBundle;
    iconSprite = item.iconSprite;

    if (item.attributeBonuses != null && item.attributeBonuses.Length > 0)
    {
      Vector3 position = _attributes.position;
      // Centers the row; for example, 3 bonuses with spacing 50 start 50 to the left of the
      // attributes anchor.
      position.x -= 0.5f * _attributeSpacing * (item.attributeBonuses.Length - 1);
      
      for (int i = 0; i < item.attributeBonuses.Length; ++i)
      {
        HeroItemsPopupAttribute a = (HeroItemsPopupAttribute)Instantiate(_attributePrototype, position, Quaternion.identity);
        a.Configure(item.attributeBonuses[i].attribute, item.attributeBonuses[i].value);
        a.opacityController.opacityController = opacityController;
        a.transform.parent = _attributes;
        a.gameObject.SetActive(true);
        position.x += _attributeSpacing;
      }
    }
    
    // Must come last, because the base method reads the title, description and icon fields set
    // above.
    base.OnConfigure();
  }
}
