/*
 * Shows a generic information popup. Callers set title, description and the icon bundle and sprite
 * before the popup configures; OnConfigure copies them into the UI and wires OK to Close. OnClose
 * calls onClose at most once.
 */
using System;
using RalteNex;
using UnityEngine;

public class InfoPopup: Popup
{
  [SerializeField]
  protected PPButtonBase _okButton;
  [SerializeField]
  protected TextMesh _title;
  [SerializeField]
  protected PPTextMesh _description;
  [SerializeField]
  protected PPSprite _image;

  [NonSerialized]
  public string title;
  [NonSerialized]
  [PPTextArea]
  public string description;
  [NonSerialized]
  public PPSpriteBundle iconSpriteBundle;
  [NonSerialized]
  [PPSpriteProperty("@iconSpriteBundle")]
  public string iconSprite;
  [NonSerialized]
  public bool iconPivotAsUnit;

  public Action<InfoPopup> onClose;
  
  public InfoPopup()
    : base()
  {
  }

  protected override void OnConfigure()
  {
    _title.text = title;
    // The description is wrapped at 25.
    _description.text = PPText.Wrap(description, 25);
    _image.ChangeBundle(iconSpriteBundle);
    _image.Play(iconSprite);
    
    // When iconPivotAsUnit is set, the image is moved 48 units down.
    if (iconPivotAsUnit)
    {
      _image.offset = new Vector2(0, -48);
    }
    
    _okButton.Tap += Close;
  }

  protected override void OnClose()
  {
    // The field is cleared before the callback runs, so the callback fires at most once and may
    // assign a new handler.
    Action<InfoPopup> onClose = this.onClose;
    this.onClose = null;
    if (onClose != null)
    {
      onClose(this);
    }
  }
}
