/*
 * Value types for the decision: candidate actions with their roulette weight, weighted attack
 * targets, and the value and k pair returned by CalculateTargetPriority.
 */
using RalteNex;

public partial class AILogicState
{
    struct PossibleAction
    {
        /// <summary>
        /// ProcessAction handles a non-None special before it looks at target and moveTo.
        /// </summary>
        public PossibleActionSpecial special;
        public FieldTile target;
        public FieldTile moveTo;
        /// <summary>
        /// Used only when it equals the creature's first special action; otherwise ProcessAction
        /// uses the default action.
        /// </summary>
        public ActionBase action;
        /// <summary>
        /// Roulette weight. A weight of 0 is drawn only when every candidate's weight is 0.
        /// </summary>
        public int priority;
        public string debug;

        public override string ToString()
        {
            // The text shows the special first, then the target, then the move tile.
            if (this.special != PossibleActionSpecial.None)
            {
                return this.special + ",  " + this.priority + "(" + this.debug + ")";
            }
            else if (this.target != null)
            {
                return (this.action != null && !PPText.IsNullOrWhiteSpace(this.action.className) ? this.action.className + " -> " : string.Empty) + (this.target.creature != null ? this.target.creature.name : this.target.name) + ",  " + this.priority + "(" + this.debug + ")";
            }
            else if (this.moveTo != null)
            {
                return this.moveTo.name + ",  " + this.priority + "(" + this.debug + ")";
            }
            else
            {
                return "nothing";
            }
        }
    }

    enum PossibleActionSpecial
    {
        None,
        Wait,
        Defend,
        Escape,
    }

    struct PossibleTarget
    {
        public FieldTile target;
        public int priority;
    }

    struct PriorityPair
    {
        public float value;
        /// <summary>
        /// Square of the hit-points to damage ratio, capped at 1; specials scale their weight by
        /// it.
        /// </summary>
        public float k;
    }
}
