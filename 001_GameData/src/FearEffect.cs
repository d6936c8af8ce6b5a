/*
 * Timed debuff that lowers initiative and damage factor once per stacked cookie, using the values
 * from the effect's single builder. Each cookie is always marked Negative and expires after a set
 * number of turns.
 */
using System.Collections;

// ReSharper disable once CheckNamespace 
public class FearEffect : CreatureStackEffectBuilder
{
    public const string Id = "Fear";

    public int initiativeDecrease;
	public float damageDecrease;
	public int turns = 1;

	public override CreatureStackEffect CreateEffect() { return new Effect(this); }

    /// <summary>
    /// The cookie holds no builder, so every cookie applies the effect builder's values.
    /// </summary>
    public override CreatureStackEffectCookie CreateEffectCookie() { return new Cookie { indication = CreatureStackEffectIndication.Negative, turnsLeft = turns }; }


    private class Effect : CreatureStackEffect<FearEffect, Cookie>
	{
		public Effect(FearEffect builder)
            : base(builder)
		{
		}

		public override string id
		{
			get { return Id; }
		}

		public override void Affect(CreatureAttributes attributes)
		{
			// Applies the decrease once per cookie. For example, initiativeDecrease 2 with three
			// cookies lowers initiative by 6.
			for (var i = cookies.Count - 1; i >= 0; i--)
			{
				attributes.initiative -= builder.initiativeDecrease;
				attributes.damageFactor -= builder.damageDecrease;
			}
		}
	}

	private class Cookie : CumulativeCreatureStackEffectCookie
	{
		public int turnsLeft;

	    public override string id
	    {
	        get { return Id; }
	    }

	    /// <summary>
	    /// Counts down once per new turn; IsOver becomes true at zero.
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
