/*
 * On initialize, raises a custom attribute counter on the creature, optionally gated by a save
 * flag.
 */
using GameData;
using RalteNex;

// ReSharper disable once CheckNamespace 
public class SetCreatureFlag : CreatureScript {

	public string flag;

    [Flag]
    public string conditionFlag;
    public bool flagNotSet;

    public override void OnInitialize()
    {
        // With no condition flag set, the counter is always raised.
        if(!conditionFlag.IsNullOrWhiteSpace())
        {
            var isSet = Save.Current.Variables.Data.Bool(conditionFlag);
            var enable = isSet ^ flagNotSet;

            if (!enable)
                return;
        }

	    // Increments instead of setting, so several scripts can stack the same flag.
	    creature.attributes.custom[flag] = creature.attributes.custom.Int(flag) + 1;
	}
}
