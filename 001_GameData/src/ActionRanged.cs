/*
 * Ranged creature attack that deals damage and applies effects, with special rules when an enemy
 * stands on a tile enumerated from the shooter's tile. UpdateState sets that proximity flag, which
 * then decides availability, animation, damage factor, the target list and target checks.
 * GetDistanceToAct finds how far the owner must walk to a firing position through
 * GetRangedDistance and, in Melee proximity mode, falls back to GetMeleeDistance. Both searches
 * borrow the scene's shared utility map and release it before returning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RalteNex;

public class ActionRanged : CreatureAction {
  /// <summary>
  /// Beyond this distance Apply uses factor 0.5 and CheckTarget reports ActionHalf; 0 or less turns
  /// the check off.
  /// </summary>
  public int rangeAccurate;
  public ActionRangedProximity proximity;
  public ActionDamage damage;
  public ActionEffect[] effects;
  public AnimationBase proximityAnimation;
  public float proximityDamageFactor = 1f;
  public bool canRetailate = true;
  public bool canProvokeRetaliation = true;

  private bool _inProximity;

  public bool inProximity {
    get {
      return _inProximity;
    }
  }

  protected override IAnimation ResolveAnimation() {
    if (_inProximity && proximityAnimation != null) {
      var animation = AnimationBase.GetAnimation(proximityAnimation);
      if (animation != null)
        return animation;
    }
    return base.ResolveAnimation();
  }

  public override void Apply() {
    if (damage == null)
      return;
    // Example: rangeAccurate 3 and distance 5 give 0.5; with the proximity flag set,
    // proximityDamageFactor replaces that value whatever the distance.
    float factor = 1;
    if (owner != null && rangeAccurate > 0) {
      int distance = SingletonBehaviour<BattleScene>.current.GetDistance(owner.tile.tileX, owner.tile.tileY, targetTile.tileX, targetTile.tileY, true);
      if (distance > rangeAccurate) {
        factor = 0.5f;
      }
    }
    if (_inProximity) {
      factor = proximityDamageFactor;
    }
    targetTile.creature.TakeActionDamage(owner, this, damage, factor, animationSequence);
    //show effect
    if (effects != null && effects.Length > 0) {
      foreach (var effect in effects) {
        if (effect.successPercent <= 0)
          continue;
        if (effect.successPercent < 100 && UnityEngine.Random.value * 100 > effect.successPercent)
          continue;
        // Each effect gets the owner's stack count, or 1 without an owner.
        SingletonBehaviour<BattleScene>.current.AddEffect(effect.effect, targetTile.creature, owner != null ? owner.count : 1);
      }
    }
  }

  public override ActionDamageDisplayInfo GetDamageDisplayInfo() {
    if (damage == null)
      return base.GetDamageDisplayInfo();
    return new ActionDamageDisplayInfo {
      type = damage.type,
      minValue = damage.minValue,
      maxValue = damage.maxValue
    };
  }

  public override void UpdateState() {
    _inProximity = false;
    if (owner != null) {
      foreach (FieldTile tile in owner.tile) {
        if(tile.creature != null && tile.creature.player != owner.player) {
          _inProximity = true;
          break;
        }
      }
    }
  }

  public override bool IsAvailable() {
    return base.IsAvailable() && (!_inProximity || proximity != ActionRangedProximity.Disallowed);
  }

  public override float GetAverageDamage(CreatureStack enemy) {
    // Example: min 10, max 20 and criticalPercent 20 give 15 times 1.1, so 16.5.
    var data = CreatureStack.CalculateDamageData(enemy, owner, this, damage, 1f);
    float average = 0.5f * (data.minValue + data.maxValue);
    const float criticalBonus = 0.5f;
    return (1f + damage.criticalPercent * 0.01f * criticalBonus) * average;
  }

  /// <summary>
  /// Returns the steps the owner must move to a tile from which it can act on tile, passed out in
  /// from; 0 means from where it stands and -1 means unreachable.
  /// </summary>
  public override int GetDistanceToAct(FieldTile tile, out FieldTile from) {
    if (owner == null) {
      from = null;
      return -1;
    }
    bool checkRange = range >= 0 || rangeMin > 0;
    if (!checkRange && proximity == ActionRangedProximity.Disallowed) {
      from = owner.tile;
      return 0;
    }
    int distance = GetRangedDistance(tile, checkRange, out from);
    // A stack with zero effective speed cannot walk, so any answer that needs moving becomes -1.
    if (distance > 0 && owner != null && owner.GetEffectiveAttributes().effectiveSpeed == 0)
      distance = -1;
    if (distance == -1 && proximity == ActionRangedProximity.Melee) {
      // check melee distance
      distance = GetMeleeDistance(tile, out from);
    }
    return distance;
  }

  /// <summary>
  /// Breadth-first walk from the owner over passable tiles; the first tile reached that borders
  /// tile and is free for the owner is the answer, with its step count. A target already beside the
  /// owner gives 0, provided the owner's tile passes IsFreeFor.
  /// </summary>
  private int GetMeleeDistance(FieldTile tile, out FieldTile from) {
    FieldTile start = owner.tile;
    var scene = SingletonBehaviour<BattleScene>.current;
    var map = scene.AcquireUtilityMap();
    map.map[start.tileX, start.tileY].marked = true;
    map.map[start.tileX, start.tileY].value = 0;
    map.queue.Enqueue(new IntVector2(start.tileX, start.tileY));
    while(map.queue.Count > 0) {
      IntVector2 index = map.queue.Dequeue();
      for (int i = 0; i < Utilities.DirectionCount; ++i) {
        IntVector2 next = index + Utilities.Directions[i];
        FieldTile nextTile = scene.field.GetTileAtIndex(next);
        if (nextTile == tile) {
          int distance = map.map[index.x, index.y].value;
          if (scene.field.GetTileAtIndex(index).IsFreeFor(owner)) {
            scene.ReleaseUtilityMap(map);
            from = scene.field.GetTileAtIndex(index);
            return distance;
          }
        }
        if (nextTile == null || !nextTile.isPassableThrough || map.map[next.x, next.y].marked)
          continue;
        map.map[next.x, next.y].marked = true;
        map.map[next.x, next.y].value = map.map[index.x, index.y].value + 1; 
        map.queue.Enqueue(next);
      }
    }
    scene.ReleaseUtilityMap(map);
    from = null;
    return -1;
  }

  /// <summary>
  /// Phase one labels tiles within reach of the target and marks tiles around enemies; phase two
  /// walks from the owner to the nearest tile that accepts a shot.
  /// </summary>
  private int GetRangedDistance(FieldTile tile, bool checkRange, out FieldTile from) {
    var scene = SingletonBehaviour<BattleScene>.current;
    var map = scene.AcquireUtilityMap();
    if (checkRange) {
      // A tile at grid distance d from the target is stored as -2 - d, so the target holds -2 and
      // its neighbours -3; values of 0 or more mean unlabeled.
      map.map[tile.tileX, tile.tileY].value = -2;
      if (rangeMin > 1 || range >= 1) {
        map.queue.Enqueue(new IntVector2(tile.tileX, tile.tileY));
      }
      // Rings spread without passability checks, and a ring is expanded only while the next one is
      // under rangeMin or within range. Example: range 3 labels rings 0 to 3.
      while (map.queue.Count > 0) {
        IntVector2 index = map.queue.Dequeue();
        int value = -map.map[index.x, index.y].value - 2 + 1;
        for (int i = 0; i < Utilities.DirectionCount; ++i) {
          IntVector2 next = index + Utilities.Directions[i];
          var nextTile = scene.field.GetTileAtIndex(next);
          if (nextTile == null || map.map[next.x, next.y].value < 0)
            continue;
          map.map[next.x, next.y].value = -value - 2;
          if (rangeMin > value + 1 || range >= value + 1) {
            map.queue.Enqueue(next);
          }
        }
      }
    }
    // -1 passes neither acceptance test below, so a tile beside a living enemy is never chosen as
    // the firing position.
    if (proximity != ActionRangedProximity.Disallowed) {
      // mark enemies
      foreach (CreatureStack stack in scene.totalCreatures) {
        if (stack.isDead || stack.player == owner.player)
          continue;
        var tilep = new IntVector2(stack.tile.tileX, stack.tile.tileY);
        for (int i = 0; i < Utilities.DirectionCount; ++i) {
          IntVector2 next = tilep + Utilities.Directions[i];
          var nextTile = scene.field.GetTileAtIndex(next);
          if (nextTile == null)
            continue;
          map.map[next.x, next.y].value = -1;
        }
      }
    }
    FieldTile target = owner.tile;
    int targetValue = map.map[target.tileX, target.tileY].value;
    int result = -1;
    // A tile accepts a shot if range is negative and the tile is unlabeled, or if its labeled
    // distance is at least rangeMin; with rangeMin 2, a neighbour labeled -3 has distance 1 and is
    // rejected.
    if (range < 0 && targetValue >= 0) {
      from = target;
      result = 0;
    } else if (targetValue < -1 && -targetValue - 2 >= rangeMin) {
      from = target;
      result = 0;
    } else { 
      from = null;
      // Passed-over tiles get their step count in value, overwriting their label, but are marked
      // so they are never tested twice; the walk ends once result is set.
      map.map[target.tileX, target.tileY].marked = true;
      map.map[target.tileX, target.tileY].value = 0;
      map.queue.Enqueue(new IntVector2(target.tileX, target.tileY));

      while (result == -1 && map.queue.Count > 0) {
        var index = map.queue.Dequeue();
        for (int i = 0; i < Utilities.DirectionCount; ++i) {
          var next = index + Utilities.Directions[i];
          var nextTile = scene.field.GetTileAtIndex(next);
          if (nextTile == null || !nextTile.isPassableThrough || map.map[next.x, next.y].marked)
            continue;
          targetValue = map.map[next.x, next.y].value;
          if (range < 0 && targetValue >= 0 && nextTile.IsFreeFor(owner)) {
            result = map.map[index.x, index.y].value + 1;
            from = nextTile;
            break;
          } else if (targetValue < -1 && -targetValue - 2 >= rangeMin && nextTile.IsFreeFor(owner)) {
            result = map.map[index.x, index.y].value + 1;
            from = nextTile;
            break;
          } else {
            map.map[next.x, next.y].marked = true;
            map.map[next.x, next.y].value = map.map[index.x, index.y].value + 1;
            map.queue.Enqueue(next);
          }
        }
      }
    }
    scene.ReleaseUtilityMap(map);
    return result;
  }

  public override IEnumerable<ActionTarget> EnumerateCreatureTargets() {
    if (inProximity && proximity == ActionRangedProximity.Disallowed)
      return new ActionTarget[0];
    if (inProximity && proximity == ActionRangedProximity.Melee)
      return EnumerateProximityCreatureTargets();
    return base.EnumerateCreatureTargets();
  }

  public override ActionTargetCheckInfo CheckTarget(FieldTile target) {
    // In melee proximity the target must lie exactly one direction step from the owner.
    if (_inProximity && proximity == ActionRangedProximity.Melee) {
      var diff = new IntVector2(target.tileX - owner.tile.tileX, target.tileY - owner.tile.tileY);
      bool availableTarget = false;
      for (int i = 0; i < Utilities.DirectionCount; ++i) {
        if (diff == Utilities.Directions[i]) {
          availableTarget = true;
          break;
        }
      }
      if (!availableTarget)
        return ActionTargetCheckInfo.None;
    }
    var checkInfo = base.CheckTarget(target);
    // Mirrors the reduced factor Apply will use: melee proximity with a factor under 1, or a
    // target beyond rangeAccurate.
    if (checkInfo == ActionTargetCheckInfo.Action) {
      if (_inProximity && proximity == ActionRangedProximity.Melee && proximityDamageFactor < 1)
        return ActionTargetCheckInfo.ActionHalf;
      if (rangeAccurate > 0) {
        int distance = SingletonBehaviour<BattleScene>.current.GetDistance(target.tileX, target.tileY, owner.tile.tileX, owner.tile.tileY, true);
        if(distance > rangeAccurate)
          checkInfo = ActionTargetCheckInfo.ActionHalf;
      }
    }
    return checkInfo;
  }

  public override bool CanRetaliate() {
    return canRetailate;
  }

  public override bool CanProvokeRetaliation() {
    return canProvokeRetaliation;
  }

  /// <summary>
  /// Yields matching Ally or Enemy creatures on tiles enumerated from the owner's tile, acting from
  /// the owner's own tile so no move is needed; other target types yield nothing.
  /// </summary>
  private IEnumerable<ActionTarget> EnumerateProximityCreatureTargets() {
    foreach (FieldTile tile in owner.tile) {
      if (tile.creature == null)
        continue;
      if ((targetType == ActionTargetType.Ally && tile.creature.player == player) ||
          (targetType == ActionTargetType.Enemy && tile.creature.player != player))
        yield return new ActionTarget { stack = tile.creature, positionToAct = owner.tile };
    }
  }
}
