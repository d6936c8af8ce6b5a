/*
 * Permanent trait that raises the "noEnemyRetaliation" counter on the attributes every time they
 * are computed.
 */
using RalteNex;

// ReSharper disable once CheckNamespace 
public class NoEnemyRetaliationFeature : CreatureFeature
{
	public override CreatureStackEffect CreateEffect() { return new Effect(); }
	/// <summary>
	/// Creates no cookie, so nothing tracks expiry for this effect.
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
			// Increments the counter, so several sources can add up.
			attributes.custom["noEnemyRetaliation"] = attributes.custom.Int("noEnemyRetaliation") + 1;
        }
	}
}
