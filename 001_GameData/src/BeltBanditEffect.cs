// ReSharper disable once CheckNamespace 
public class BeltBanditEffect : ItemEffect
{
	/// <summary>
	/// Flat physical defense added to player-side stacks whose creature className is "Scout".
	/// </summary>
	public int value;
	
    public override bool CanAffect(CreatureStack stack)
    {
        return stack.player.side == PlayerSide.Player && stack.creature.metadata.className == "Scout";
    }
	
	public override void Affect(CreatureStack target, CreatureAttributes attributes)
	{
		attributes.physicalDefense += value;
	}
}
