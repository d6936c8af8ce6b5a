/*
 * A serializable x/y pair naming one extra tile of a placeable.
 */
using System;


[Serializable]
public class PlaceableTileOffset {
public int x;
public int y;
}
