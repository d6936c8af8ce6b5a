/*
 * Timed buff that adds flat physical and magical defense. Each cookie keeps a reference to the
 * builder that made it and counts down its own turns. Affect sums the buffs of all live cookies
 * and adds them to the stack's attributes. Activate and Deactivate do nothing here, because adding
 * or removing a cookie marks the attributes dirty and that triggers recalculation.
 */
using System.Collections;
using RalteNex;
using UnityEngine;

public class DefenseEffect : CreatureStackEffectBuilder
{
    public const string Id = "StandardDefense";
	
	public CreatureStackEffectIndication indication;
    public bool activateBeforeTurn;

	public float physicalDefenseBuff = 20;
	public float magicalDefenseBuff = 20;
	
	public int turns = 1;
	
	/// <summary>
	/// The cookie keeps this builder as data, so Affect reads each cookie's own buff values rather
	/// than the shared effect builder's.
	/// </summary>
	public override CreatureStackEffectCookie CreateEffectCookie() { return new Cookie { data = this, turnsLeft = this.turns, indication = indication}; }
    public override CreatureStackEffect CreateEffect() { return new Effect(this); }


    public class Effect : CreatureStackEffect<DefenseEffect, Cookie>
    {
        public Effect(DefenseEffect builder) : base(builder)
        {
            activateBeforeTurn = builder.activateBeforeTurn;
        }

        /// <summary>
        /// Falls back to "StandardDefense" when className is empty.
        /// </summary>
        public override string id => builder.className.IfEmpty(Id);

        public override void Activate()
        {
        }

        public override void Deactivate()
        {
        }

        /// <summary>
        /// Sums every cookie's buffs, then floors the result. For example, two cookies of 20 on a
        /// physicalDefense of 50 give 90.
        /// </summary>
        public override void Affect(CreatureAttributes attributes)
        {
            var physicalDefense = 0f;
            var magicalDefense = 0f;

            foreach (var cookie in this.cookies)
            {
                physicalDefense += cookie.data.physicalDefenseBuff;
                magicalDefense += cookie.data.magicalDefenseBuff;

            }

            attributes.physicalDefense = Mathf.FloorToInt(attributes.physicalDefense + physicalDefense);
            attributes.magicalDefense = Mathf.FloorToInt(attributes.magicalDefense + magicalDefense);

        }
        
	}
    

    public class Cookie : CreatureStackEffectCookie
	{
		public DefenseEffect data;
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
		/// Counts down once per new turn. With turns = 1 the cookie is over after its first new
		/// turn.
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
