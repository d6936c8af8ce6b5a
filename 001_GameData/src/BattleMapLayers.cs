/*
 * Holds z coordinates for battle map layers, running from Background at 150 down to Fader at 10.
 * Foreground, Middle and ObjectsLast share 50, and Objects starts at 120 with a step of 10.
 */
using UnityEngine;

public static class BattleMapLayers
{
	public const float Background = 150f;
	public const float BackgroundDecorations = 149f;
	public const float Tiles = 145f;
	public const float Objects = 120f;
	public const float ObjectsZStep = 10f;
	public const float ObjectsLast = 50f;
	public const float Foreground = 50f;
	public const float Stacks = 45f;
	public const float Indicators = 40f;
	public const float Middle = 50f;
	public const float UI = 30f;
	public const float Popup = 20f;
	public const float Fader = 10f;
}
