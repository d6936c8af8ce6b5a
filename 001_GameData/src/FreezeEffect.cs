/*
 * Freezes a creature: the builder hands out an Effect that raises the creature's cantMove counter,
 * and a Cookie marked Negative that counts new turns and reports the freeze over once that count
 * reaches the builder's turns.
 */
using System.Collections;
using RalteNex;

public class FreezeEffect : CreatureStackEffectBuilder {
    public const string Id = "Freeze";
    public int turns = 1;

    private class Effect : CreatureStackEffect<FreezeEffect, Cookie> {
        public Effect(FreezeEffect builder) : base(builder) {
        }

        public override string id {
            get {
                return Id;
            }
        }

        public override void Affect(CreatureAttributes attributes) {
            // Adds one to the current value (0 if absent) instead of setting a flag, so two
            // stacked freezes leave cantMove at 2.
            attributes.custom["cantMove"] = attributes.custom.Int("cantMove", 0) + 1;
        }
    }

    private class Cookie : CreatureStackEffectCookie {
        public FreezeEffect data;
        public int turnsPassed;

        public override string id {
            get {
                return Id;
            }
        }

        public override IEnumerator OnNewTurn(AnimationSequence animationSequence) {
            turnsPassed++;
            return null;
        }

        public override bool IsOver() {
            // With turns = 1, the first new turn raises the count to 1 and ends the freeze; a
            // setting of 0 or less ends it before any turn passes.
            return turnsPassed >= data.turns;
        }
    }

    public override CreatureStackEffect CreateEffect() {
        return new Effect(this);
    }

    public override CreatureStackEffectCookie CreateEffectCookie() {
        return new Cookie { data = this, indication = CreatureStackEffectIndication.Negative };
    }
}
