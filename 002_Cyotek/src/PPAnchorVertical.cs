/*
 * Vertical rule of PPAnchor: keep the offset from an edge, or scale the position about the center.
 */
public enum PPAnchorVertical
{
	None,
	Top,
	Bottom,
	Center
}
