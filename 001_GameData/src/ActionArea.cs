/*
 * Area action that hits each on-field tile found at a fixed offset from the chosen tile. Logic
 * collects those tiles, then plays the start animation and watches its events. One event hits all
 * tiles at once, and another starts a per-target animation on each tile, which can hit its own
 * tile when that animation fires the same hit event. Any tile still unhit at the end is hit
 * directly. Apply(FieldTile) filters each creature by side, deals damage and rolls the effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ActionArea : CreatureAction {
	
	/// <summary>
	/// Per-tile bookkeeping; applied ensures each tile is hit at most once, whichever event reaches
	/// it first.
	/// </summary>
	struct SubTarget {
		public FieldTile tile;
		public AnimationSequence sequence;
		public AnimationBase animation;
		public bool applied;
	}
	
	public ActionAreaOffset[] tiles;
	public ActionDamage damage;
	public ActionEffect[] effects;
	public ActionTargetType affectedTargets;
	public string perTargetAnimationTrigger;
	public AnimationBase perTargetAnimation;
	
	public override IEnumerator Logic(FieldTile target) {
		StartAction(target);
		// The array is sized for every offset, but null offsets and off-field tiles are compacted
		// out, so only the first targetsCount entries are valid. For example, offsets (0,0) and
		// (1,0) with the target in the last column give targetsCount 1.
		var targets = new SubTarget[(tiles != null ? tiles.Length : 0)];
		int targetsCount = 0;
		if (tiles != null) {
			int i = 0;
			foreach (var to in tiles) {
				if (to == null) { continue; }
				// A null tile is written into slot i without advancing i, so the next valid tile
				// overwrites it.
				if ((targets[i].tile = SingletonBehaviour<BattleScene>.current.field.GetTileAtIndex(target.tileX + to.x, target.tileY + to.y)) == null) { continue; }
				++i;
			}
			targetsCount = i;
		}
		
		bool perTileStarted = false;
		bool applyHit = false;
		bool mainFinished = false;
		bool destroyPerTarget = false;
		
		animationSequence = AnimationSequence.Acquire();
		// Without a start animation this loop is skipped, and the fallback below hits every
		// target.
		if (startActionAnimation != null) { // play start-of-action animation
			animationSequence.Play(startActionAnimation, owner, targetTile);
			while (true) {
				if (!mainFinished) {
					// Main-sequence events stop being scanned once both the bulk hit and the
					// per-target animations have happened.
					if (!applyHit || !perTileStarted) {
						if (animationSequence.ScanEvents()) { // scan animation events
							// Events are scanned newest first; the breaks end the scan as soon as
							// both triggers have been handled.
							for (int i = animationSequence.currentEvents.Count - 1; i >= 0; i--) {
								if (!applyHit && animationSequence.currentEvents[i] == actionAnimationEvent) { // bulk apply
									for (int j = 0; j < targetsCount; j++) {
										if (!targets[j].applied) {
											Apply(targets[j].tile);
											targets[j].applied = true;
										}
									}
									applyHit = true;
									if (perTileStarted) {
										break;
									}
								}
								if (!perTileStarted && perTargetAnimation != null && animationSequence.currentEvents[i] == perTargetAnimationTrigger) { // per-tile apply and anim
									// Per-target animation objects are destroyed after use only
									// when the prototype is inactive in the hierarchy.
									if (!perTargetAnimation.gameObject.activeInHierarchy) {
										destroyPerTarget = true;
									}
									for (int j = 0; j < targetsCount; j++) {
										var aniSeq = AnimationSequence.Acquire();
										targets[j].animation = AnimationBase.GetAnimation(perTargetAnimation);
										targets[j].sequence = aniSeq;
										// wait for loading
										while (PPTextureManager.current.isLoading || PPSoundManager.current.isLoading) {
											yield return null;
										}
										aniSeq.Play(targets[j].animation, owner, targets[j].tile);
									}
									perTileStarted = true;
									if (applyHit) {
										break;
									}
								}
							}
						}
					}
				}
				bool perTileDone = true;
				if (perTileStarted) {
					for (int j = 0; j < targetsCount; j++) {
						if (targets[j].sequence == null) { continue; }
						// A per-target sequence hits only its own tile, and only if the bulk hit
						// has not already done so.
						if (!targets[j].applied && targets[j].sequence.ScanEvents()) { // scan per target animation events
							for (int i = targets[j].sequence.currentEvents.Count - 1; i >= 0; i--) {
								if (targets[j].sequence.currentEvents[i] == actionAnimationEvent) {
									Apply(targets[j].tile);
									targets[j].applied = true;
								}
							}
						}
						// Finished sequences are released and nulled, so later frames skip them at
						// the null check.
						if (targets[j].sequence.CheckFinished()) {
							targets[j].sequence.Release();
							targets[j].sequence = null;
							if (destroyPerTarget && targets[j].animation != null) {
								Destroy(targets[j].animation.gameObject);
							}
							targets[j].animation = null;
						}
						else {
							perTileDone = false;
						}
					}
				}
				// mainFinished latches, so CheckFinished is not asked again; the loop ends only
				// when the main sequence and all per-target sequences are done.
				if (mainFinished || animationSequence.CheckFinished()) {
					mainFinished = true;
					if (perTileDone) {
						break;
					}
				}
				yield return null;
			}
		}
		
		// Fallback for tiles no event reached. If any are hit here, Logic waits for the main
		// sequence to finish again before releasing it.
		var wait = false;
		for (int j = 0; j < targetsCount; j++) {
			if (!targets[j].applied) {
				Apply(targets[j].tile);
				targets[j].applied = true;
				wait = true;
			}
		}
		if (wait) {
			while (!animationSequence.CheckFinished()) { // wait for post-apply animation end
				yield return null;
			}
		}
		animationSequence.Release();
		FinishAction();
	}
	
	public override void Apply() {
	}
	
	/// <summary>
	/// The side filter applies only when player is set; with a null player, Enemy and Ally both
	/// reach any creature.
	/// </summary>
	public virtual void Apply(FieldTile target) {
		if (target == null || target.creature == null) { return; }
		if (affectedTargets == ActionTargetType.None) { return; }
		if (player != null) {
			if (affectedTargets == ActionTargetType.Enemy && target.creature.player == player) { return; }
			if (affectedTargets == ActionTargetType.Ally && target.creature.player != player) { return; }
		}
		if (damage != null && damage.maxValue > 0) {
			target.creature.TakeActionDamage(owner, this, damage, 1f, animationSequence);
		}
		if (effects != null && effects.Length > 0) {
			foreach (var t in effects) {
				// A successPercent of 0 or less never applies and 100 or more always does.
				// Otherwise the roll must not exceed it: 30 with Random.value 0.45 gives 45 > 30,
				// so the effect is skipped.
				if (t.successPercent <= 0) {
					continue;
				}
				if (t.successPercent < 100 && UnityEngine.Random.value * 100 > t.successPercent) {
					continue;
				}
				// The third argument is the owner's count, or 1 when there is no owner.
				SingletonBehaviour<BattleScene>.current.AddEffect(t.effect, target.creature, owner != null ? owner.count : 1);
			}
		}
	}
	
	public override float GetAverageDamage(CreatureStack enemy) {
		var dd = CreatureStack.CalculateDamageData(enemy, owner, this, damage, 1f);
		// Midpoint of the damage range, raised by half the critical chance. For example, a range
		// of 10 to 20 with 20 percent critical gives 15 * 1.1 = 16.5.
		var d = 0.5f * (dd.minValue + dd.maxValue);
		return (1f + damage.criticalPercent * 0.01f * 0.5f) * d;
	}
	
	/// <summary>
	/// Always 0, so callers treat this action as usable without moving; from is the owner's tile,
	/// or null.
	/// </summary>
	public override int GetDistanceToAct(FieldTile tile, out FieldTile from) {
		from = owner != null ? owner.tile : null;
		return 0;
	}
	
	public override bool CanRetaliate() {
		return false;
	}
	
	public override bool CanProvokeRetaliation() {
		return false;
	}
	
}
