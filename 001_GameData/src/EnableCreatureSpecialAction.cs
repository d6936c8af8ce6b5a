/*
 * On initialize, adds or disables a creature special action depending on a save variable.
 */
using System;
using RalteNex;

// ReSharper disable once CheckNamespace 
public class EnableCreatureSpecialAction : CreatureScript {

    public CreatureAction action;

    public string conditionFlag;
    public bool flagNotSet;

    public override void OnInitialize()
    {
        var flag = GameData.Save.Current.Variables.Data.Bool(conditionFlag);
        // XOR with flagNotSet inverts the condition: flag false with flagNotSet true enables the
        // action.
        var enable = flag ^ flagNotSet;

        if(enable)
        {
            // Skips the action if it is already in the array, so it is never added twice.
            if(creature.specialActions != null && Array.IndexOf(creature.specialActions, action)>=0)
            {
                // Уже подключен.
                return;
            }

            if(creature.specialActions == null)
            {
                creature.specialActions = new[] {action};
            } else
            {
                // Grows the array by one and puts the action in the new last slot.
                Array.Resize(ref creature.specialActions, creature.specialActions.Length + 1);
                creature.specialActions[creature.specialActions.Length - 1] = action;
            }
            action.SetOwner(stack);

        } else
        {
            int i;
            if (creature.specialActions == null || (i = Array.IndexOf(creature.specialActions, action)) < 0) return;
            // Disabling sets the slot to null, so the array keeps its length.
            creature.specialActions[i] = null;
        }
    }
}
