/*
 * Area attack that damages every living stack of another player within radius steps of the target
 * tile, not counting the target tile itself. A breadth-first search over the shared utility map
 * stores each tile's ring number in value and ignores passability. GetDistanceToAct returns 0 with
 * the owner's tile, so the owner never moves to use it.
 */
using RalteNex;

public class ActionWave : CreatureAction {
  public ActionDamage damage;
  public int radius = 1;

  public override void Apply() {
    if (damage == null)
      return;

    var scene = SingletonBehaviour<BattleScene>.current;

    UtilityMap map = scene.AcquireUtilityMap();
    // Marks are cleared across the whole map because the search relies on them to visit each tile
    // once.
    for (int i = 0; i < scene.mapWidth; ++i) {
      for (int j = 0; j < scene.mapHeight; ++j) {
        map.map[i, j].marked = false;
      }
    }

    var pos = new IntVector2(targetTile.tileX, targetTile.tileY);
    map.map[pos.x, pos.y].value = 0;
    map.map[pos.x, pos.y].marked = true;
    map.queue.Enqueue(pos);

    while (map.queue.Count != 0) {
      pos = map.queue.Dequeue();
      int tileRadius = map.map[pos.x, pos.y].value;
      if (tileRadius > 0) {
        FieldTile tmpTile = targetTile.field.GetTileAtIndex(pos.x, pos.y);
        if (tmpTile.creature != null && !tmpTile.creature.isDead && tmpTile.creature.player != player) {
          tmpTile.creature.TakeActionDamage(owner, this, damage, 1, animationSequence);
        }
      }

      // Example: radius 2 damages the target's neighbours and their neighbours; ring 2 tiles are
      // not expanded.
      if (tileRadius < radius) {
        for (int i = 0; i < Utilities.DirectionCount; ++i) {
          IntVector2 tmpPos = pos + Utilities.Directions[i];
          FieldTile tmpTile = targetTile.field.GetTileAtIndex(tmpPos.x, tmpPos.y);
          if (tmpTile != null && !map.map[tmpPos.x, tmpPos.y].marked) {
            map.map[tmpPos.x, tmpPos.y].value = tileRadius + 1;
            map.map[tmpPos.x, tmpPos.y].marked = true;
            map.queue.Enqueue(tmpPos);
          }
        }
      }
    }

    scene.ReleaseUtilityMap(map);
  }

  public override bool CanRetaliate() {
    return false;
  }

  public override bool CanProvokeRetaliation() {
    return false;
  }

  public override float GetAverageDamage(CreatureStack enemy) {
    var data = CreatureStack.CalculateDamageData(enemy, owner, this, damage, 1f);
    float average = 0.5f * (data.minValue + data.maxValue);
    const float criticalBonus = 0.5f;
    return (1f + damage.criticalPercent * 0.01f * criticalBonus) * average;
  }

  public override int GetDistanceToAct(FieldTile tile, out FieldTile from) {
    from = owner != null ? owner.tile : null;
    return 0;
  }
}
