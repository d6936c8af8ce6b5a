/*
 * The look of a sprite button; None is the state before the first change. Normal to Hover keep
 * this order, which HelpButton indexes its sprites by.
 */
public enum PPButtonState
{
	None,
	Normal,
	Pressed,
	Disabled,
	Hover,
}
