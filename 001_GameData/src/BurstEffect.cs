/*
 * Applies a short burst of speed, damage and defence to a creature stack. Adding or removing a
 * cookie marks the target's attributes dirty. Affect then sums the bonuses of every cookie present
 * and applies them to the attributes.
 */
using UnityEngine;

public class BurstEffect : CreatureStackEffectBuilder
{
    public const string Id = "Burst";

	public int speedBonus;
    public float damageBonus;
	public float defenceBonus;

	public override CreatureStackEffect CreateEffect()
	{
		return new Effect(this);
	}
	
	public override CreatureStackEffectCookie CreateEffectCookie()
	{
		return new Cookie { data = this, indication = CreatureStackEffectIndication.Positive };
	}
	
	public class Effect : CreatureStackEffect<BurstEffect, Cookie>
	{
		public Effect(BurstEffect builder) : base(builder)
		{
			// This effect is flagged to activate before the stack's turn.
			activateBeforeTurn = true;
		}
		
		public override string id
		{
			get
			{
				return Id;
			}
		}
		
		/// <summary>
		/// Activate and Deactivate are overridden as empty, so the base versions do not mark
		/// attributes dirty here. The cookie's OnAdded and OnRemoved do that instead.
		/// </summary>
		public override void Activate()
		{
		}
		
		public override void Deactivate()
		{
		}
		
		public override void Affect(CreatureAttributes attributes)
		{
			float defensiveFactor = 1.0f;
			
			foreach (Cookie cookie in cookies)
			{
                // Speed is clamped after each cookie, so it never goes below zero part way through
                // the sum.
                attributes.speed = Mathf.Max(0, attributes.speed + cookie.data.speedBonus);
                attributes.damageFactor += cookie.data.damageBonus;
				// The defence bonuses add up into one multiplier that starts at 1 and cannot fall
				// below 0. With two cookies at -0.25, the factor is 0.5, and a physical defence of
				// 7 becomes floor(3.5) = 3.
				defensiveFactor = Mathf.Max(0.0f, defensiveFactor + cookie.data.defenceBonus);				
			}
			
			// When the factor stays at 1, the defences are left as they are, which avoids rounding
			// them for no change.
			if (!Mathf.Approximately(defensiveFactor, 1.0f))
			{
				attributes.physicalDefense = Mathf.FloorToInt(attributes.physicalDefense * defensiveFactor);
				attributes.magicalDefense = Mathf.FloorToInt(attributes.magicalDefense * defensiveFactor);
			}
		}
	}
	
	public class Cookie : CreatureStackEffectCookie
	{
		public BurstEffect data;
		
		public override string id
		{
			get
			{
				return Id;
			}
		}

		public override void OnAdded()
		{
			effect.target.SetAttributesDirty();
		}
		
		public override void OnRemoved()
		{
			effect.target.SetAttributesDirty();
		}
		
		/// <summary>
		/// IsOver always returns true, so this cookie counts as finished whenever its owner checks.
		/// </summary>
		public override bool IsOver()
		{
			return true;
		}
	}
}
