/*
 * Horizontal rule of PPAnchor: keep the offset from an edge, or scale the position about the center
 * by the width (Center) or by the orthographic size (CenterAsOrthographicSize).
 */
public enum PPAnchorHorizontal
{
	None,
	Left,
	Right,
	Center,
	CenterAsOrthographicSize
}
