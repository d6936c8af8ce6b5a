// ReSharper disable once CheckNamespace 
public class BeltMonkEffect : ItemEffect
{
	/// <summary>
	/// Flat magical defense added to player-side stacks whose creature className is "Healer".
	/// </summary>
	public int value;
	
    public override bool CanAffect(CreatureStack stack)
    {
        return stack.player.side == PlayerSide.Player && stack.creature.metadata.className == "Healer";
    }
	
	public override void Affect(CreatureStack target, CreatureAttributes attributes)
	{
		attributes.magicalDefense += value;
    }
}
