/*
 * Shows one save slot. Start switches to the continue view with level and gold when the slot has a
 * dated save, and ClearSlot switches back.
 */
using System;
using GameData;
using UnityEngine;

public class MainMenuSlot : MonoBehaviour
{
	public int index;
	public PPSpriteButton button;
	public PPSpriteButton deleteButton;
	public PPTextMesh newGame;
	public PPOpacityController continueGame;
	public PPTextMesh level;
	public PPTextMesh gold;
	
	private void Start()
	{
		var player = Save.PeekPlayerAtSlot(index);
		if (player != null && player.DateSaved != DateTime.MinValue)
		{
			deleteButton.IsEnabled = true;
			newGame.opacity = 0f;
			continueGame.opacity = 1f;
			gold.text = player.Gold.ToString();
			level.text = player.Level.ToString();
		}
	}
	
	/// <summary>
	/// Restores the new-game view and disables deletion.
	/// </summary>
	public void ClearSlot()
	{
		newGame.opacity = 1f;
		continueGame.opacity = 0f;
		deleteButton.IsEnabled = false;
	}
}
