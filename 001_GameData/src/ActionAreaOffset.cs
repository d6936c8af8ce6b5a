/// <summary>
/// Serializable x, y offset of one affected tile, relative to the target tile.
/// </summary>
[System.Serializable]
public class ActionAreaOffset {
	public int x;
	public int y;
}
