/*
 * On initialize, locks or unlocks an action from a save flag, with flagNotSet inverting the
 * result.
 */
using RalteNex;

// ReSharper disable once CheckNamespace 
public class UnlockCreatureSpecialAction : CreatureScript {

    public ActionBase action;

    [GameData.Flag]
    public string conditionFlag;
    public bool flagNotSet;

    public override void OnInitialize()
    {
        action.isLocked = !(GameData.Save.Current.Variables.Data.Bool(conditionFlag) ^ flagNotSet);
    }
}
