/*
 * Runs an action as a coroutine around an animation: StartAction faces the owner toward the target
 * and resolves the animation, Logic plays it and calls Apply when the named animation event fires,
 * then waits for the sequence to end, releases it and returns the owner to idle.
 */
using UnityEngine;
using System.Collections;

public abstract class AnimatedActionBase : ActionBase {
  public AnimationBase actionAnimation;
  public string actionAnimationEvent;
  public bool allowMultipleApply = false;

  protected FieldTile targetTile;
  protected IAnimation startActionAnimation;

  public AnimationSequence animationSequence {
    get;
    protected set;
  }

  public override IEnumerator Logic(FieldTile target) {
    StartAction(target);
    var applied = false;
    animationSequence = AnimationSequence.Acquire();
    if (startActionAnimation != null) {
      animationSequence.Play(startActionAnimation, owner, targetTile);
      while (true) {
        // Apply runs at most once per frame, and only once overall unless allowMultipleApply is
        // set.
        if (!applied || allowMultipleApply) {
          if (animationSequence.ScanEvents()) {
            for (int i = animationSequence.currentEvents.Count - 1; i >= 0; --i)
              if (animationSequence.currentEvents[i] == actionAnimationEvent) {
                Apply();
                applied = true;
                break;
              }
          }
        }
        if (animationSequence.CheckFinished())
          break;
        yield return null;
      }
    }
    // Without an animation, or when the event never fired, Apply still runs once and the sequence
    // is awaited, since Apply may queue its own animations on it.
    if (!applied) {
      Apply();
      while (!animationSequence.CheckFinished())
        yield return null;
    }
    animationSequence.Release();
    FinishAction();
  }

  protected virtual void StartAction(FieldTile target) {
    targetTile = target;
    if (owner != null && !owner.isDead) {
      float dx = (owner.tile.transform.position.x - target.transform.position.x);
      if (Mathf.Abs(dx) > float.Epsilon) {
        owner.creature.Look(dx > 0);
      }
    }
    startActionAnimation = ResolveAnimation();
  }

  protected virtual IAnimation ResolveAnimation() {
    return AnimationBase.GetAnimation(actionAnimation);
  }

  protected virtual void FinishAction() {
    startActionAnimation = null;
    targetTile = null;
    if (owner != null && !owner.isDead) {
      owner.creature.SetIdle();
    }
  }

  public abstract void Apply();
}
