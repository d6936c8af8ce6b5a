/*
 * Z coordinates for world map layers; WorldMapView.GetZForY spreads objects between ObjectsStart
 * 50 and ObjectsEnd 40.
 */
using UnityEngine;

public static class WorldMapLayers
{
	public const float Background = 150f;
	public const float Nodes = 100f;
	public const float Roads = 110f;
	public const float ObjectsStart = 50f;
	public const float ObjectsEnd = 40f;
	public const float UI = 30f;
	public const float Chat = 35f;
	public const float Popup = 20f;
	public const float Fader = 10f;
}
