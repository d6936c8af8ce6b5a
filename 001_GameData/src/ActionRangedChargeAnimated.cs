/*
 * Ranged attack that shows a looping charged animation while its cooldown has at most one turn
 * left, rechecking after setup, each new turn and each use, and stops and releases the animation
 * otherwise.
 */
using UnityEngine;
using RalteNex;

public class ActionRangedChargeAnimated : ActionRanged {
  public AnimationBase chargedAnimation;

  private AnimationBase _animation;

  public override void Initialize() {
    base.Initialize();
    Animate();
  }

  public override void NewTurn() {
    base.NewTurn();
    Animate();
  }

  public override bool Consume() {
    bool result = base.Consume();
    Animate();
    return result;
  }

  private void Animate() {
    if (cooldownTurnsLeft <= 1) {
      if (_animation == null) {
        _animation = AnimationBase.GetAnimation(chargedAnimation);
        if (_animation != null)
          _animation.Play();
      }
    } else {
      if (_animation != null) {
        _animation.Stop();
        _animation.Release();
        _animation = null;
      }
    }
  }
}
