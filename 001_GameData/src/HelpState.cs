/*
 * Battle state coroutine for help mode, shared through one static instance. It shows indication
 * and bars and turns on creature help markers and help icon buttons. Then it polls once per frame
 * until the help button fires, a creature's help marker is clicked, or a help icon fires. A click
 * opens a full unit-info or info popup, waits until that popup object is gone, and leaves the
 * loop. The outro then undoes the intro and deselects the help button.
 */
using System;
using System.Collections;
using RalteNex;
using UnityEngine;

public class HelpState : BattleStateBase
{
	readonly static public HelpState instance = new HelpState();

	private bool _finish;

	public override IEnumerator Logic()
	{
		_finish = false;

		//start Intro
		scene.ShowIndication();
		scene.ShowBars();
		for (int i = 0; i < scene.aliveCreatures.Count; i++)
			scene.aliveCreatures[i].SetHelpEnabled(true);
		for (int i = 0; i < scene.helpIconButtons.Length; i++)
		{
			var button = scene.helpIconButtons[i];
			// Index 3 is the rage icon; a player hiding the rage button never gets it enabled
			// here.
			if (button.Index == 3 && scene.currentPlayer.hideRageButton)
				continue;

			button.GetComponent<PPOpacityController>().opacity = 1.0f;
			button.IsEnabled = true;
		}
		
		//start logic
		while (!_finish)
		{
			// Yielding before the checks means the first poll happens a frame after the intro.
			yield return null;

			//wanna continue
			if (scene.helpButton.fireAction)
			{
				_finish = true;
				break;
			}

			//wanna the info about creature
			CreatureMetadata creature = null;
			for (int i = 0; i < scene.aliveCreatures.Count; i++)
				if (scene.aliveCreatures[i].CheckHelpClicked())
				{
					creature = scene.aliveCreatures[i].creature.metadata;
					break;
				}
				
			if (creature != null)
			{
				var popup = scene.ShowUnitInfoFull(creature);
				// A Unity object tests false once destroyed, so this waits until the popup closes.
				while (popup)
					yield return null;
				// One popup ends help mode; control falls through to the outro.
				break;
			}
			
			//wanna the info about something
			PPButtonBase helpButton = null;
			for (int i = 0; i < scene.helpIconButtons.Length; i++)
			{
				if (scene.helpIconButtons[i].fireAction)
				{
					helpButton = scene.helpIconButtons[i];
					break;
				}
			}
			if (helpButton != null)
			{
				string title;
				string text;
				PPSpriteBundle bundle;
				string sprite;
				ConfigureHelp(helpButton, out title, out text, out bundle, out sprite);

				var popup = scene.ShowInfo(title, text, bundle, sprite);
				while (popup)
					yield return null;
				break;
			}
		}
		
		//start Outro
		for (int i = 0; i < scene.aliveCreatures.Count; i++)
			scene.aliveCreatures[i].SetHelpEnabled(false);
		for (int i = 0; i < scene.helpIconButtons.Length; i++)
		{
			var button = scene.helpIconButtons[i];
			button.GetComponent<PPOpacityController>().opacity = 0.0f;
			button.IsEnabled = false;
		}
		scene.HideBars();
		scene.HideIndication();
		scene.helpButton.isSelected = false;
	}
	
	/// <summary>
	/// Maps icon index 0 to 3 to a localization prefix and sprite, defaulting to the UI bundle.
	/// Index 1, for example, yields title key "Popups.Wait.Title". Other indexes return null title,
	/// text and sprite.
	/// </summary>
	private void ConfigureHelp(PPButtonBase button, out string title, out string text, out PPSpriteBundle bundle, out string sprite)
	{
		string id;
		bundle = scene.uiSpriteBundle;
		
		if (button.Index == 0) //ability
		{
			//определение иконки и пути
			var action = scene.specialButton.action;
			if (action == null)
			{
				id = "Popups.NoAbility";
				bundle = scene.abilitiesSpriteBundle;
				sprite = "ability_none";
			}
			else if (action.isLocked)
			{
				id = "Popups.AbilityLocked";
				bundle = scene.abilitiesSpriteBundle;
				sprite = "ability_locked";
			}
			else
			{
				// The ability's own class name forms the key, and its own icon replaces the
				// abilities-bundle placeholders.
				id = "Actions." + action.className;
				bundle = scene.specialButton.action.iconSpriteBundle;
				sprite = scene.specialButton.action.iconSprite;
			}
		}
		else if (button.Index == 1) //wait
		{
			id = "Popups.Wait";
			sprite = "hourglass";
		}
		else if (button.Index == 2) //shield
		{
			id = "Popups.Defense";
			sprite = "shield";
		}
		else if (button.Index == 3) //rage
		{
			id = "Popups.Rage";
			sprite = "flash";
		}
		else
		{
			title = null;
			text = null;
			sprite = null;
			return;
		}
		
		title = Localization.GetMessage(id + ".Title");
		text = Localization.GetMessage(id + ".Text");
	}
}
