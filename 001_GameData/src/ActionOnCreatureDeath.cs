/*
 * Death trigger that runs a configured action when its stack dies, aimed at its own tile or at the
 * killer's tile. It refreshes and checks the action first. If removeBody is set, it hides the body
 * and takes it off its tile, then consumes the action and returns the action's logic coroutine.
 */
using System.Collections;

// ReSharper disable once CheckNamespace 
public class ActionOnCreatureDeath : CreatureScript
{
	public ActionBase action;
	public ActionOnCreatureDeathTarget target;

	public bool removeBody;

	public override void Configure(CreatureStack stack)
	{
		base.Configure(stack);

        // The action is owned by the dying stack, so it must be configured before OnDeath runs.
        action.SetOwner(stack);
    }

	public override IEnumerator OnDeath(CreatureStack killer, Player killerPlayer)
	{		
        action.UpdateState();
        // Returning null means there is nothing to run for this death.
        if (!action.IsAvailable()) return null;

	    FieldTile targetTile = null;
	    switch (target)
	    {
	        case ActionOnCreatureDeathTarget.Self:
                targetTile = stack.tile;
	            break;
            // Any other target value is treated as Killer. With no killer the tile stays null and
            // is still passed to CanTarget.
            case ActionOnCreatureDeathTarget.Killer:
            default:
                if(killer!=null)
                    targetTile = killer.tile;
                break;
	    }

	    if (!action.CanTarget(targetTile)) return null;

        if (removeBody)
        {
            stack.creature.isVisible = false;
            stack.tile.RemoveDeadCreature(stack);
            // Sets the hidden creature's depth from its current vertical position on the battle
            // field.
            stack.creature.SetZ(BattleScene.current.field.GetZForY(creature.transform.position.y));
        }
        
		// The action is consumed before its logic coroutine is returned.
		action.Consume();
		return action.Logic(targetTile);
	}
}
