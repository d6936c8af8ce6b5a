/*
 * Runs a spell against tiles that subclasses choose through GetTargets and times each Apply to
 * animation events. Logic plays the main animation; its actionAnimationEvent applies the spell to
 * all targets. A perTargetAnimationTrigger event instead starts one sequence per target, and that
 * sequence's own action event applies to that target. Each target is applied exactly once, and any
 * target still unapplied when the animations end is applied afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class MultiTargetSpell : Spell
{
    public ActionDamage damage;
    public ActionEffect[] effects;

    public string perTargetAnimationTrigger;
    public AnimationBase perTargetAnimation;

    /// <summary>
    /// Reused between casts and cleared at the start of each Logic run.
    /// </summary>
    private List<FieldTile> _targets;

    public override IEnumerator Logic(FieldTile target)
    {
        StartAction(target);

        if (_targets == null)
            _targets = new List<FieldTile>();
        else
            _targets.Clear();

        GetTargets(_targets);

        var targets = new SubTarget[_targets.Count];
        var targetsCount = _targets.Count;
        for (var i = 0; i < targetsCount; i++)
            targets[i].tile = _targets[i];

        var perTileStarted = false;
        var applyHit = false;
        var mainFinished = false;
        var destroyPerTarget = false;

        animationSequence = AnimationSequence.Acquire();

        if (startActionAnimation != null)
        {
            animationSequence.Play(startActionAnimation, owner, targetTile);

            while (true)
            {
                // Main events are scanned only until both the hit and the per-target start have
                // happened, and never after the main sequence ends.
                if (!mainFinished && (!applyHit || !perTileStarted) && animationSequence.ScanEvents())
                {
                    for (var i = animationSequence.currentEvents.Count - 1; i >= 0; i--)
                    {
                        // Events are read from last to first; the breaks below stop the scan once
                        // both cases are handled.
                        if (!applyHit && animationSequence.currentEvents[i] == actionAnimationEvent)
                        {
                            for (var j = 0; j < targetsCount; j++)
                            {
                                if (!targets[j].applied)
                                {
                                    Apply(targets[j].tile);
                                    targets[j].applied = true;
                                }
                            }

                            applyHit = true;

                            if (perTileStarted)
                                break;
                        }
                        
                        if (!perTileStarted && perTargetAnimation != null && animationSequence.currentEvents[i] == perTargetAnimationTrigger)
                        {
                            // An inactive source makes GetAnimation instantiate copies, and those
                            // copies are destroyed when their sequences finish.
                            if (!perTargetAnimation.gameObject.activeInHierarchy)
                                destroyPerTarget = true;

                            for (var j = 0; j < targetsCount; j++)
                            {
                                var aniSeq = AnimationSequence.Acquire();
                                targets[j].animation = AnimationBase.GetAnimation(perTargetAnimation);
                                targets[j].sequence = aniSeq;

                                // block until loaded
                                while (GlobalSingletonBehaviour<PPTextureManager>.current.isLoading ||
                                        GlobalSingletonBehaviour<PPSoundManager>.current.isLoading)
                                    yield return null;

                                aniSeq.Play(targets[j].animation, owner, targets[j].tile);
                            }

                            perTileStarted = true;

                            if (applyHit)
                                break;
                        }
                    }
                }

                var perTileDone = true;
                if (perTileStarted)
                {
                    for (var j = 0; j < targetsCount; j++)
                    {
                        if (targets[j].sequence == null)
                            continue;

                        // A target already hit by the main event keeps its animation but is not
                        // applied again.
                        if (!targets[j].applied && targets[j].sequence.ScanEvents())
                        {
                            for (var i = targets[j].sequence.currentEvents.Count - 1; i >= 0; i--)
                            {
                                if (targets[j].sequence.currentEvents[i] == actionAnimationEvent)
                                {
                                    Apply(targets[j].tile);
                                    targets[j].applied = true;
                                }
                            }
                        }

                        // Finished sequences are released and set to null, so later frames skip
                        // them through the null check above.
                        if (targets[j].sequence.CheckFinished())
                        {
                            targets[j].sequence.Release();
                            targets[j].sequence = null;

                            if (destroyPerTarget && targets[j].animation != null)
                                Destroy(targets[j].animation.gameObject);

                            targets[j].animation = null;
                        }
                        else
                        {
                            perTileDone = false;
                        }
                    }
                }

                // The loop ends only when the main sequence and every per-target sequence have
                // finished; mainFinished latches so CheckFinished is not asked again.
                if (mainFinished || animationSequence.CheckFinished())
                {
                    mainFinished = true;
                    if (perTileDone)
                        break;
                }

                yield return null;
            }
        }

        // Covers a missing start animation, a main animation without the action event, and targets
        // whose own event never fired; the main sequence is then awaited before release.
        var wait = false;
        for (var j = 0; j < targetsCount; j++)
        {
            if (!targets[j].applied)
            {
                Apply(targets[j].tile);
                targets[j].applied = true;
                wait = true;
            }
        }

        if (wait)
        {
            while (!animationSequence.CheckFinished())
                yield return null;
        }

        animationSequence.Release();

        FinishAction();
    }

    /// <summary>
    /// Fills the list with tiles to hit; called once per Logic run with an emptied list.
    /// </summary>
    protected abstract void GetTargets(List<FieldTile> list);

    /// <summary>
    /// The single-target entry point does nothing here; all work goes through Apply(FieldTile).
    /// </summary>
    public override void Apply()
    {
    }

    public virtual void Apply(FieldTile target)
    {
        if (target == null || target.creature == null)
            return;

        if (damage != null && damage.maxValue > 0)
        {
            target.creature.TakeActionDamage(owner, this, damage, 1, animationSequence);
        }

        if (effects != null && effects.Length > 0)
        {
            foreach (var item in effects)
            {
                if (item.successPercent <= 0)
                    continue;

                // successPercent 30 with Random.value 0.45 gives 45, so the effect is skipped; a
                // value of 100 or more always applies.
                if (item.successPercent < 100 &&
                    Random.value * 100 > item.successPercent)
                    continue;

                SingletonBehaviour<BattleScene>.current.AddEffect(item.effect, target.creature, owner != null ? owner.count : 1);
            }
        }
    }

    public override float GetAverageDamage(CreatureStack enemy)
    {
        // Bounds of 10 and 20 average 15, and criticalPercent 20 scales that by 1 + 0.1, giving
        // 16.5.
        var damageData = CreatureStack.CalculateDamageData(enemy, owner, this, damage, 1);
        var average = 0.5f * (damageData.minValue + damageData.maxValue);
        return (1f + damage.criticalPercent * 0.01f * 0.5f) * average;
    }

    public override int GetDistanceToAct(FieldTile tile, out FieldTile from)
    {
        from = owner != null ? owner.tile : null;

        return 0;
    }

    public override bool CanRetaliate()
    {
        return false;
    }

    /// <summary>
    /// Per-target progress for Logic: the tile, the optional per-target sequence and animation, and
    /// whether Apply has run.
    /// </summary>
    struct SubTarget
    {
        public FieldTile tile;
        public AnimationSequence sequence;
        public AnimationBase animation;
        public bool applied;
    }
}
