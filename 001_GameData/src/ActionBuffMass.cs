/*
 * Base class for actions that hit many tiles at once. Subclasses only supply the target tiles;
 * Logic runs the whole action as a coroutine. It plays the main animation, applies damage and
 * effects when the action event fires and can start one animation per target. It waits until every
 * animation ends, applies to any target still missed, then releases the sequence and finishes the
 * action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class ActionBuffMass : CreatureAction
{
    public ActionDamage damage;
    public ActionEffect[] effects;
    public string perTargetAnimationTrigger;
    public AnimationBase perTargetAnimation;

    /// <summary>
    /// Per-target state kept in an array of structs, so it is always changed through targets[i] and
    /// never through a copy.
    /// </summary>
    struct SubTarget
    {
        public FieldTile tile;
        public AnimationSequence sequence;
        public AnimationBase animation;
        public bool applied;
    }

    /// <summary>
    /// Reused between runs and cleared before filling; each run copies it into its own array.
    /// </summary>
    private List<FieldTile> _targets;

    protected abstract void GetTargets(List<FieldTile> list);

    /// <summary>
    /// When there is no start animation, the loop is skipped and every target is applied at once
    /// after it.
    /// </summary>
    override public IEnumerator Logic(FieldTile target)
    {
        StartAction(target);

        if (_targets == null) _targets = new List<FieldTile>();
        else _targets.Clear();
        GetTargets(_targets);
        SubTarget[] targets = new SubTarget[_targets.Count];
        int targetsCount = _targets.Count;
        // Duplicate tiles from GetTargets stay as separate entries, each applied on its own.
        for (int i = 0; i < targetsCount; ++i) targets[i].tile = _targets[i];

        bool perTileStarted = false;
        bool applyHit = false;
        bool mainFinished = false;
        bool destroyPerTarget = false;

        animationSequence = AnimationSequence.Acquire();
        if (startActionAnimation != null)
        {
            animationSequence.Play(startActionAnimation, owner, targetTile);
            // Runs once per frame. Events of the main sequence are scanned only until both the hit
            // has been applied and the per-target animations have started.
            while (true)
            {
                if (!mainFinished)
                {
                    if (!applyHit || !perTileStarted)
                    {
                        if (animationSequence.ScanEvents())
                        {
                            // Scans events from last to first and stops early once both flags are
                            // set within the same frame.
                            for (int n = animationSequence.currentEvents.Count - 1; n >= 0; --n)
                            {
                                if (!applyHit && animationSequence.currentEvents[n] == actionAnimationEvent)
                                {
                                    // The main hit applies to every target still unapplied, all in
                                    // the same frame.
                                    for (int i = 0; i < targetsCount; ++i)
                                        if (!targets[i].applied)
                                        {
                                            Apply(targets[i].tile);
                                            targets[i].applied = true;
                                        }

                                    applyHit = true;

                                    if (perTileStarted) break;
                                }

                                if (!perTileStarted && perTargetAnimation != null && animationSequence.currentEvents[n] == perTargetAnimationTrigger)
                                {
                                    // If the prototype is not active in the hierarchy, each
                                    // per-target animation object is destroyed after its sequence
                                    // ends.
                                    if (!perTargetAnimation.gameObject.activeInHierarchy) destroyPerTarget = true;
                                    for (int i = 0; i < targetsCount; ++i)
                                    {
                                        AnimationSequence aniSeq = AnimationSequence.Acquire();

                                        targets[i].animation = AnimationBase.GetAnimation(perTargetAnimation);
                                        targets[i].sequence = aniSeq;
                                        // Each per-target animation waits to play until the
                                        // texture and sound managers finish loading.
                                        while (GlobalSingletonBehaviour<PPTextureManager>.current.isLoading ||
                                            GlobalSingletonBehaviour<PPSoundManager>.current.isLoading)
                                            yield return null;

                                        aniSeq.Play(targets[i].animation, owner, targets[i].tile);
                                    }

                                    perTileStarted = true;

                                    if (applyHit) break;
                                }
                            }
                        }
                    }
                }

                bool perTileDone = true;
                if (perTileStarted)
                {
                    for (int i = 0; i < targetsCount; ++i)
                    {
                        if (targets[i].sequence == null) continue;

                        // A per-target sequence can apply its own target on the action event, but
                        // only if that target was not yet applied by the main hit.
                        if (!targets[i].applied && targets[i].sequence.ScanEvents())
                        {
                            for (int n = targets[i].sequence.currentEvents.Count - 1; n >= 0; --n)
                            {
                                if (targets[i].sequence.currentEvents[n] == actionAnimationEvent)
                                {
                                    Apply(targets[i].tile);
                                    targets[i].applied = true;
                                }
                            }
                        }

                        // Finished per-target sequences are released and cleared at once;
                        // perTileDone stays true only when none is still running.
                        if (targets[i].sequence.CheckFinished())
                        {
                            targets[i].sequence.Release();
                            targets[i].sequence = null;
                            if (destroyPerTarget && targets[i].animation != null) Destroy(targets[i].animation.gameObject);
                            targets[i].animation = null;
                        }
                        else perTileDone = false;
                    }
                }

                // The main sequence's finish is latched in mainFinished. The loop ends only when
                // that flag is set and every per-target sequence is also done.
                if (mainFinished || animationSequence.CheckFinished()) 
                {
                    mainFinished = true;
                    if (perTileDone) break;
                }

                yield return null;
            }
        }

        // Any target the events never reached is applied here. If that happened, the coroutine
        // waits for the main sequence, the one passed to the damage call, before releasing it.
        bool wait = false; for (int i = 0; i < targetsCount; ++i) if (!targets[i].applied) { Apply(targets[i].tile); targets[i].applied = true; wait = true; }
        if (wait) while (!animationSequence.CheckFinished()) yield return null;
        animationSequence.Release();

        FinishAction();
    }

    /// <summary>
    /// The single-target entry point does nothing here; all work goes through Apply(FieldTile) from
    /// Logic.
    /// </summary>
    public override void Apply()
    {
        // Empty
    }

    /// <summary>
    /// Skips empty tiles. Each effect is rolled on its own: a chance of 0 or less never applies and
    /// 100 or more always does. With 30, it applies when Random.value * 100 is at most 30, about
    /// three times in ten. The effect is sized by the owner's stack count, or 1 without an owner.
    /// </summary>
    public virtual void Apply(FieldTile target)
    {
        if (target == null || target.creature == null) return;

        if (damage != null && damage.maxValue > 0) target.creature.TakeActionDamage(owner, this, damage, 1.0f, animationSequence);

        if (effects != null && effects.Length > 0)
        {
            foreach (ActionEffect e in effects)
            {
                if (e.successPercent <= 0) continue;
                if (e.successPercent < 100 && Random.value * 100.0f > e.successPercent) continue;

                SingletonBehaviour<BattleScene>.current.AddEffect(e.effect, target.creature, owner != null ? owner.count : 1);
            }
        }
    }

    /// <summary>
    /// Takes the midpoint of the computed range and counts a critical as half again. With 10 to 20
    /// damage and a 20% critical chance: 15 * (1 + 0.2 * 0.5) = 16.5.
    /// </summary>
    public override float GetAverageDamage(CreatureStack enemy)
    {
        DamageData data = CreatureStack.CalculateDamageData(enemy, owner, this, damage, 1.0f);

        float baseDamage = (data.minValue + data.maxValue) * 0.5f;
        return (1.0f + damage.criticalPercent * 0.01f * 0.5f) * baseDamage;
    }

    /// <summary>
    /// Needs no movement: the owner always acts from its own tile.
    /// </summary>
    public override int GetDistanceToAct(FieldTile tile, out FieldTile from)
    {
        from = owner != null ? owner.tile : null;
        return 0;
    }

    public override bool CanRetaliate()
    {
        return false;
    }

    public override bool CanProvokeRetaliation()
    {
        return false;
    }
}
