/*
 * A field object whose occupied tiles also include the extra offset tiles listed in
 * additionalTiles. It skips null entries and adds a tile-hiding flag that subclasses can override.
 */
using UnityEngine;
using System.Collections.Generic;
using RalteNex;


public class Placeable : FieldObject {
public PlaceableTileOffset[] additionalTiles;
public virtual bool hideTile {
	get {
		return false;
	}
}

public override void FillOccupiedTiles(List<IntVector2> target) {
	base.FillOccupiedTiles(target);
	if (additionalTiles != null) {
		for (int i = 0; i < additionalTiles.Length; i++) {
			PlaceableTileOffset offset = additionalTiles[i];
			if (offset == null) continue;
			// Each offset is appended with its stored x and y as they are.
			target.Add(new IntVector2(offset.x, offset.y));
		}
	}
}

}
