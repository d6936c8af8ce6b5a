/*
 * Permanent trait that marks its stack as unable to move by raising the "cantMove" counter on the
 * attributes.
 */
using RalteNex;

// ReSharper disable once CheckNamespace 
public class ImmovableFeature : CreatureFeature
{
	public override CreatureStackEffect CreateEffect() { return new Effect(); }
	/// <summary>
	/// Creates no cookie; the effect is always active.
	/// </summary>
	public override CreatureStackEffectCookie CreateEffectCookie() { return null; }

	private class Effect : CreatureStackEffect
	{
		public override string id { get { return null; } }
		public override bool isActive { get { return true; } }

		public override CreatureStackEffectIndication GetIndication()
		{
			return CreatureStackEffectIndication.None;
		}

		public override void Affect(CreatureAttributes attributes)
		{
			// Uses a counter rather than a bool, so several sources can stack.
			attributes.custom["cantMove"] = attributes.custom.Int("cantMove") + 1;
        }
	}
}
