using System.Collections;
using System.Collections.Generic;
using RalteNex;

public class ActionRouter : ActionBase {
  public ActionBase receiver;
  public ActionInputSource ownerSource;
  public ActionInputSource targetSource;

  public override IEnumerator Logic(FieldTile target) {
    return Route(target).Logic(RouteTarget(target));
  }

  public override bool IsAvailable() {
    return receiver.IsAvailable();
  }

  // The receiver acts for the stack ownerSource names (this action's owner, or the target's stack) at the tile
  // targetSource names (the owner's tile, or the target).
  ActionBase Route(FieldTile target) {
    var stack = ownerSource == ActionInputSource.Target ? (target != null ? target.creature : null) : ownerSource == ActionInputSource.Owner ? owner : null;
    if (stack != null)
      receiver.SetOwner(stack);
    return receiver;
  }

  FieldTile RouteTarget(FieldTile target) {
    return targetSource == ActionInputSource.Owner && owner != null ? owner.tile : target;
  }

  public override int GetChargesLeft() {
    return receiver.GetChargesLeft();
  }

  public override ActionTargetType GetTargetType() {
    return receiver.GetTargetType();
  }

  public override ActionTargetCheckInfo CheckTarget(FieldTile target) {
    return Route(target).CheckTarget(RouteTarget(target));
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
