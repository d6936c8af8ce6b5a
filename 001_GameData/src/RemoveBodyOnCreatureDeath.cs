/*
 * On death, hides the creature and removes its body from the tile, and runs no coroutine.
 */
using System.Collections;

// ReSharper disable once CheckNamespace 
public class RemoveBodyOnCreatureDeath : CreatureScript
{
    public override IEnumerator OnDeath(CreatureStack killer, Player killerPlayer)
    {
        stack.creature.isVisible = false;
        stack.tile.RemoveDeadCreature(stack);
        return null;
    }
}
