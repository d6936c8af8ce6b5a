/*
 * Adds a temporary damage bonus to a creature stack. The builder creates one cookie per
 * application, and each cookie counts down its own turns. While cookies remain, Affect adds every
 * cookie's bonus to damageFactor.
 */
using System.Collections.Generic;
using RalteNex;

public class AttackEffect : CreatureStackEffectBuilder
{
    public const string Id = "AttackBonus";

	public float bonus = 0.1f;
	public int turns = 2;
	
    public override CreatureStackEffectCookie CreateEffectCookie()
	{
		// A bonus of exactly zero is marked Negative, because only a value above zero counts as
		// Positive. The cookie copies turns, so changing the builder later does not change cookies
		// already made.
		return new Cookie { data = this, indication = bonus > 0.0f ? CreatureStackEffectIndication.Positive : CreatureStackEffectIndication.Negative, turnsLeft = turns };
	}
	
	public override CreatureStackEffect CreateEffect()
	{
		return new Effect(this);
	}
	
	public class Effect : CreatureStackEffect<AttackEffect, Cookie>
	{
		public Effect(AttackEffect builder) : base(builder) { }
		
		public override string id
		{
			get
			{
				return builder.className.IfEmpty(Id);
			}
		}
		
		public override void Activate()
		{
		}
		
		public override void Deactivate()
		{
		}
		
		public override void Affect(CreatureAttributes attributes)
		{
			// Each application adds its bonus again, so two cookies with bonus 0.1 raise
			// damageFactor from 1.0 to 1.2.
			foreach (Cookie cookie in cookies)
			{
				attributes.damageFactor += cookie.data.bonus;
			}
		}
	}
	
	public class Cookie : CumulativeCreatureStackEffectCookie
	{
		public AttackEffect data;
		public int turnsLeft;
		
		public override string id
		{
			get
			{
				return data.className.IfEmpty(Id);
			}
		}
		
		public override System.Collections.IEnumerator OnNewTurn(AnimationSequence animationSequence)
		{
            // No animation is returned. When turnsLeft starts at 2, the second new turn brings it
            // to 0, and IsOver then reports the cookie finished.
            --turnsLeft;
            return null;
		}
		
		public override bool IsOver()
		{
			return turnsLeft <= 0;
		}
	}
}
