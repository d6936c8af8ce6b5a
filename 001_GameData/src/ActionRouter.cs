using System.Collections;
using System.Collections.Generic;
using RalteNex;

public class ActionRouter : ActionBase {
  public ActionBase receiver;
  public ActionInputSource ownerSource;
  public ActionInputSource targetSource;

  public override IEnumerator Logic(FieldTile target) {
    return null;
  }

  public override bool IsAvailable() {
    return false;
  }

  public override int GetChargesLeft() {
    return receiver.GetChargesLeft();
  }
}
