/*
 * Timed stance that scales both defenses by a factor and lowers speed. Each cookie keeps its own
 * builder and turn count. Affect multiplies the factors of all cookies and adds up their speed
 * penalties, and adding or removing a cookie marks the attributes dirty.
 */
using System.Collections;
using RalteNex;
using UnityEngine;

public class GolemDefenseEffect : CreatureStackEffectBuilder
{
    public const string Id = "GolemDefense";
	
	public CreatureStackEffectIndication indication;
    public bool activateBeforeTurn;

	public float factor = 1.0f;
	public int speedPenalty = 1;
	
	public int turns = 1;
	
	public override CreatureStackEffectCookie CreateEffectCookie() { return new Cookie { data = this, turnsLeft = this.turns, indication = indication}; }
    public override CreatureStackEffect CreateEffect() { return new Effect(this); }


    public class Effect : CreatureStackEffect<GolemDefenseEffect, Cookie>
	{
	    public Effect(GolemDefenseEffect builder)
            : base(builder)
		{
            activateBeforeTurn = builder.activateBeforeTurn;
		}

        /// <summary>
        /// When className is empty this falls back to this class's Id, as the cookie's id does.
        /// </summary>
        public override string id => builder.className.IfEmpty(Id);
    
        public override void Activate()
		{
		}

		public override void Deactivate()
		{
        }

		/// <summary>
		/// Factors multiply: two cookies with factor 1.5 give 2.25, and a defense of 10 becomes 22
		/// after flooring.
		/// </summary>
		public override void Affect(CreatureAttributes attributes)
		{
			var factor = 1f;
			var speedPenalty = 0;

			foreach (var cookie in this.cookies)
			{
				factor *= cookie.data.factor;
				speedPenalty += cookie.data.speedPenalty;

            }

			attributes.magicalDefense = Mathf.FloorToInt(attributes.magicalDefense * factor);
			attributes.physicalDefense = Mathf.FloorToInt(attributes.physicalDefense * factor);
			// Speed of 1 or less is left alone. Any other speed drops by the summed penalty but
			// not below 1, so speed 3 with penalty 5 becomes 1.
			if (attributes.speed > 1)
				attributes.speed = Mathf.Max(1,attributes.speed - speedPenalty);

		}
    }

    public class Cookie : CreatureStackEffectCookie
	{
		public GolemDefenseEffect data;
		public int turnsLeft;

        public override string id => data.className.IfEmpty(Id);

        public override void OnAdded()
		{
			effect.target.SetAttributesDirty();
		}

		public override void OnRemoved()
		{
			effect.target.SetAttributesDirty();
		}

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
