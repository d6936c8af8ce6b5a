/*
 * Holds the inspector references for one unit panel and has no behaviour of its own.
 */
using UnityEngine;

public class UnitPanel : MonoBehaviour
{
	public PPOpacityController opacity;

	public PPOpacityController emptyOpacity;
	public PPSprite shade;

	public TextMesh count;
	public TextMesh difficulty;

	public PPSpriteButton button;
	public PPSprite icon;
	public PPSprite star;
	public PPButtonBase helpButton;
}
