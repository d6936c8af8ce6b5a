/*
 * Holds references to one big-slot prefab's parts, filled in by ArmyPopup.
 */
using UnityEngine;

public class ArmyPopupUnitBig : MonoBehaviour
{
	public PPOpacityController opacityController;
	public TextMesh count;
	public PPSpriteButton button;
	public PPSprite icon;
	public PPSprite star;
	public PPButtonBase helpButton;
}
