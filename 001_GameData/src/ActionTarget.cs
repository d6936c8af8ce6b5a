/// <summary>
/// Bundles a target stack with the distance and field tile from which to act on it.
/// </summary>
public struct ActionTarget
{
	public CreatureStack stack;
	public int distanceToAct;
	public FieldTile positionToAct;
}
