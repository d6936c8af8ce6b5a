/*
 * Shows one attribute bonus as its table icon and a signed number; positive values get a leading
 * "+", while zero and negatives print as they are.
 */
using UnityEngine;
using GameData;
using RalteNex;

public class HeroItemsPopupAttribute : MonoBehaviour
{
	public PPSprite				icon;
	public PPTextMesh 			value;
	public PPOpacityController	opacityController;
	
	public void Configure(PlayerAttribute attr, int value)
	{
		icon.Play(Tables.Attributes[(int)attr].Icon);
		this.value.text = value > 0 ? "+" + value : value.ToString();
	}
}
