/*
 * Small button that switches between two four-sprite sets as isSelected changes, starting on the
 * normal set after base Awake.
 */
using UnityEngine;

public class HelpButton : PPSpriteButton 
{
	static readonly string[] _normalSprites = {"button_little", "button_little_tap", "button_little", "button_little_hover"};
	static readonly string[] _selectedSprites = {"button_little_help", "button_little_help_tap", "button_little_help", "button_little_help_hover"};
	
	private bool _isSelected;
	public bool isSelected
	{
		get { return _isSelected; }
		set
		{
			if (_isSelected == value) return;
			_isSelected = value;
			ConfigureState(_isSelected ? _selectedSprites : _normalSprites);
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		ConfigureState(_normalSprites);
	}
	
	private void ConfigureState(string[] sprites)
	{
		NormalState = sprites[0];
		PressedState = sprites[1];
		DisabledState = sprites[2];
		HoverState = sprites[3];
		// Each array lists normal, pressed, disabled and hover sprites in that order, and the
		// state value minus one picks the sprite, so a state valued 2 plays sprites[1].
		if (state != default(PPButtonState))
			visual.Play(sprites[(int)state - 1]);
	}
}
