/*
 * Speed bonus whose cookies each keep their own builder. The cookie's indication is chosen from
 * the sign of bonus, and Affect adds each cookie's bonus to speed.
 */
using UnityEngine;

public class SpeedEffect : CreatureStackEffectBuilder
{
    public const string Id = "SpeedBonus";

    public int bonus;

	public override CreatureStackEffect CreateEffect() { return new Effect(this); }

    public override CreatureStackEffectCookie CreateEffectCookie()
	{
		// Passes the Negative, None and Positive indications to PPUtilities.Sign together with
		// bonus.
		return new Cookie 
		{ 
			data = this,
			indication = PPUtilities.Sign(bonus, CreatureStackEffectIndication.Negative, CreatureStackEffectIndication.None, CreatureStackEffectIndication.Positive)
		}; 
	}


	public class Effect : CreatureStackEffect<SpeedEffect, Cookie>
	{
	    public Effect(SpeedEffect builder)
            : base(builder)
		{
		}

        public override string id => Id;

        public override void Activate()
		{
		}

		public override void Deactivate()
		{
        }

		public override void Affect(CreatureAttributes attributes)
		{

            foreach (var cookie in cookies)
			{
                // Mathf.Max keeps speed from going below zero. Speed 4 with bonus -2 becomes 2, and
                // with bonus 3 it becomes 7.
                attributes.speed = Mathf.Max(0,attributes.speed + cookie.data.bonus);

            }

		}
    }

    public class Cookie : CreatureStackEffectCookie
	{
		public SpeedEffect data;

        public override string id => Id;

		public override void OnAdded()
		{
			effect.target.SetAttributesDirty();
		}

		public override void OnRemoved()
		{
			effect.target.SetAttributesDirty();
		}
		
		/// <summary>
		/// IsOver always returns true, and there is no turn counter.
		/// </summary>
		public override bool IsOver()
		{
			return true;
		}
	}
}
