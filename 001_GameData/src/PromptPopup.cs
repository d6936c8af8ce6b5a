/*
 * Shows a yes/no prompt loaded from the "PromptPopup" Resources prefab. Once the popup opens,
 * Process polls both buttons every frame. It records "yes" or "no" as currentEvent, keeps that
 * value for one frame, then clears it and closes the popup.
 */
using RalteNex;
using UnityEngine;

public class PromptPopup: Popup
{
  public const string YesEvent = "yes";
  public const string NoEvent = "no";

  [SerializeField]
  PPButtonBase _yesButton;
  [SerializeField]
  PPButtonBase _noButton;
  [SerializeField]
  TextMesh _messageLabel;

  [HideInInspector]
  public string message;

  public PromptPopup()
    : base()
  {
  }

  public static PromptPopup Create(float z, string message)
  {
    GameObject o = (GameObject)Instantiate(
      Resources.Load("PromptPopup"),
      new Vector3(0, 0, z), Quaternion.identity);
    PromptPopup p = o.GetComponent<PromptPopup>();
    p.message = message;
    return p;
  }

  protected override void OnConfigure()
  {
    // The message is wrapped at 35.
    _messageLabel.text = PPText.Wrap(message, 35);
  }

  protected override void OnOpen()
  {
    StartCoroutine("Process");
  }

  System.Collections.IEnumerator Process()
  {
    while (true)
    {
      // Yes is checked first, so it wins if both buttons fire in the same frame.
      if (_yesButton.fireAction)
      {
        _currentEvent = YesEvent;
        break;
      }
      
      if (_noButton.fireAction)
      {
        _currentEvent = NoEvent;
        break;
      }

      yield return null;
    }

    // The event stays readable through currentEvent for one frame before it is cleared and the
    // popup closes.
    yield return null;
    _currentEvent = null;
    Close(null);
  }
}
