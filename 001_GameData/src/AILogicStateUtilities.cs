/*
 * Side tests and strength ratios behind IsOffensive, which Decide calls once per decision. Allies
 * are stacks of the current player, and every other player's stack, neutral ones included, counts
 * as an enemy.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using RalteNex;

partial class AILogicState
{
    private bool IsAlly(CreatureStack stack)
    {
        return stack.player == scene.currentPlayer;
    }

    private bool IsEnemy(CreatureStack stack)
    {
        return stack.player != scene.currentPlayer;
    }

    private bool IsEnemy(Player player)
    {
        return player != scene.currentPlayer;
    }

    /// <summary>
    /// Computes the strength (count * leadership) of shooters able to target a stack passing allyCheck, relative to all stacks passing enemyCheck</summary>
    /// <returns>
    /// The ratio, or 1 if the checked stacks have no strength</returns>
    private float ComputeRelativeStrength(Func<CreatureStack, bool> enemyCheck, Func<CreatureStack, bool> allyCheck)
    {
        // enemy sums the shooters among enemyCheck stacks that can target an allyCheck stack,
        // while ally sums all enemyCheck stacks; 30 against 100 gives 0.3.
        float enemy = 0f, ally = 0f;
        foreach (CreatureStack stack in scene.totalCreatures)
        {
            if (stack.isDead || !enemyCheck(stack))
            {
                continue;
            }
            ActionBase a = stack.creature.GetDefaultAction();
            if (a == null)
            {
                continue;
            }
            if (stack.creature.isShooter)
            {
                foreach (ActionTarget target in a.EnumerateCreatureTargets())
                {
                    if (allyCheck(target.stack))
                    {
                        enemy += stack.count * stack.creature.metadata.leadership;
                        break;
                    }
                }
            }
            ally += stack.count * stack.creature.metadata.leadership;
        }
        return ally > 0 ? enemy / ally : 1f;
    }

    private bool IsOffensive()
    {
        // The stack is offensive at once if any enemy melee stack can reach an allied shooter.
        foreach (CreatureStack stack in scene.totalCreatures)
        {
            if (stack.isDead || !IsEnemy(stack) || stack.creature.isShooter)
            {
                continue;
            }
            ActionBase a = stack.creature.GetDefaultAction();
            if (a == null)
            {
                continue;
            }
            a.UpdateState();
            foreach (ActionTarget target in a.EnumerateCreatureTargets())
            {
                if (IsAlly(target.stack) && target.stack.creature.isShooter)
                {
                    return true;
                }
            }
        }
        // An enemy shooter share above 0.2 means offensive. Otherwise an allied shooter share
        // above 0.8 means defensive, and anything else is offensive.
        if (ComputeRelativeStrength(IsEnemy, IsAlly) > 0.2f)
        {
            return true;
        }
        if (ComputeRelativeStrength(IsAlly, IsEnemy) > 0.8f)
        {
            return false;
        }
        return true;
    }
}
