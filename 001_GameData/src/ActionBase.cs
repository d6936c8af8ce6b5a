/*
 * Base for battle actions. Owner and player are set through SetOwner or SetPlayer. Shared target
 * enumeration and tile checks are built on abstract hooks such as CheckTarget and
 * GetDistanceToAct, and subclasses supply Logic, the coroutine that runs the action on a tile.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public abstract class ActionBase : MonoBehaviour {
	
	public string className;
	public PPSpriteBundle iconSpriteBundle;
	[PPSpriteProperty("@iconSpriteBundle")]
	public string iconSprite;
	public bool isLocked;
	
	public CreatureStack owner { get; private set; }
	public Player player { get; private set; }
	
	protected ActionBase() {
	}
	
	public virtual void UpdateState() {
	}
	public virtual void Initialize() {
	}
	/// <summary>
	/// player follows the owner's player; SetPlayer changes only player and leaves owner as it is.
	/// </summary>
	public virtual void SetOwner(CreatureStack owner) {
		this.owner = owner;
		player = owner.player;
	}
	public virtual void SetPlayer(Player player) {
		this.player = player;
	}
	
	public abstract IEnumerator Logic(FieldTile target);
	public virtual ActionBase GetEffectiveAction() {
		return this;
	}
	
	public abstract ActionTargetType GetTargetType();
	public abstract bool IsAvailable();
	public abstract ActionTargetCheckInfo CheckTarget(FieldTile target);
	/// <summary>
	/// Yields alive stacks on the matching side, and only for the Ally or Enemy target types. With
	/// no owner, every matching stack is yielded. Otherwise a negative distance excludes the stack,
	/// and a positive one must be below the owner's action points: 3 points allow distance 2 but
	/// not 3.
	/// </summary>
	public virtual IEnumerable<ActionTarget> EnumerateCreatureTargets() {
		var tt = GetTargetType();
		if (tt != ActionTargetType.Ally && tt != ActionTargetType.Enemy) {
			yield break;
		}
		foreach (var stack in SingletonBehaviour<BattleScene>.current.aliveCreatures) {
			if (tt == ActionTargetType.Ally && stack.player == player || tt == ActionTargetType.Enemy && stack.player != player) {
				if (owner == null) {
					yield return new ActionTarget { stack = stack };
				} else {
					var ap = owner.GetActionPoints();
					FieldTile atkFrom;
					var dist = GetDistanceToAct(stack.tile, out atkFrom);
					if (dist >= 0) {
						if (dist == 0 || dist < ap) {
							yield return new ActionTarget { stack = stack, distanceToAct = dist, positionToAct = atkFrom };
						}
					}
				}
			}
		}
	}
	public bool CanTarget(FieldTile target) {
		var inf = CheckTarget(target);
		// ActionHalf counts as a valid target, just as Action does.
		return inf == ActionTargetCheckInfo.Action || inf == ActionTargetCheckInfo.ActionHalf;
	}
	
	public abstract int GetChargesLeft();
	public abstract float GetCooldown();
	public abstract bool Consume();
	public abstract void NewTurn();
	public abstract bool CanRetaliate();
	public abstract bool CanProvokeRetaliation();
	public abstract float GetAverageDamage(CreatureStack enemy);
	public abstract int GetDistanceToAct(FieldTile tile, out FieldTile from);
	public virtual ActionDamageDisplayInfo GetDamageDisplayInfo() {
		return new ActionDamageDisplayInfo { };
	}
}
