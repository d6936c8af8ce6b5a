/*
 * Builds a list of weighted candidate actions for the current stack and draws one at random.
 * Decide first fills the shared fields (_mover, _moverActionPoints, _moverAttributes, _enemies,
 * _defaultAction and _wait), because DecideOffensive, DecideSpecial and CalculateTargetPriority
 * read them. It then adds attack, wait or defend candidates, a special-action candidate and, for
 * suitable ranged stacks, an Escape move to the best-scoring tile. Next it drops candidates an
 * immobile stack cannot perform. Finally GetRandomAction picks one, giving each candidate a chance
 * proportional to its priority.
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
    /// Snapshot of the acting stack, refreshed at the start of every Decide.
    /// </summary>
    CreatureStack _mover;
    int _moverActionPoints;
    CreatureAttributes _moverAttributes;
    /// <summary>
    /// Alive stacks of every player other than the current one. The list is reused between
    /// decisions rather than reallocated.
    /// </summary>
    List<CreatureStack> _enemies;
    ActionBase _defaultAction;
    /// <summary>
    /// When false, DecideOffensive gives its no-target Wait candidate priority 0.
    /// </summary>
    bool _wait;

    /// <summary>
    /// Weighted attack targets and candidate actions. Logic clears both before each decision.
    /// </summary>
    List<PossibleTarget> _possibleTargets = new List<PossibleTarget>();
    List<PossibleAction> _possibleActions = new List<PossibleAction>();

    PossibleAction _chosenAction;

    /// <summary>
    /// Score vector of the tile being evaluated and of the best tile so far. They are compared
    /// lexicographically, so index 0 dominates.
    /// </summary>
    int[] _v = new int[6], _bestV = new int[6];

    PossibleAction Decide()
    {
        CreatureStack mover = _mover = scene.currentStack;
        Creature c = mover.creature;

        _defaultAction = c.GetDefaultAction();
        _moverAttributes = mover.GetEffectiveAttributes();
        _moverActionPoints = mover.GetActionPoints();

        if (_enemies == null)
        {
            _enemies = new List<CreatureStack>(scene.aliveCreatures.Count);
        }
        else
        {
            _enemies.Clear();
        }
        foreach (Player player in scene.players)
        {
            if (IsEnemy(player))
            {
                _enemies.AddRange(player.aliveArmy);
            }
        }

        if (debugAI)
        {
            Debug.Log("--- " + mover.name + " ---");
        }

        bool offensive = IsOffensive();
        if (debugAI)
        {
            Debug.Log(offensive ? "Offensive" : "Defensive");
        }

        int effectiveAllyPower = 0, effectiveEnemyPower = 0;
        foreach (CreatureStack stack in scene.totalCreatures)
        {
            if (stack.isDead)
            {
                continue;
            }
            if (IsAlly(stack))
            {
                // Strength is count × leadership; for example, 12 creatures with leadership 5 add
                // 60.
                effectiveAllyPower += stack.count * stack.creature.metadata.leadership;
            }
            if (IsEnemy(stack))
            {
                effectiveEnemyPower += stack.count * stack.creature.metadata.leadership;
            }
        }
        // An enemy side more than twice as strong forces offensive play even if IsOffensive said
        // otherwise, e.g. enemy 250 against ally 100.
        if (effectiveEnemyPower > 2 * effectiveAllyPower)
        {
            offensive = true;
        }

        _wait = true;
        // Waiting is disabled when the enemies are weaker than 80% of the allies (70 against 100,
        // for example). Otherwise it is still disabled with a 60% chance, so it stays allowed only
        // 40% of the time.
        if (effectiveEnemyPower < 0.8f * effectiveAllyPower || Random.value < 0.6f)
        {
            _wait = false;
        }

        FieldTile target = null;

        if (offensive)
        {
            target = DecideOffensive();
            if (debugAI)
            {
                if (target != null && target.creature != null)
                {
                    Debug.Log("Target: " + target.creature.name);
                }
                else
                {
                    Debug.Log("Target: none");
                }
            }
        }
        else
        {
            // A defensive stack adds Defend at priority 100. DecideSpecial and the ranged
            // repositioning below can still add competing candidates.
            _possibleActions.Add(new PossibleAction { special = PossibleActionSpecial.Defend, priority = 100 });
        }

        // DecideOffensive has already read the memorized target. Removing it here means it
        // survives only if this decision is again an Escape with a target (see the end of this
        // method).
        _mover.scriptData.Remove("memorizedTarget");

        DecideSpecial();

        ActionRanged ranged = _defaultAction as ActionRanged;
        // Repositioning runs only when the default action is ranged and either disallows proximity
        // or has an accurate range. It is also skipped after an Escape earlier in this turn.
        if (!_escaped && ranged != null)
        {
            if (ranged.proximity != ActionRangedProximity.Allowed || ranged.rangeAccurate > 0)
            {
                // Preferred range; for example, rangeMin 2, rangeAccurate 0 and range 6 give 6.
                int range = Mathf.Max(ranged.rangeMin, ranged.rangeAccurate > 0 ? ranged.rangeAccurate : ranged.range);
                FieldTile bestTile = null;

                // evaluate distance map
                UtilityMap map = scene.AcquireUtilityMap();
                scene.MarkDistance(map, _mover.tile.tileX, _mover.tile.tileY, false);

                // check possible targets around initial position
                bool anyEnemyAround = false;
                foreach (FieldTile t in _mover.tile) if (t.creature != null && IsEnemy(t.creature))
                    {
                        anyEnemyAround = true;
                        break;
                    }

                Field field = scene.field;
                for (int x = 0; x < scene.mapWidth; x++)
                {
                    for (int y = 0; y < scene.mapHeight; y++)
                    {
                        // Only tiles that the distance map reached and that are free for the mover
                        // are scored.
                        if (!map.map[x, y].marked || !field.GetTileAtIndex(x, y).IsFreeForCreature(_mover.creature))
                        {
                            continue;
                        }

                        // evaluate this position
                        _v[0 /* not close to enemy unless we're in their proximity */] = 1;
                        _v[1 /* not close to useless position */] = 1;
                        _v[2 /* close to best position */] = 1;
                        _v[3 /* range */] = 0;
                        _v[4 /* min range */] = 0;
                        _v[5 /* closest to closest enemy range */] = 0;

                        bool inProximity = false;
                        FieldTile tile = field.GetTileAtIndex(x, y);
                        foreach (FieldTile at in tile)
                        {
                            if (at.creature != null && ranged.proximity != ActionRangedProximity.Allowed && IsEnemy(at.creature))
                            {
                                if (tile == _mover.tile)
                                {
                                    anyEnemyAround = true;
                                }
                                inProximity = true;
                                break;
                            }
                        }

                        // With an enemy already next to the start tile, index 0 also rejects tiles
                        // whose distance is at least this turn's action points. Otherwise it
                        // rejects only tiles next to an enemy, and only when proximity is not
                        // allowed.
                        if (anyEnemyAround)
                        {
                            if (inProximity || map.map[x, y].value >= _moverActionPoints)
                            {
                                _v[0] = 0;
                            }
                        }
                        else if (inProximity)
                        {
                            _v[0] = 0;
                        }
                        // Index 2 prefers tiles that can be reached with this turn's action
                        // points.
                        if (map.map[x, y].value >= _moverActionPoints)
                        {
                            _v[2] = 0;
                        }
                        // Indices 3 and 4 keep the target near the preferred range. With range 6,
                        // distance 4 gives index 3 = -2 and index 4 = 0, while distance 8 gives 0
                        // and -2. Because index 3 is compared first, being too close weighs more
                        // than being too far.
                        if (target != null && range > 1)
                        {
                            int d = scene.GetDistance(x, y, target.tileX, target.tileY, true);
                            _v[3] = Mathf.Min(0, d - range);        // the less negative the better
                            _v[4] = Mathf.Min(0, range - d);        // the less positive the better
                        }

                        // Index 5 sums the distances to every non-shooting enemy, which favours
                        // tiles far from melee threats.
                        foreach (CreatureStack st in scene.aliveCreatures)
                        {
                            if (!st.creature.isShooter && IsEnemy(st))
                            {
                                _v[5] += scene.GetDistance(x, y, st.tile.tileX, st.tile.tileY, true);     // the greater the better
                            }
                        }

                        if (debugAI)
                        {
                            PPDebug.AppendLabel(_v.Select(i => i.ToString()).Aggregate((a, b) => a + "," + b) + " - " + map.map[x, y].value, tile.transform, anyEnemyAround ? Color.magenta : Color.cyan);
                        }

                        if (bestTile == null)
                        {
                            bestTile = tile;
                            Array.Copy(_v, _bestV, _v.Length);
                            continue;
                        }

                        // The first index that differs decides the comparison, and ties keep the
                        // earlier tile. For example, {1,1,0,…} beats {0,1,1,…} because index 0
                        // differs.
                        for (int i = 0; i < _v.Length; i++)
                        {
                            if (_v[i] == _bestV[i])
                            {
                                continue;
                            }
                            if (_v[i] > _bestV[i])
                            {
                                bestTile = tile;
                                Array.Copy(_v, _bestV, _v.Length);
                            }
                            break;
                        }
                    }
                }

                scene.ReleaseUtilityMap(map);

                // Escape is added at priority 500 only when the best tile differs from the current
                // one and TrimPath accepts a path toward it.
                if (bestTile && bestTile != _mover.tile)
                {
                    int tileX = bestTile.tileX, tileY = bestTile.tileY;
                    if (scene.TrimPath(ref tileX, ref tileY, _moverActionPoints))
                    {
                        _possibleActions.Add(new PossibleAction { special = PossibleActionSpecial.Escape, moveTo = field.GetTileAtIndex(tileX, tileY), priority = 500, debug = _bestV.Select(x => x.ToString()).Aggregate((a, b) => a + "," + b) });
                    }
                }
            }
        }

        // An immobile stack keeps only what it can do in place. Moves to another tile and Escape
        // are dropped, Wait and Defend stay, and targeted actions stay only when their distance to
        // act is 0.
        if (_moverAttributes.effectiveSpeed == 0)
        {
            for (int i = _possibleActions.Count - 1; i >= 0; i--)
            {
                PossibleAction pa = _possibleActions[i];
                if (pa.moveTo != null && pa.moveTo != _mover.tile)
                {
                    _possibleActions.RemoveAt(i);
                    continue;
                }
                if (pa.special != PossibleActionSpecial.None)
                {
                    if (pa.special == PossibleActionSpecial.Escape)
                    {
                        _possibleActions.RemoveAt(i);
                    }
                    continue;
                }
                if (pa.target != null)
                {
                    ActionBase action = pa.action;
                    if (action == null)
                    {
                        action = _mover.creature.GetDefaultAction();
                    }
                    if (action != null)
                    {
                        int dist = action.GetDistanceToAct(pa.target, out _);
                        if (dist != 0)
                        {
                            _possibleActions.RemoveAt(i);
                        }
                    }
                    continue;
                }
            }
        }

        if (debugAI)
        {
            Debug.Log("Possible: " + string.Join("; ", _possibleActions.ConvertAll(x => x.ToString()).ToArray()));
        }

        PossibleAction realAction = GetRandomAction();
        // When Escape is chosen with a target, the target's tile is stored, so the next
        // DecideOffensive attacks it if its creature is still alive.
        if (realAction.special == PossibleActionSpecial.Escape && target != null)
        {
            // remember target try to reach it later
            mover.scriptData["memorizedTarget"] = target;
            if (debugAI)
            {
                Debug.Log("Memorized: " + (target.creature != null ? target.creature.name : target.name));
            }
        }
        return realAction;
    }

    /// <summary>
    /// Roulette selection by priority. With priorities 30 and 70, a draw of 0–29 returns the first
    /// target and 30–99 the second. If every priority is 0, the draw is 0, nothing matches, and the
    /// first target is returned; an empty list gives null.
    /// </summary>
    FieldTile GetRandomTarget()
    {
        int count = 0;
        foreach (PossibleTarget pt in _possibleTargets)
        {
            count += pt.priority;
        }
        int random = Random.Range(0, count);
        foreach (PossibleTarget pt in _possibleTargets)
        {
            if (random < pt.priority)
            {
                return pt.target;
            }
            random -= pt.priority;
        }
        return _possibleTargets.Count > 0 ? _possibleTargets[0].target : null;
    }

    /// <summary>
    /// Same roulette as GetRandomTarget, applied to the candidate actions. A priority-0 candidate
    /// is picked only when all priorities are 0, and then the first one wins. With no candidates,
    /// the default PossibleAction has no target and no move, so ProcessAction skips.
    /// </summary>
    PossibleAction GetRandomAction()
    {
        int count = 0;
        foreach (PossibleAction pt in _possibleActions)
        {
            count += pt.priority;
        }
        int random = Random.Range(0, count);
        foreach (PossibleAction pt in _possibleActions)
        {
            if (random < pt.priority)
            {
                return pt;
            }
            random -= pt.priority;
        }
        return _possibleActions.Count > 0 ? _possibleActions[0] : default(PossibleAction);
    }

    /// <summary>
    /// True when the tile is free for the mover and is either its current tile or closer than its
    /// action points.
    /// </summary>
    bool CanGoToAct(FieldTile tile)
    {
        if (tile == null)
        {
            return false;
        }
        if (!tile.IsFreeFor(_mover))
        {
            return false;
        }
        FieldTile current = _mover.tile;
        if (current == tile)
        {
            return true;
        }
        return scene.GetDistance(_mover.tile.index, tile.index) < _moverActionPoints;
    }
}
