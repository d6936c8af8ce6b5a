/*
 * Equipment bonus base class. CanAffect limits it to player-side stacks, and subclasses narrow
 * that further and override Affect. CreateEffect wraps the builder in an effect that is always
 * active, has no cookies and no indication, and passes the effect's target and the attributes to
 * the builder's Affect.
 */
using RalteNex;

// ReSharper disable once CheckNamespace 
public class ItemEffect : CreatureStackEffectBuilder
{
	// -----------------------------------------------------------------------

	public override bool CanAffect(CreatureStack stack)
	{
	    return stack.player.side == PlayerSide.Player;
	}

	// -----------------------------------------------------------------------
	

	public virtual void Affect(CreatureStack target, CreatureAttributes attributes)
	{
	}
	
	// -----------------------------------------------------------------------

	public override CreatureStackEffect CreateEffect()
	{
		return new Effect(this);
	}

	// -----------------------------------------------------------------------
    
	public override CreatureStackEffectCookie CreateEffectCookie()
	{
		// Items create no cookies; the effect stays active on its own.
		return null;
	}

	// -----------------------------------------------------------------------
	

	private class Effect : CreatureStackEffect
	{	
		private string _id;
		private ItemEffect _effect;

		// -------------------------------------------------------------------
		
		public Effect(ItemEffect effect)
		{
			// With a blank className the id becomes the runtime name of this nested class.
			_id = effect.className.IfWhiteSpace(GetType().Name);
			_effect = effect;
		}

		// ---------------------------------------------------------------

		public override string id { get { return _id; } }
		public override bool isActive { get { return true; } }
		

		// -------------------------------------------------------------------		
		
		public override CreatureStackEffectIndication GetIndication()
		{
			return CreatureStackEffectIndication.None;
		}
		
		// -------------------------------------------------------------------		


		public override void Affect(CreatureAttributes attributes)
		{
			// Passes the effect's target so subclasses can inspect the stack.
			_effect.Affect(target, attributes);
		}
	}
}
