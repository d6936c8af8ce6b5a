using RalteNex;
using UnityEngine;

/// <summary>
/// Pop-up that shows a alert dialog.
/// </summary>
public class AlertPopup: Popup
{
	[SerializeField]
	private PPButtonBase _okButton;
	
	[SerializeField]
	private TextMesh _messageLabel;
	
	/// <summary>
	/// Message text.
	/// </summary>
	[HideInInspector]
	public string message;
	
	/// <summary>
	/// Creates a new instance of the AlertPopup.
	/// </summary>
	public static AlertPopup Create(float z, string message)
	{
		var popup = (GameObject)Instantiate(Resources.Load("AlertPopup"), new Vector3(0f, 0f, z), Quaternion.identity);
		var component = popup.GetComponent<AlertPopup>();
		component.message = message;
		return component;
	}
	
	protected override void OnConfigure()
	{
		_messageLabel.text = PPText.Wrap(message, 35);
	}
	
	protected override void OnOpen()
	{
		_okButton.Tap = Close;
	}
}
