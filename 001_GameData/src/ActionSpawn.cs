/*
 * Summons a new creature stack at or near the target tile and fades it in. Apply picks the size
 * through GetCount, searches outward for a free tile when the target is taken, creates the stack
 * invisible and plays this action itself as the animation. Play starts AnimateOpacity, which waits
 * for loading, triggers the summon animation and sound, raises opacity and then reports
 * isFinished.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RalteNex;

public class ActionSpawn : CreatureAction, IAnimation {
  public int spawnCountPercent;
  public int spawnLeadershipPercent;
  public int spawnLeadership;
  public int spawnCount;
  public Creature creature;
  [CreatureAnimation("creature")]
  public string summonAnimation;
  [PPSoundAlias]
  public string summonSound;
  public bool markSummoned = true;

  /// <summary>
  /// Read through IAnimation.isFinished so the sequence waits for the fade to end.
  /// </summary>
  private bool _finishedAnimating;
  private IPPOpaque _opaque;
  private CreatureStack _stack;
  private PPSound _summonSound;

  bool IAnimation.isFinished {
    get {
      return _finishedAnimating;
    }
  }

  string IAnimation.currentEvent {
    get {
      return null;
    }
  }

  void IAnimation.SetAnimationSequence(AnimationSequence animationSequence) {
  }

  void IAnimation.SetOwner(CreatureStack owner) {
  }

  void IAnimation.SetTarget(FieldTile tile) {
  }

  void IAnimation.ReleaseAnimationSequence(AnimationSequence animationSequence) {
  }

  void IAnimation.Play() {
    StartCoroutine("AnimateOpacity");
  }

  void IAnimation.Stop() {
  }

  public override bool IsAvailable() {
    return base.IsAvailable() && GetCount() > 0;
  }

  public override void Apply() {
    int count = GetCount();
    if (count <= 0)
      return;
    FieldTile target = targetTile;
    // Breadth-first search over tiles enumerated from each tile, regardless of passability,
    // stopping as soon as one free for the creature is found; if none is, no stack is created.
    if (!target.IsFreeForCreature(creature)) {
      UtilityMap map = SingletonBehaviour<BattleScene>.current.AcquireUtilityMap();
      map.map[target.tileX, target.tileY].marked = true;
      map.queue.Enqueue(target.index);
      FieldTile[,] field = SingletonBehaviour<BattleScene>.current.field.tiles;
      while (map.queue.Count > 0 && target == targetTile) {
        IntVector2 pos = map.queue.Dequeue();
        FieldTile tile = field[pos.x, pos.y];
        foreach (var itile in tile) {
          if (map.map[itile.tileX, itile.tileY].marked)
            continue;
          if(itile.IsFreeForCreature(creature)) {
            target = itile;
            break;
          }
          map.map[itile.tileX, itile.tileY].marked = true;
          map.queue.Enqueue(itile.index);
        }
      }
      SingletonBehaviour<BattleScene>.current.ReleaseUtilityMap(map);
    }
    if (!target.IsFreeForCreature(creature))
      return;
    _stack = SingletonBehaviour<BattleScene>.current.InstantiateCreature(creature, player, target, count);
    _stack.isSummoned = markSummoned;
    _stack.creature.Look(owner.creature.isLookingLeft);
    _opaque = _stack.creature.sprite;
    // Starts fully transparent; AnimateOpacity raises it to 1.
    _opaque.opacity = 0;
    _finishedAnimating = false;
    animationSequence.Play(this, null, null);
  }

  private void Awake() {
    _summonSound = GlobalSingletonBehaviour<PPSoundManager>.current.RequestSound(summonSound);
  }

  private void OnDestroy() {
    GlobalSingletonBehaviour<PPSoundManager>.current.ReleaseSound(_summonSound);
    _summonSound = null;
  }

  /// <summary>
  /// Sources are tried in order, each only if the previous gave 0 or less: percent of the owner's
  /// starting count, leadership share, flat leadership, flat count. Example: owner leadership 10,
  /// count 30, spawnLeadershipPercent 50 and summoned leadership 5 give 10*30*50/(5*100) = 30;
  /// integer division rounds down, so 20 percent of 4 gives 0 and falls through.
  /// </summary>
  private int GetCount() {
    int count = 0;
    if (owner != null) {
      if (spawnCountPercent > 0) {
        count = owner.startCount * spawnCountPercent / 100;
      } else if (spawnLeadershipPercent > 0) {
        count = owner.creature.metadata.leadership * owner.count * spawnLeadershipPercent / (creature.metadata.leadership * 100);
      }
    }
    if (count <= 0 && spawnLeadership > 0) {
      count = spawnLeadership / creature.metadata.leadership;
    }
    if (count <= 0 && spawnCount > 0) {
      count = spawnCount;
    }
    return count;
  }

  private IEnumerator AnimateOpacity() {
    // Waits at least one frame and until textures and sounds finish loading before showing
    // anything.
    do {
      yield return null;
    } while (GlobalSingletonBehaviour<PPTextureManager>.current.isLoading || GlobalSingletonBehaviour<PPSoundManager>.current.isLoading);
    if (!string.IsNullOrEmpty(summonAnimation)) {
      var action = _stack.creature.SetAction(summonAnimation);
      if (action != null)
        animationSequence.Monitor(action);
    }
    GlobalSingletonBehaviour<PPSoundManager>.current.PlaySound(_summonSound);
    _stack = null;
    // Opacity rises by 2 per second, so the fade takes about half a second.
    float step = 2f;
    while (_opaque.opacity < 1) {
      yield return null;
      _opaque.opacity += step * Time.deltaTime;
    }
    _opaque = null;
    _finishedAnimating = true;
  }

  public override bool CanRetaliate() {
    return false;
  }

  public override bool CanProvokeRetaliation() {
    return false;
  }

  public override int GetDistanceToAct(FieldTile tile, out FieldTile from) {
    from = owner != null ? owner.tile : null;
    return 0;
  }
}
