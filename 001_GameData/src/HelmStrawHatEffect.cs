/// <summary>
/// Item bonus that adds value to physical defense for player-side "Peasant" stacks.
/// </summary>
public class HelmStrawHatEffect : ItemEffect
{
	public int value;
	
    public override bool CanAffect(CreatureStack stack)
    {
        return stack.player.side == PlayerSide.Player && stack.creature.metadata.className == "Peasant";
    }
	
	public override void Affect(CreatureStack target, CreatureAttributes attributes)
	{
		attributes.physicalDefense += value;
    }
}
