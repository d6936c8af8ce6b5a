// ReSharper disable once CheckNamespace 
public class WeaponSandSwordEffect : ItemEffect
{
	/// <summary>
	/// Applied as a percentage to damageFactor for player-side "Footman" stacks: value 20 adds 0.2.
	/// </summary>
	public int value;
		
    public override bool CanAffect(CreatureStack stack)
    {
        return stack.player.side == PlayerSide.Player && stack.creature.metadata.className == "Footman";
    }
	
	public override void Affect(CreatureStack target, CreatureAttributes attributes)
	{
		attributes.damageFactor += 0.01f * value;
	}
}
