/*
 * Two border states for a field tile: none, or hover.
 */
using UnityEngine;

public enum FieldTileBorder
{
	None,
	Hover
}
