/*
 * Chooses an attack target for offensive play and adds the matching attack, wait and defend
 * candidates to _possibleActions. Enemies the default action can hit are weighted by
 * CalculateTargetPriority, and one is drawn with GetRandomTarget unless a memorized target is
 * still alive. A single weaker target may be approached from the side nearest another threatening
 * enemy. When no enemy can be hit directly, the most valuable reachable enemy is used instead.
 * CalculateTargetPriority caches its results per tile in a dictionary that lives for one
 * DecideOffensive call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using RalteNex;

partial class AILogicState
{
    /// <summary>
    /// Decide what to do during offensive situation
    /// </summary>
    FieldTile DecideOffensive()
    {
        // Without a default action, no target is returned and no candidate is added.
        if (_defaultAction == null)
        {
            return null;
        }

        // prioritized targets by distance and power
        Dictionary<IntVector2, PriorityPair> priorityCache = new Dictionary<IntVector2, PriorityPair>(IntVector2.equalityComparer);

        FieldTile target = null;

        foreach (ActionTarget at in _defaultAction.EnumerateCreatureTargets())
        {
            if (!IsEnemy(at.stack))
            {
                continue;
            }

            object memorizedTarget;
            // A memorized target that still holds a live creature wins outright. The loop stops
            // there, so enemies after it get no PossibleTarget entry.
            if (_mover.scriptData.TryGetValue("memorizedTarget", out memorizedTarget) && memorizedTarget != null)
            {
                FieldTile memTarget = (FieldTile)memorizedTarget;
                if (memTarget.creature != null && !memTarget.creature.isDead)
                {
                    if (debugAI)
                    {
                        Debug.Log("Remembered: " + memTarget.creature.name);
                    }
                    target = memTarget;
                    break;
                }
            }

            PriorityPair v = CalculateTargetPriority(_defaultAction, at.stack, priorityCache);
            // Converts the value to an integer weight; for example, 2.35 gives 24.
            int priority = Mathf.CeilToInt(v.value * 10);

            _possibleTargets.Add(new PossibleTarget { target = at.stack.tile, priority = priority });
        }

        if (target == null && _possibleTargets.Count > 0)
        {
            target = GetRandomTarget();
        }

        if (target != null)
        {
            FieldTile preMoveTo = null;
            // Flanking is tried only for a slow melee stack with more than one action point, when
            // there is a single candidate target weaker than the mover.
            if (!_mover.creature.isShooter && _moverActionPoints > 1 && _moverAttributes.effectiveSpeed < 5 && _possibleTargets.Count == 1 && target.creature.power < _mover.power)
            {
                // try to go behind enemy's back
                int minDist = int.MaxValue;
                CreatureStack nearest = null;
                // Looks for the closest other enemy whose default action can reach some ally. For
                // a melee enemy, being able to reach only the mover does not count.
                foreach (CreatureStack stack in _enemies)
                {
                    if (stack.tile == target)
                    {
                        continue;
                    }
                    ActionBase stackDef = stack.creature.GetDefaultAction();
                    if (stackDef == null)
                    {
                        continue;
                    }
                    stackDef.UpdateState();

                    int dist = scene.GetDistance(_mover.tile.index, stack.tile.index);
                    if (dist >= minDist)
                    {
                        continue;
                    }

                    foreach (ActionTarget at in stackDef.EnumerateCreatureTargets())
                    {
                        if (!stack.creature.isShooter && at.stack.tile == _mover.tile)
                        {
                            continue;
                        }
                        if (!IsAlly(at.stack))
                        {
                            continue;
                        }
                        minDist = dist;
                        nearest = stack;
                        break;
                    }
                }
                if (nearest != null)
                {
                    if (debugAI)
                    {
                        Debug.Log("Nearest: " + nearest.name);
                    }
                    minDist = int.MaxValue;
                    // Among the target's neighbours the mover can get to, this picks the one
                    // closest to that enemy. If that neighbour is the mover's current tile,
                    // preMoveTo stays null.
                    foreach (FieldTile neighbour in target) if (CanGoToAct(neighbour))
                        {
                            int dist = scene.GetDistance(neighbour.index, nearest.tile.index);
                            if (dist < minDist)
                            {
                                preMoveTo = neighbour != _mover.tile ? neighbour : null;
                                minDist = dist;
                            }
                        }
                }
            }
            if (preMoveTo != null)
            {
                // A flanking approach gets priority 2000, far above the plain attack at 100.
                _possibleActions.Add(new PossibleAction { moveTo = preMoveTo, target = target, priority = 2000 });
            }
            else
            {
                _possibleActions.Add(new PossibleAction { target = target, priority = 100 });
            }
        }
        else
        {
            // Only a stack that is not already waiting may get this Wait.
            if (!_mover.isWaiting)
            {
                // add no/last target actions

                int totalCount = 0, fastCount = 0;
                foreach (CreatureStack stack in scene.aliveCreatures)
                {
                    if (IsEnemy(stack))
                    {
                        if (stack.GetActionPoints() > 0 && stack.GetEffectiveAttributes().initiative > _moverAttributes.initiative)
                        {
                            fastCount++;
                        }
                        totalCount++;
                    }
                }

                if (fastCount > 0)
                {
                    // The weight grows with the share of faster enemies, using integer math: 1
                    // fast enemy out of 4 gives 50 + 200/4 = 100. When _wait is false the weight
                    // is 0.
                    _possibleActions.Add(new PossibleAction { special = PossibleActionSpecial.Wait, priority = _wait ? 50 + fastCount * 200 / totalCount : 0 });
                }
            }

            float minPriority = 1f;
            FieldTile nearest = null;
            // target is null when this loop starts, so the first reachable enemy is taken whatever
            // its priority; later reachable enemies replace it only with a higher priority.
            // Unreachable enemies (distance int.MaxValue) update nearest only while no reachable
            // one has been found and only when their priority exceeds 1.
            foreach (CreatureStack stack in _enemies)
            {
                PriorityPair v = CalculateTargetPriority(_defaultAction, stack, priorityCache);
                float priority = v.value;
                bool isReachable = scene.GetDistance(_mover.tile.index, stack.tile.index) < int.MaxValue;

                if (target != null)
                {
                    if (isReachable && priority > minPriority)
                    {
                        minPriority = priority;
                        target = stack.tile;
                    }
                }
                else
                {
                    if (isReachable)
                    {
                        minPriority = priority;
                        target = stack.tile;
                    }
                    else if (priority > minPriority)
                    {
                        minPriority = priority;
                        nearest = stack.tile;
                    }
                }
            }
            if (target != null)
            {
                _possibleActions.Add(new PossibleAction { target = target, priority = 50 });
            }
            else if (nearest != null)
            {
                _possibleActions.Add(new PossibleAction { target = nearest, priority = 50 });
            }
        }

        // A shooter gets Wait at 1000 when all of these hold: its target is beyond range,
        // proximity lowers its damage, it is not in proximity now, the target can still act with
        // initiative at least the mover's, and none of the target's actions can reach an ally.
        // Otherwise Wait is added at 0.
        if (!_mover.isWaiting && target != null)
        {
            int waitPriority = 0;
            if (_mover.creature.isShooter)
            {
                ActionRanged ar = _defaultAction as ActionRanged;
                if (ar != null && ar.range >= 0 && scene.GetDistance(_mover.tile.index, target.index, true) > ar.range && ar.proximityDamageFactor < 1f && !ar.inProximity)
                {
                    if (target.creature.GetActionPoints() > 0 && target.creature.GetEffectiveAttributes().initiative >= _moverAttributes.initiative)
                    {
                        bool hasAlly = false;
                        foreach (ActionBase ab in target.creature.creature.EnumerateAvailableActions())
                        {
                            foreach (ActionTarget at in ab.EnumerateCreatureTargets())
                            {
                                if (IsAlly(at.stack))
                                {
                                    hasAlly = true;
                                    break;
                                }
                            }
                            if (hasAlly)
                            {
                                break;
                            }
                        }
                        if (!hasAlly)
                        {
                            waitPriority = 1000;
                        }
                    }
                }
            }
            _possibleActions.Add(new PossibleAction { special = PossibleActionSpecial.Wait, priority = waitPriority });
        }
        else
        {
            // Defend is added at priority 0, so it is picked only when every candidate's priority
            // is 0.
            _possibleActions.Add(new PossibleAction { special = PossibleActionSpecial.Defend });
        }

        return target;
    }

    /// <summary>
    /// value estimates how worthwhile attacking the target is. k is min(1,
    /// totalHitPoints/averageDamage)², so 50 HP against 100 damage gives 0.25, while a target the
    /// hit cannot finish gives 1. Results are cached by tile index when a cache is passed.
    /// </summary>
    PriorityPair CalculateTargetPriority(ActionBase action, CreatureStack target, Dictionary<IntVector2, PriorityPair> priorityCache)
    {
        IntVector2 index = target.tile.index;
        PriorityPair result;
        if (priorityCache != null && priorityCache.TryGetValue(index, out result))
        {
            return result;
        }

        float averageDamage = action.GetAverageDamage(target);
        float totalHitPoints = target.totalHitPoints;

        float k = Mathf.Min(1f, totalHitPoints / averageDamage);
        // higher damage to hp coefficient → lower priority
        k = k * k;

        int dist = scene.GetDistance(_mover.tile.index, index);

        ActionBase targetDefault = target.creature.GetDefaultAction();
        if (targetDefault != null)
        {
            targetDefault.UpdateState();
        }

        // An unreachable target uses divisor 4. Distance 10 also gives 4, so 50 HP against 100
        // damage yields 50/4 = 12.5.
        float divisor = dist == int.MaxValue ? 4f : 1f + dist * 0.3f;
        float value = Mathf.Min(totalHitPoints, averageDamage) / divisor;
        if (target.creature.isShooter)
        {
            value *= 2f;
        }
        // The value is multiplied by 1.5 if the target is in the initiative line, and by 2 if it
        // would not retaliate.
        if (scene.initiativeLine.Contains(target))
        {
            value *= 1.5f;
        }
        if (target.CheckRetaliate(_mover, false) == null)
        {
            value *= 2f;
        }

        if (debugAI)
        {
            // Debug only: undoes the distance scaling to show the product of the multipliers
            // applied so far.
            float f = value / Mathf.Min(totalHitPoints, averageDamage) * divisor;
            PPDebug.AppendLabel(f.ToString("#.##"), target.transform, Color.gray);
        }

        float multiplier = 0f;
        if (targetDefault != null)
        {
            // the less moves it requires to get the target to act, the higher its priority is
            List<int> ints = new List<int>(_mover.player.aliveArmy.Count);
            int targetAP = target.GetActionPoints();
            foreach (CreatureStack s in _mover.player.aliveArmy)
            {
                if (!targetDefault.CanTarget(s.tile))
                {
                    continue;
                }
                int needToMove = 100;
                int dist2 = targetDefault.GetDistanceToAct(s.tile, out _);
                CreatureAttributes attr = target.GetEffectiveAttributes();
                if (dist2 >= 0 && attr.speed > 0)
                {
                    dist2++;
                    if (dist2 <= targetAP)
                    {
                        needToMove = 0;
                    }
                    else
                    {
                        // Turns needed to reach an ally. For example, distance 7 becomes 8; with 5
                        // action points and speed 5 that is (8 − 5 − 1)/5 + 1 = 1 turn.
                        needToMove = (dist2 - targetAP - 1) / attr.speed + 1;
                    }
                    ints.Add(needToMove);
                }
            }

            ints.Sort();

            for (int i = 0; i < ints.Count; i++)
            {
                // After sorting ascending, the ally at position i adds (1 + 1/(1 + turns))/(i +
                // 1), so turns [0, 1] give 2 + 0.75 = 2.75. If the target can reach no ally, the
                // multiplier stays 0 and so does the value.
                multiplier += (1 + 1f / (1 + ints[i])) / (i + 1);
            }
            value *= multiplier;
        }

        if (debugAI)
        {
            PPDebug.AppendLabel(multiplier.ToString("#.##"), target.transform, Color.red);
        }

        // Immobile melee targets, targets flagged skipTurn and neutral targets are scaled down by
        // 0.3, 0.1 and 0.5.
        if (!target.creature.isShooter && target.GetEffectiveAttributes().effectiveSpeed == 0)
        {
            value *= 0.3f;
        }

        if (target.GetEffectiveAttributes().custom.Bool("skipTurn", false))
        {
            value *= 0.1f;
        }

        if (target.player.side != _mover.player.side && target.player.side == PlayerSide.Neutral)
        {
            value *= 0.5f;
        }

        result = new PriorityPair { value = value, k = k };

        if (priorityCache != null)
        {
            priorityCache[index] = result;
        }

        if (debugAI)
        {
            PPDebug.AppendLabel(((int)(10 * value)).ToString(), target.transform, Color.yellow);
        }
        return result;
    }
}
