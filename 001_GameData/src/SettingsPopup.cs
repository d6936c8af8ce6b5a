/*
 * Settings popup with buttons for volume, difficulty and returning to the main menu. Volume and
 * difficulty each open a clone of their own popup that replaces this one. A lock flag blocks a
 * second tap, and this popup shifts along z. Once the clone reports visible, this popup closes.
 * Button handlers are attached on open and cleared on close.
 */
using System.Collections;
using RalteNex;
using UnityEngine;

public class SettingsPopup : Popup
{
    [HideInInspector]
    public bool disableDifficulty;
    
    [SerializeField]
    private PPSpriteButton _closeButton = null;
    [SerializeField]
    private PPSpriteButton _volumeButton = null;
    [SerializeField]
    private PPSpriteButton _difficultyButton = null;
    [SerializeField]
    private PPSpriteButton _mainMenuButton = null;
    
    [SerializeField]
    private SettingsVolumePopup _volumePopup = null;
    [SerializeField]
    private SettingsDifficultyPopup _difficultyPopup = null;

    private bool _locked;

    public static SettingsPopup Create(float z)
    {
        // Loads the SettingsPopup prefab from Resources and places it at the origin, at the given
        // depth.
        return ((GameObject)Instantiate(Resources.Load("SettingsPopup"), new Vector3(0.0f, 0.0f, z), Quaternion.identity)).GetComponent<SettingsPopup>();
    }
    
    protected override void OnConfigure()
    {
        // disableDifficulty must be set before configuration for it to disable the difficulty
        // button.
        _difficultyButton.IsEnabled = !disableDifficulty;
    }

    protected override void OnOpen()
    {
        // Close is added with += while the other handlers replace any existing one. OnClose resets
        // all four to null.
        _closeButton.Tap += Close;
        _volumeButton.Tap = OnVolumeTap;
        _difficultyButton.Tap = OnDifficultyTap;
        _mainMenuButton.Tap = OnMainMenuTap;
    }

    protected override void OnClose()
    {
        _closeButton.Tap = null;
        _volumeButton.Tap = null;
        _difficultyButton.Tap = null;
        _mainMenuButton.Tap = null;
    }
    
    private void OnVolumeTap(PPButtonBase button)
    {
        if (this._locked) return;
        this._locked = true;
        SettingsVolumePopup clone = (SettingsVolumePopup)Instantiate(this._volumePopup, this.transform.position, Quaternion.identity);
        clone.gameObject.SetActive(true);
        this.StartCoroutine(this.WaitForPopup(clone, true));
    }

    private void OnDifficultyTap(PPButtonBase button)
    {
        if (_locked) return;
        _locked = true;
        SettingsDifficultyPopup clone = (SettingsDifficultyPopup)Instantiate(_difficultyPopup, transform.position, Quaternion.identity);
        clone.gameObject.SetActive(true);
        StartCoroutine(WaitForPopup(clone, true));
    }

    private void OnMainMenuTap(PPButtonBase button)
    {
        Loader.LoadLevel("mainmenu");
    }

    private IEnumerator WaitForPopup(Popup popup, bool wait)
    {
        _locked = true;
        // Shifts this popup 5 units along z so it no longer shares the depth at which the clone
        // was created.
        transform.Translate(0.0f, 0.0f, 5f);
        if (wait)
        {
            // Waits at least one frame, then until the clone is visible, before closing. _locked
            // stays set because this popup is going away.
            do
                yield return null;
            while (!popup.isVisible);
        }
        Close(null);
    }
}
