/*
 * Loads the credits popup from the "CreditsPopup" Resources prefab at a given depth, and wires its
 * close button to Close when it opens.
 */
using UnityEngine;

public class CreditsPopup: Popup
{
  [SerializeField]
  private PPButtonBase _closeButton;

  public CreditsPopup()
    : base()
  {
  }

  public static CreditsPopup Create(float z)
  {
    // Only the depth z is chosen by the caller; x and y are always zero.
    GameObject o = (GameObject)Instantiate(Resources.Load("CreditsPopup"), new Vector3(0, 0, z), Quaternion.identity);
    return o.GetComponent<CreditsPopup>();
  }

  protected override void OnOpen()
  {
    _closeButton.Tap = Close;
  }
}
