/*
 * Stuns a creature: the builder's Effect raises the skipTurn counter and is flagged to activate
 * before the turn, while its Negative-marked Cookie counts new turns and ends the stun once that
 * count reaches the builder's turns.
 */
using System.Collections;
using RalteNex;

public class StunEffect : CreatureStackEffectBuilder {
    public const string Id = "Stun";
    public int turns = 1;

    private class Effect : CreatureStackEffect<StunEffect, Cookie> {
        public Effect(StunEffect builder) : base(builder) {
            activateBeforeTurn = true;
        }

        public override string id {
            get {
                return Id;
            }
        }

        public override void Affect(CreatureAttributes attributes) {
            // Increments rather than sets, so two stacked stuns leave skipTurn at 2.
            attributes.custom["skipTurn"] = attributes.custom.Int("skipTurn", 0) + 1;
        }
    }

    private class Cookie : CreatureStackEffectCookie {
        public StunEffect data;
        public int turns;

        public override string id {
            get {
                return Id;
            }
        }

        public override IEnumerator OnNewTurn(AnimationSequence animationSequence) {
            turns++;
            return null;
        }

        public override bool IsOver() {
            // Each cookie keeps its own count but reads the limit live from the shared builder, so
            // changing turns on the builder also changes when existing stuns end.
            return turns >= data.turns;
        }
    }

    public override CreatureStackEffect CreateEffect() {
        return new Effect(this);
    }

    public override CreatureStackEffectCookie CreateEffectCookie() {
        return new Cookie { data = this, indication = CreatureStackEffectIndication.Negative };
    }
}
