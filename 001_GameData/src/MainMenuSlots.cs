/*
 * Holds the slot panel's opacity, back button and slot views.
 */
using UnityEngine;

public class MainMenuSlots : MonoBehaviour
{
	public PPOpacityController opacityController;
	public PPSpriteButton backButton;
	public MainMenuSlot[] slots;
}
