/*
 * Holds references to one small-slot prefab's parts; creature is not serialized.
 */
using UnityEngine;
using RalteNex;

public class ArmyPopupUnitSmall : MonoBehaviour
{
	public PPOpacityController opacityController;
	public PPSpriteButton button;
	public PPSprite icon;
	public PPSprite removeIcon;
	[System.NonSerialized]
	public CreatureMetadata creature;
}
