/// <summary>
/// Chest that never blocks a tile and checks no achievements.
/// </summary>
public class Loot : Chest
{
	protected override bool canBePassedThrough { get { return true; } }

	public override bool isPassable { get { return true; } }

	protected override void CheckAchievements() 
	{
	}
}
