/*
 * Holds one opacity controller set in the inspector; no behaviour of its own.
 */
using UnityEngine;

public class MainMenuLanguages : MonoBehaviour
{
	public PPOpacityController opacityController;
}
