// ReSharper disable once CheckNamespace 
public class WeaponBowEffect : ItemEffect
{
	/// <summary>
	/// Added to damageFactor as a percentage for player-side "Archer" stacks: value 15 adds 0.15.
	/// </summary>
	public int value;
	

    public override bool CanAffect(CreatureStack stack)
    {
        return stack.player.side == PlayerSide.Player && stack.creature.metadata.className == "Archer";
    }
	

	public override void Affect(CreatureStack target, CreatureAttributes attributes)
	{
		attributes.damageFactor += 0.01f * value;
	}
}
