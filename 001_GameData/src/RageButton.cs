/*
 * A rage button that shows the rage counter and fades as a whole through mainOpacityController. It
 * can be tapped only when both the enabled and available flags are set. The waiter overlay appears
 * when the button is enabled but not available. Animate plays the counter effect, carrying the
 * rage delta, on the generating stack's tile.
 */
using UnityEngine;


public class RageButton : PPSpriteButton {

private int _value;
private bool _enabled = true;
private bool _available = true;

public PPOpacityController mainOpacityController;
public TextMesh counterText;
public PPOpacityController waiter;
public AnimationBase generateRageAnimation;

public int value {
	get {
		return _value;
	}

	set {
		// An unchanged value skips the text update.
		if (_value == value) return;
		_value = value;
		counterText.text = value.ToString();
	}
}

public void Show() {
	mainOpacityController.opacity = 1f;
}

public void Hide() {
	mainOpacityController.opacity = 0f;
}

public void Unavailable() {
	_available = false;
	Refresh();
}

public void Available() {
	_available = true;
	Refresh();
}

public void Disable() {
	_enabled = false;
	Refresh();
}

public void Enable() {
	_enabled = true;
	Refresh();
}

public void Animate(CreatureStack generator, AnimationSequence sequence, int value) {
	AnimationBase animation = AnimationBase.GetAnimation(generateRageAnimation);
	RageCounterAnimation effect = animation.GetComponent<RageCounterAnimation>();
	if (effect) effect.delta = value;
	sequence.Play(animation, generator, generator.tile);
}

void Refresh() {
	IsEnabled = _enabled && _available;
	waiter.opacity = (_enabled && !_available) ? 1f : 0f;
}

}
