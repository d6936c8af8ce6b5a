/*
 * Popup linking two volume controls to the sound manager's music and sound volumes. On configure,
 * each control is set from the current 0-1 volume. While the popup is open, each change writes the
 * value over maxValue back to the sound manager. The two ends map exactly to 0 and 1.
 */
using RalteNex;
using UnityEngine;

public class SettingsVolumePopup : Popup
{
    [SerializeField]
    private PPSpriteButton _closeButton = null;
    [SerializeField]
    private SettingsVolumeControl _musicControl = null;
    [SerializeField]
    private SettingsVolumeControl _soundControl = null;

    protected override void OnConfigure()
    {
        // LerpIntStrict turns each 0-1 volume into a step count between 0 and maxValue.
        this._musicControl.value = PPUtilities.LerpIntStrict(0, this._musicControl.maxValue, PPSoundManager.current.musicVolume);
        this._soundControl.value = PPUtilities.LerpIntStrict(0, this._soundControl.maxValue, PPSoundManager.current.soundVolume);
    }

    protected override void OnOpen()
    {
        this._closeButton.Tap += Close;
        this._musicControl.onChanged += MusicChanged;
        this._soundControl.onChanged += SoundChanged;
    }

    protected override void OnClose()
    {
        this._closeButton.Tap = null;
        this._musicControl.onChanged = null;
        this._soundControl.onChanged = null;
    }

    private void MusicChanged()
    {
        // The end steps set exactly 0 or 1. Between them, with five indicators, step 2 gives 2 / 5
        // = 0.4.
        if (_musicControl.value == 0)
            PPSoundManager.current.musicVolume = 0f;
        else if (_musicControl.value == _musicControl.maxValue)
            PPSoundManager.current.musicVolume = 1f;
        else
            PPSoundManager.current.musicVolume = _musicControl.value / (float)_musicControl.maxValue;
    }

    private void SoundChanged()
    {
        // Same mapping as music: with five indicators, step 4 sets sound volume to 0.8.
        if (_soundControl.value == 0)
            PPSoundManager.current.soundVolume = 0f;
        else if (_soundControl.value == _soundControl.maxValue)
            PPSoundManager.current.soundVolume = 1f;
        else
            PPSoundManager.current.soundVolume = _soundControl.value / (float)_soundControl.maxValue;
    }
}
