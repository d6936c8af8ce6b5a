// ReSharper disable once CheckNamespace 
public class WeaponDaggerEffect : ItemEffect
{
	/// <summary>
	/// Applied as a percentage to damageFactor for player-side "Scout" stacks: value 10 adds 0.1.
	/// </summary>
	public int value;
	
    public override bool CanAffect(CreatureStack stack)
    {
        return stack.player.side == PlayerSide.Player && stack.creature.metadata.className == "Scout";
    }
	
	public override void Affect(CreatureStack target, CreatureAttributes attributes)
	{
		attributes.damageFactor += 0.01f * value;
	}
}
