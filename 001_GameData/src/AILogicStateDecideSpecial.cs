/*
 * Scores the stack's first special action and, when it finds a use, adds one candidate carrying
 * that action, a target tile and an optional move tile to _possibleActions. The action's runtime
 * type selects the scoring. Heals are scored by how much of the heal would be used; ranged, melee
 * and the PyroBurn buff by CalculateTargetPriority. Several named self-buffs depend on whether an
 * enemy comes into reach, Freeze on how much a frozen enemy would be disrupted, the two mass buffs
 * on caster and buff class, and MageMeteor on total expected damage. It reads the fields Decide
 * sets beforehand.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using RalteNex;

partial class AILogicState
{
    void DecideSpecial()
    {
        // Special actions are not considered while specialsAIDelay has not yet passed the current
        // round.
        if (_mover.specialsAIDelay >= scene.currentRound)
        {
            // is muted
            return;
        }

        ActionBase action = null;
        if (_mover.creature.specialActions != null && _mover.creature.specialActions.Length > 0)
        {
            action = _mover.creature.specialActions[0];
        }
        if (action == null)
        {
            return;
        }

        // The state must be refreshed before availability and targets are read.
        action.UpdateState();
        if (!action.IsAvailable())
        {
            return;
        }

        int priority = 0;
        FieldTile useAt = null, moveTo = null;

        ActionHeal heal;
        ActionRanged ranged;
        ActionMelee melee;
        ActionBuff buff;
        ActionBuffMass massBuff;

        if ((heal = action as ActionHeal) != null)
        {
            float best = 0f;
            // Total healing of the stack; for example, 20 per creature × 5 creatures = 100. Zero
            // means there is nothing to score.
            int value = heal.value * _mover.count;
            if (value == 0)
            {
                return;
            }
            foreach (ActionTarget at in heal.EnumerateCreatureTargets())
            {
                float cost = 1f;
                if (heal.mode == CreatureStackHealing.HitPointsOnly)
                {
                    // Fraction of the heal that would actually be used: 30 missing HP against 100
                    // healing gives 0.3.
                    cost = (float)Mathf.Min(at.stack.GetEffectiveAttributes().maxHitPoints - at.stack.hitPoints, value) / value;
                }
                else if (heal.mode == CreatureStackHealing.Resurrect)
                {
                    // The resurrection need counts lost creatures plus the damage on the top
                    // creature: startCount 10, count 8, max HP 20 and hitPoints 5 give 3 × 20 − 5
                    // = 55.
                    cost = (float)Mathf.Min((at.stack.startCount - at.stack.count + 1) * at.stack.GetEffectiveAttributes().maxHitPoints - at.stack.hitPoints, value) / value;
                }
                if (cost > best)
                {
                    best = cost;
                    useAt = at.stack.tile;
                    moveTo = at.distanceToAct > 0 ? at.positionToAct : null;
                }
                // Recomputed on every pass from the best value so far. Above 0.95 it jumps to
                // 1000; otherwise, for example, 0.3 gives 15.
                priority = best > 0.95f ? 1000 : Mathf.FloorToInt(50 * best);
            }
        }
        else if ((ranged = action as ActionRanged) != null)
        {
            // Picks the highest-value target and weights it 1000 × k, e.g. k 0.25 gives 250, so
            // targets an attack would overkill get less weight.
            float priority1 = -1f;
            foreach (ActionTarget at in ranged.EnumerateCreatureTargets())
            {
                PriorityPair value = CalculateTargetPriority(action, at.stack, null);
                if (value.value > priority1)
                {
                    priority1 = value.value;
                    priority = Mathf.FloorToInt(1000 * value.k);
                    useAt = at.stack.tile;
                    moveTo = at.distanceToAct > 0 ? at.positionToAct : null;
                }
            }
        }
        else if ((melee = action as ActionMelee) != null)
        {
            float priority1 = -1f;
            foreach (ActionTarget at in melee.EnumerateCreatureTargets())
            {
                // A shooter skips melee-special targets that would need a move first.
                if (at.distanceToAct > 0 && _mover.creature.isShooter)
                {
                    continue;
                }
                PriorityPair value = CalculateTargetPriority(action, at.stack, null);
                if (value.value > priority1)
                {
                    priority1 = value.value;
                    priority = Mathf.FloorToInt(1000 * value.k);
                    useAt = at.stack.tile;
                    moveTo = at.distanceToAct > 0 ? at.positionToAct : null;
                }
            }
        }
        else if ((buff = action as ActionBuff) != null)
        {
            if (buff.className == "PyroBurn")
            {
                float priority1 = -1f;
                foreach (ActionTarget at in buff.EnumerateCreatureTargets())
                {
                    PriorityPair value = CalculateTargetPriority(action, at.stack, null);
                    if (value.value > priority1)
                    {
                        priority1 = value.value;
                        priority = Mathf.FloorToInt(1000 * value.k);
                        useAt = at.stack.tile;
                        moveTo = at.distanceToAct > 0 ? at.positionToAct : null;
                    }
                }
            }
            else if (buff.className == "MercenaryBurst")
            {
                ActionBase d = _mover.creature.GetDefaultAction();
                // The effect's bonus widens the reach. If any enemy can be acted on within it, the
                // buff is cast on self at 500.
                int speed = _moverActionPoints + ((BurstEffect)buff.effect).speedBonus;
                foreach (CreatureStack stack in _enemies)
                {
                    int dist = d.GetDistanceToAct(stack.tile, out _);
                    if (dist >= 0 && dist < speed)
                    {
                        priority = 500;
                        useAt = _mover.tile;
                        moveTo = null;
                    }
                }
            }
            else if (buff.className == "GoblinBoot")
            {
                ActionBase d = _mover.creature.GetDefaultAction();
                int speed = _moverActionPoints + ((SpeedEffect)buff.effect).bonus;
                foreach (CreatureStack stack in _enemies)
                {
                    int dist = d.GetDistanceToAct(stack.tile, out _);
                    if (dist >= 0 && dist < speed)
                    {
                        priority = 500;
                        useAt = _mover.tile;
                        moveTo = null;
                    }
                }
            }
            else if (buff.className == "GolemSnowFrozenSkin")
            {
                // Cast on self after two or more consecutive damages taken. It is also cast when
                // an enemy comes within the reduced speed (at least 1), or when a shooter sits
                // exactly at that distance.
                if (_mover.consequentDamagesTaken >= 2)
                {
                    priority = 500;
                    useAt = _mover.tile;
                    moveTo = null;
                }
                else if (_moverAttributes.effectiveSpeed > 0)
                {
                    ActionBase d = _mover.creature.GetDefaultAction();
                    int speed = Mathf.Max(1, _moverActionPoints - ((GolemDefenseEffect)buff.effect).speedPenalty);
                    foreach (CreatureStack stack in _enemies)
                    {
                        int dist = d.GetDistanceToAct(stack.tile, out _);
                        if (dist >= 0 && (dist < speed || stack.tile.creature != null && stack.tile.creature.creature.isShooter && dist == speed))
                        {
                            priority = 500;
                            useAt = _mover.tile;
                            moveTo = null;
                        }
                    }
                }
            }
            else if (buff.className == "Freeze")
            {
                // Each candidate with nonzero speed gets a score e. A shooter candidate gains 1
                // per adjacent non-enemy non-shooter; a non-shooter candidate gains 2 per adjacent
                // non-enemy shooter.
                int effect = 0, power = 0;
                foreach (ActionTarget at in buff.EnumerateCreatureTargets())
                {
                    if (at.stack.GetEffectiveAttributes().effectiveSpeed == 0)
                    {
                        continue;
                    }
                    int e = 0;
                    foreach (FieldTile tile in at.stack.tile) if (tile.creature != null && !IsEnemy(tile.creature))
                        {
                            if (at.stack.creature.isShooter && !tile.creature.creature.isShooter)
                            {
                                e += 1;
                            }
                            if (!at.stack.creature.isShooter && tile.creature.creature.isShooter)
                            {
                                e += 2;
                            }
                        }
                    // A melee candidate also scores each stack its default action can reach only
                    // after moving, provided the candidate acts no later than that stack: 2 for a
                    // shooter, 1 otherwise. A melee candidate without a default action is skipped
                    // entirely.
                    if (!at.stack.creature.isShooter)
                    {
                        ActionBase def = at.stack.creature.GetDefaultAction();
                        if (def == null)
                        {
                            continue;
                        }
                        def.UpdateState();
                        foreach (ActionTarget threat in def.EnumerateCreatureTargets())
                        {
                            if (threat.distanceToAct <= 0)
                            {
                                continue;
                            }

                            bool b;
                            // A stack that has not finished its turn acts before one that has;
                            // otherwise the initiative comparison decides.
                            if (at.stack.hasFinishedTurn != threat.stack.hasFinishedTurn)
                            {
                                b = !at.stack.hasFinishedTurn;
                            }
                            else
                            {
                                b = BattleScene.CompareCreatureInitiative(at.stack, threat.stack) <= 0;
                            }
                            if (b)
                            {
                                e += threat.stack.creature.isShooter ? 2 : 1;
                            }
                        }
                    }
                    if (e == 0)
                    {
                        continue;
                    }
                    // The highest e wins, and ties go to higher power. Priority is 50 × e, e.g. e
                    // 3 gives 150.
                    if (e > effect || e == effect && at.stack.power > power)
                    {
                        effect = e;
                        power = at.stack.power;
                        priority = 50 * e;
                        useAt = at.stack.tile;
                        moveTo = at.positionToAct;
                    }
                }
            }
        }
        else if ((massBuff = action as ActionBuffMass) != null)
        {
            // Whistle is used once two living allies need it. An ally needs it when targetTypes is
            // empty, or when its class is listed and it lacks the buff's first effect.
            if (_mover.creature.metadata.className == "ArcherBandit" && massBuff.className == "Whistle")
            {
                ActionBuffAll all = (ActionBuffAll)massBuff;
                int todo = 0;
                for (int r = 0; r < _mover.player.aliveArmy.Count; r++)
                {
                    CreatureStack same = _mover.player.aliveArmy[r];
                    bool isNeeded = all.targetTypes.Length == 0;
                    for (int i = 0; i < all.targetTypes.Length; i++)
                    {
                        CreatureMetadata type = all.targetTypes[i];
                        if (type.className == same.creature.metadata.className)
                        {
                            bool hasEffect = false;
                            if (same.effects != null)
                            {
                                foreach (CreatureStackEffect effect in same.effects)
                                {
                                    if (effect.id == all.effects[0].effect.className)
                                    {
                                        hasEffect = true;
                                        break;
                                    }
                                }
                            }
                            if (!hasEffect)
                            {
                                isNeeded = true;
                                break;
                            }
                        }
                    }
                    if (isNeeded) todo++;
                    if (todo == 2)
                    {
                        priority = 500;
                        useAt = _mover.tile;
                        moveTo = null;
                        break;
                    }
                }
            }
            else if (_mover.creature.metadata.className == "WulfLeader" && massBuff.className == "Howl")
            {
                // Howl is always cast on self at 500.
                priority = 500;
                useAt = _mover.tile;
                moveTo = null;
            }
        }
        else if (action.className == "MageMeteor")
        {
            ActionWaveSplash m = (ActionWaveSplash)action;
            // Splash damage relative to main damage: 50 against 100 gives 0.5, so each adjacent
            // enemy adds half its capped expected damage.
            float ratio = (float)m.splashDamage.maxValue / m.damage.maxValue;
            float damage = 0f;
            foreach (ActionTarget at in action.EnumerateCreatureTargets())
            {
                float d = Mathf.Min(action.GetAverageDamage(at.stack), at.stack.totalHitPoints);
                bool extra = false;
                foreach (FieldTile t in at.stack.tile) if (t.creature != null && IsEnemy(t.creature.player))
                    {
                        extra = true;
                        d += ratio * Mathf.Min(action.GetAverageDamage(t.creature), t.creature.totalHitPoints);
                    }
                // Skipped when the default action can hit the same target for more.
                if (_defaultAction.CanTarget(at.stack.tile) && d < _defaultAction.GetAverageDamage(at.stack))
                {
                    continue;
                }
                if (d > damage)
                {
                    damage = d;
                    // Also hitting adjacent enemies earns 500; a single target earns 100.
                    priority = extra ? 500 : 100;
                    useAt = at.stack.tile;
                    moveTo = null;
                }
            }
        }

        // Nothing is added when no use was found.
        if (useAt != null)
        {
            _possibleActions.Add(new PossibleAction { action = action, target = useAt, moveTo = moveTo, priority = priority });
        }
    }
}
