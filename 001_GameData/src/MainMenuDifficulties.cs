/*
 * Holds an opacity controller and a button array set in the inspector; no behaviour.
 */
using UnityEngine;

public class MainMenuDifficulties : MonoBehaviour
{
	public PPOpacityController opacityController;
	public PPSpriteButton[] buttons;
}
