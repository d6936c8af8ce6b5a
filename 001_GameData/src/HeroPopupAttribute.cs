/*
 * Shows one player attribute, using the text mesh's initial text as the format: {0} is the
 * localized title, {1} the value (green when items give a positive bonus) and {2} "(+bonus)" or
 * empty.
 */
using UnityEngine;
using RalteNex;
using GameData;

public class HeroPopupAttribute : MonoBehaviour
{
	public PPSprite							icon;
	public PPTextMesh						value;
	public PlayerAttribute					attribute;
	public PPButtonBase						hintButton;
	
	string 									_valueFormat;
	
	void Awake()
	{
		// The format is captured in Awake, before Refresh overwrites the text with the formatted
		// result.
		_valueFormat = value.textMesh.text;
	}
	
	public void Refresh()
	{
		icon.Play(Tables.Attributes[(int)attribute].Icon);
		var bonus = Save.Current.Player.GetAttributeItemBonus(attribute);
		var v = Save.Current.Player.GetAttributeValue(attribute);
	    // Every attribute except Leadership is shown one higher than its stored value: a stored 2
	    // displays as 3.
	    if (attribute != PlayerAttribute.Leadership)
	    {
	        ++v;
	    }
		value.textMesh.text = string.Format(_valueFormat,
				Tables.Attributes[(int)attribute].GetLocalizedTitle(),
				bonus > 0 ? "<color=#080>" + v + "</color>" : v.ToString(),
				bonus > 0 ? "(+" + bonus + ")" : string.Empty);
	}
}
