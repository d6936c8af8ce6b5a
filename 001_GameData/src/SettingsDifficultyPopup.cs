/*
 * Lets the player choose a difficulty. The tick on the saved difficulty is shown on configure.
 * Tapping a different button stores its index as the difficulty, saves, and moves the tick.
 */
using UnityEngine;

public class SettingsDifficultyPopup: Popup
{
  [SerializeField]
  PPSpriteButton _closeButton;
  [SerializeField]
  PPButtonBase[] _difficultyButtons;
  [SerializeField]
  PPSprite[] _difficultyTicks;

  public SettingsDifficultyPopup()
    : base()
  {
  }

  protected override void OnConfigure()
  {
    // Clamped so an out-of-range saved value still maps to a tick; for example, 7 with 3 buttons
    // selects tick 2.
    int diff = Mathf.Clamp(GameData.Save.Current.Progress.difficulty, 0, _difficultyButtons.Length - 1);
    _difficultyTicks[diff].opacity = 1;
  }

  protected override void OnOpen()
  {
    _closeButton.Tap += Close;
    foreach (var b in _difficultyButtons)
    {
      b.Tap = OnDifficultyTap;
    }
  }

  protected override void OnClose()
  {
    _closeButton.Tap = null;
    foreach (var b in _difficultyButtons)
    {
      b.Tap = null;
    }
  }

  void OnDifficultyTap(PPButtonBase button)
  {
    int prev = Mathf.Clamp(GameData.Save.Current.Progress.difficulty, 0, _difficultyButtons.Length - 1);
    // Tapping the current choice does nothing; button.Index is used as both the saved difficulty
    // and the tick index.
    if (prev == button.Index)
    {
      return;
    }

    GameData.Save.Current.Progress.difficulty = button.Index;
    GameData.Save.Current.Store();
    _difficultyTicks[button.Index].opacity = 1;
    // prev is clamped the same way as in OnConfigure, so the tick cleared here is the one that was
    // shown.
    _difficultyTicks[prev].opacity = 0;
  }
}
