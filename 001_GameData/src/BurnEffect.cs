/*
 * Builds a burn effect whose cookie keeps a reference to this builder, so the damage, animation
 * and turn limit set here are read on every tick. On each new turn the cookie counts the turn,
 * plays the animation if one resolves, deals the damage with no attacking stack or action, and
 * IsOver ends the effect once the count reaches the limit.
 */
using System.Collections;

public class BurnEffect : CreatureStackEffectBuilder
{
    public ActionDamage     damage;
    public AnimationBase    damageAnimation;
    public int              turns = 1;

    public override CreatureStackEffect CreateEffect()
    {
        return new Effect(this);
    }

    public override CreatureStackEffectCookie CreateEffectCookie()
    {
        return new Cookie()
        {
            data = this,
            indication = CreatureStackEffectIndication.Negative,
        };
    }

    class Effect : CreatureStackEffect<BurnEffect, Cookie>
    {
        public Effect(BurnEffect builder)
            : base(builder)
        {
            activateBeforeTurn = true;
        }

        public override void Activate()
        {
        }

        public override void Deactivate()
        {
        }
    }

    class Cookie : CreatureStackEffectCookie
    {
        public BurnEffect               data;
        /// <summary>
        /// Turns already ticked for this cookie; it starts at zero, unlike the builder's limit.
        /// </summary>
        public int                      turns;

        public Cookie()
        {
        }

        public override string id
        {
            get
            {
                return data.className;
            }
        }

        public override IEnumerator OnNewTurn(AnimationSequence animationSequence)
        {
            // Counted before the damage, so with turns = 1 the first tick sets the count to 1 and
            // IsOver then returns true.
            ++turns;
            AnimationBase animation;
            // The damage below is applied whether or not an animation resolves.
            if ((animation = AnimationBase.GetAnimation(data.damageAnimation)) != null)
            {
                animationSequence.Play(animation, effect.target, effect.target.tile);
            }
            effect.target.TakeActionDamage(null, count, null, data.damage, 1.0f, animationSequence);
            return null;
        }

        public override bool IsOver()
        {
            // A limit of zero or less makes this true before any tick.
            return turns >= data.turns;
        }
    }
}
