/*
 * Drives one computer-controlled stack's turn as a battle state. Logic asks Decide, which lives in
 * the other parts of this partial class, for a weighted-random PossibleAction and wraps it in the
 * ProcessAction iterator. ProcessAction turns that choice into a sequence of scene.playerAction
 * and scene.targetTile assignments. It yields null after each step the scene must carry out, and
 * Logic keeps the enumerator in _logic so the next call resumes it. Yielding marker instead makes
 * Logic drop the enumerator and decide again at once. NewCreature must run before a new stack's
 * first Logic call so that no enumerator or escape flag carries over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using RalteNex;

/// <summary>
/// Perform logic in the state of Logic
/// </summary>
public partial class AILogicState : BattleStateBase
{
    /// <summary>
    /// Turns on the decision logs and the value labels drawn on field tiles.
    /// </summary>
    public static bool debugAI;

    public static readonly AILogicState instance = new AILogicState();
    /// <summary>
    /// Yielded by ProcessAction to ask Logic for a fresh decision within the same call.
    /// </summary>
    private static readonly object marker = new object();

    /// <summary>
    /// ProcessAction enumerator in progress, kept across Logic calls until it ends or yields
    /// marker.
    /// </summary>
    private IEnumerator _logic;
    /// <summary>
    /// Set when an Escape is processed and cleared only in NewCreature.
    /// </summary>
    private bool _escaped;

    public override void NewCreature()
    {
        _logic = null;
        _escaped = false;
        if (debugAI)
        {
            PPDebug.ClearLabels();
        }
    }

    /// <summary>
    /// Each call advances the stored enumerator by one step, or further when marker requests a new
    /// decision. The method itself yields nothing, so all of its work happens on the caller's first
    /// MoveNext.
    /// </summary>
    public override IEnumerator Logic()
    {
        while (true)
        {
            if (_logic == null)
            {
                // Decide and its helpers append to these lists, so they must be emptied before
                // every new decision.
                _possibleTargets.Clear();
                _possibleActions.Clear();
                if (debugAI)
                {
                    PPDebug.AppendLabel("me", scene.currentStack.tile.transform, default(Color));
                }
                _logic = ProcessAction(Decide());
            }
            bool haveNext = _logic.MoveNext();
            if (!haveNext)
            {
                // The enumerator has finished, so the next call starts a fresh decision.
                _logic = null;
            }
            else if (_logic.Current != null)
            {
                // A non-null yield can only be marker. The enumerator is dropped and Decide runs
                // again in this same call, so a stack that has just moved can use what is left of
                // its turn.
                _logic = null;
                continue;
            }
            // A null yield leaves _logic in place, so the next call resumes right after the step
            // the scene is now executing.
            break;
        }
        yield break;
    }

    /// <summary>
    /// Fallback when an action cannot be carried out: a stack that is already waiting defends, and
    /// any other stack waits.
    /// </summary>
    void Skip()
    {
        if (scene.currentStack.isWaiting)
        {
            scene.playerAction = BattleScenePlayerAction.Defend;
        }
        else
        {
            scene.playerAction = BattleScenePlayerAction.Wait;
        }
    }

    private IEnumerator ProcessAction(PossibleAction action)
    {
        if (debugAI)
        {
            Debug.Log("Action: " + action);
        }

        if (action.special == PossibleActionSpecial.Escape)
        {
            // Remembering the Escape stops a re-decision later in this turn from running the
            // ranged repositioning in Decide again.
            _escaped = true;
        }

        if (action.special == PossibleActionSpecial.Wait)
        {
            scene.playerAction = BattleScenePlayerAction.Wait;
            yield break;
        }

        if (action.special == PossibleActionSpecial.Defend)
        {
            scene.playerAction = BattleScenePlayerAction.Defend;
            yield break;
        }

        // move records whether a move was requested at all, before a move onto the current tile is
        // dropped. Below, it decides whether a targetless action skips or asks for a re-decision.
        bool move = action.moveTo != null;
        if (action.moveTo == scene.currentStack.tile)
        {
            action.moveTo = null;
        }

        if (action.moveTo != null)
        {
            int moveToX = action.moveTo.tileX, moveToY = action.moveTo.tileY;
            // TrimPath may rewrite the coordinates given the current action points. When it
            // returns false the turn is skipped instead of moving.
            if (scene.TrimPath(ref moveToX, ref moveToY, scene.currentStack.GetActionPoints()))
            {
                action.moveTo = scene.field.GetTileAtIndex(moveToX, moveToY);
            }
            else
            {
                if (debugAI)
                {
                    Debug.Log("trim failed");
                    scene.DebugMap();
                }
                Skip();
                yield break;
            }
        }

        if (action.moveTo != null)
        {
            if (action.moveTo.IsFreeFor(scene.currentStack))
            {
                scene.targetTile = action.moveTo;
                scene.playerAction = BattleScenePlayerAction.Move;
                yield return null;
            }
            else
            {
                Skip();
                yield break;
            }
        }

        if (action.target == null)
        {
            if (!move)
            {
                Skip();
            }
            else
            {
                // After a pure move such as Escape, marker makes Logic run Decide again for the
                // remainder of the turn.
                yield return marker;
            }
            yield break;
        }

        // A target tile with no creature on it is treated as a move destination, not as something
        // to act on.
        if (action.target.creature == null)
        {
            if (action.target.IsFreeFor(scene.currentStack))
            {
                FieldTile moveTo = action.target;
                int moveToX = moveTo.tileX, moveToY = moveTo.tileY;
                if (scene.TrimPath(ref moveToX, ref moveToY, scene.currentStack.GetActionPoints()))
                {
                    moveTo = scene.field.GetTileAtIndex(moveToX, moveToY);
                }
                else
                {
                    moveTo = null;
                }
                if (moveTo != null)
                {
                    scene.targetTile = moveTo;
                    scene.playerAction = BattleScenePlayerAction.Move;
                    yield break;
                }
            }
            Skip();
            yield break;
        }

        CreatureAction[] spec = scene.currentStack.creature.specialActions;
        ActionBase act;
        bool special;
        // Only the first special action is ever used, which matches DecideSpecial. Any other
        // action falls back to the creature's default action.
        if (action.action != null && spec != null && spec.Length > 0 && spec[0] == action.action)
        {
            act = action.action;
            special = true;
        }
        else
        {
            act = scene.currentStack.creature.GetDefaultAction();
            special = false;
        }

        if (act == null)
        {
            Skip();
            yield break;
        }

        act.UpdateState();

        FieldTile from;
        // A negative distance means the target cannot be acted on at all. from receives the tile
        // to act from.
        int dist = act.GetDistanceToAct(action.target, out from);
        if (dist < 0)
        {
            Skip();
            yield break;
        }

        if (dist > 0)
        {
            // In these cases the stack first moves toward from, and yields so the move executes
            // before the action is selected.
            if (dist < scene.currentStack.GetActionPoints() || !act.IsAvailable() || !act.CanTarget(action.target))
            {
                int fromX = from.tileX, fromY = from.tileY;
                if (scene.TrimPath(ref fromX, ref fromY, scene.currentStack.GetActionPoints()))
                {
                    from = scene.field.GetTileAtIndex(fromX, fromY);
                }
                scene.targetTile = from;
                scene.playerAction = BattleScenePlayerAction.Move;
                yield return null;
            }
        }

        if (special)
        {
            scene.playerAction = BattleScenePlayerAction.SelectSpecialAction;
            yield return null;
        }
        else
        {
            scene.playerAction = BattleScenePlayerAction.SelectDefaultAction;
            yield return null;
        }

        // The action the scene has selected must still be available and able to target the
        // original tile; otherwise the turn falls back to Skip.
        if (scene.currentAction.IsAvailable() && scene.currentAction.CanTarget(action.target))
        {
            scene.targetTile = action.target;
            scene.playerAction = BattleScenePlayerAction.Action;
            yield break;
        }

        Skip();
    }
}
