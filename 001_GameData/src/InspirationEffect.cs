/*
 * Timed buff that raises initiative once per stacked cookie, using the effect builder's value.
 * Each cookie is always marked Positive and counts its own turns down to expiry.
 */
using System.Collections;

// ReSharper disable once CheckNamespace 
public class InspirationEffect : CreatureStackEffectBuilder
{
    public const string Id = "Inspiration";

    public int initiativeIncrease;
	public int turns = 1;

	public override CreatureStackEffect CreateEffect() { return new Effect(this); }
	/// <summary>
	/// The cookie stores no builder; Affect reads initiativeIncrease from the effect's builder.
	/// </summary>
	public override CreatureStackEffectCookie CreateEffectCookie() { return new Cookie { indication = CreatureStackEffectIndication.Positive, turnsLeft = turns }; }


	private class Effect : CreatureStackEffect<InspirationEffect, Cookie>
	{
		public Effect(InspirationEffect builder) : base(builder)
		{
		}
    
        public override string id => Id;

        public override void Affect(CreatureAttributes attributes)
		{
			// Adds the increase once per cookie. For example, three cookies of 2 add 6.
			for (var i = cookies.Count - 1; i >= 0; i--)
			{
				attributes.initiative += builder.initiativeIncrease;
			}
		}
	}

	private class Cookie : CumulativeCreatureStackEffectCookie
	{
		public int turnsLeft;

	    public override string id => Id;

        /// <summary>
        /// Counts down once per new turn; the cookie is over at zero.
        /// </summary>
        public override IEnumerator OnNewTurn(AnimationSequence animationSequence)
		{
			turnsLeft--;
			return null;
		}

		public override bool IsOver()
		{
			return turnsLeft <= 0;
		}
	}
}
