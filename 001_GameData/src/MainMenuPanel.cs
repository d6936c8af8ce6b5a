/*
 * Holds an opacity controller, three buttons and a logo sprite, all set in the inspector.
 */
using UnityEngine;

public class MainMenuPanel : MonoBehaviour
{
	public PPOpacityController opacityController;
	public PPSpriteButton startButton;
	public PPSpriteButton creditsButton;
	public PPSpriteButton exitButton;
	public PPSprite logo;
}
