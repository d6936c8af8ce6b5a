/*
 * Popup that shows a reward: wrapped text, an image with an optional caption, an optional hint
 * button and a sound. The sound is requested in OnConfigure, played in OnOpen and released in
 * OnDestroy. The OK button closes the popup.
 */
using UnityEngine;
using System;
using RalteNex;

public class RewardPopup : Popup
{
    public PPButtonBase okButton;
    public TextMesh text;
    public float imageCenterOffset;
    public PPSprite image;
    public PPOpacityController imageTextOpacityController;
    public TextMesh imageText;
    public PPSprite hintSprite;
    public PPSpriteButton hintButton;
    [PPSoundAlias]
    public string sound;
    private Action<RewardPopup> _onHint;

    public void SetText(string text)
    {
        // Passes 40 as the wrap limit to PPText.Wrap.
        this.text.text = PPText.Wrap(text, 40);
    }

    public void SetImage(PPSpriteBundle spriteBundle, string sprite)
    {
        image.ChangeBundle(spriteBundle);
        image.Play(sprite);
    }

    /// <summary>
    /// A null callback hides the hint sprite and disables the button, so OnHintTap only runs while
    /// a callback is stored.
    /// </summary>
    public void SetHint(Action<RewardPopup> callback)
    {
        if (callback != null)
        {
            _onHint = callback;
            hintSprite.opacity = 1;
            hintButton.IsEnabled = true;
            hintButton.Tap = OnHintTap;
        } else
        {
            _onHint = null;
            hintSprite.opacity = 0;
            hintButton.IsEnabled = false;
            hintButton.Tap = null;
        }
    }
        
    public void SetImageText(string text)
    {
        // Null or empty text hides the caption through opacity and leaves the old text in place.
        if (string.IsNullOrEmpty(text))
        {
            imageTextOpacityController.opacity = 0;
        }
        else
        {
            imageText.text = text;
            imageTextOpacityController.opacity = 1;
        }
    }

    public void OffsetImageToCenter()
    {
        image.offset = new Vector2(0, imageCenterOffset);
    }

    protected override void OnConfigure()
    {
        // Releases any earlier sound first, so configuring again keeps just one requested sound.
        if (_sound != null)
            GlobalSingletonBehaviour<PPSoundManager>.current.ReleaseSound(_sound);
        _sound = GlobalSingletonBehaviour<PPSoundManager>.current.RequestSound(sound);
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        // Close is attached on open, not at configure time.
        okButton.Tap += Close;
        GlobalSingletonBehaviour<PPSoundManager>.current.PlaySound(_sound);

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Returning the sound here pairs with the request made in OnConfigure.
        GlobalSingletonBehaviour<PPSoundManager>.current.ReleaseSound(_sound);
        _sound = null;
        _onHint = null;
    }

    private PPSound _sound;

    private void OnHintTap(PPButtonBase button)
    {
        _onHint(this);
    }
}
