/*
 * Stands in for the receiver action: charge, targeting, cooldown, consumption, turn, retaliation,
 * damage and reach calls are forwarded to it, while the router itself always reports unavailable
 * and runs no logic.
 */
using System.Collections;
using System.Collections.Generic;
using RalteNex;

public class ActionRouter : ActionBase {
  /// <summary>
  /// Must be assigned before any forwarding call, since each one dereferences it.
  /// </summary>
  public ActionBase receiver;
  public ActionInputSource ownerSource;
  public ActionInputSource targetSource;

  public override IEnumerator Logic(FieldTile target) {
    // Returns no coroutine, so callers get null instead of an action sequence.
    return null;
  }

  public override bool IsAvailable() {
    return false;
  }

  public override int GetChargesLeft() {
    return receiver.GetChargesLeft();
  }

  public override ActionTargetType GetTargetType() {
    return receiver.GetTargetType();
  }

  public override ActionTargetCheckInfo CheckTarget(FieldTile target) {
    return receiver.CheckTarget(target);
  }

  public override float GetCooldown() {
    return receiver.GetCooldown();
  }

  public override bool Consume() {
    return receiver.Consume();
  }

  public override void NewTurn() {
    receiver.NewTurn();
  }

  public override bool CanRetaliate() {
    return receiver.CanRetaliate();
  }

  public override bool CanProvokeRetaliation() {
    return receiver.CanProvokeRetaliation();
  }

  public override float GetAverageDamage(CreatureStack enemy) {
    return receiver.GetAverageDamage(enemy);
  }

  public override int GetDistanceToAct(FieldTile tile, out FieldTile from) {
    return receiver.GetDistanceToAct(tile, out from);
  }
}
