using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walks the current stack tile by tile to the target tile, along the action map (distances from the stack's tile).
/// A passable activatable placeable on the target tile (loot) is activated on arrival.
/// </summary>
public class MoveToTileState : BattleStateBase
{
	readonly static public MoveToTileState instance = new MoveToTileState();

	private readonly List<FieldTile> _path = new List<FieldTile>();

	public override IEnumerator Logic()
	{
		var stack = scene.currentStack;
		var target = scene.targetTile;
		scene.ClearAccents();
		if (stack == null || target == null || !FillPath(stack.tile, target))
		{
			yield break;
		}

		var creature = stack.creature;
		var stackTransform = stack.transform;
		creature.SetMoving();
		for (int i = 0; i < _path.Count; i++)
		{
			var from = stackTransform.position;
			var to = _path[i].transform.position;
			to.z = from.z;
			if (!Mathf.Approximately(from.x, to.x))
			{
				creature.Look(to.x < from.x);
			}
			_path[i].AttachStack(stack);
			var distance = ((Vector2)(to - from)).magnitude;
			var t = 0f;
			while (t < 1f)
			{
				yield return null;
				t = distance > 0f ? Mathf.Min(1f, t + Time.deltaTime * creature.moveSpeed / distance) : 1f;
				var position = Vector3.Lerp(from, to, t);
				stackTransform.position = position;
				creature.SetZ(scene.field.GetZForY(position.y));
			}
		}
		scene.field.AssignStackToTile(stack, target);
		creature.SetIdle();

		for (int i = 0; i < target.placeables.Count; i++)
		{
			var activatable = target.placeables[i] as Activatable;
			if (activatable == null || !activatable.isPassable)
			{
				continue;
			}
			var sequence = AnimationSequence.Acquire();
			var activation = activatable.Activate(sequence, stack);
			if (activation != null)
			{
				yield return scene.StartCoroutine(activation);
			}
			while (!sequence.CheckFinished())
			{
				yield return null;
			}
			sequence.Release();
			break;
		}
	}

	/// <summary>
	/// Follows the action map back from the target, each step to a neighbour one closer to the start
	/// </summary>
	/// <returns>`false` if the target can't be reached</returns>
	private bool FillPath(FieldTile start, FieldTile target)
	{
		_path.Clear();
		var map = scene.map;
		var tile = target;
		while (tile != start)
		{
			var value = map[tile.tileX, tile.tileY].value;
			if (value <= 0)
			{
				return false;
			}
			_path.Add(tile);
			FieldTile previous = null;
			foreach (FieldTile neighbour in tile)
			{
				if (map[neighbour.tileX, neighbour.tileY].value == value - 1)
				{
					previous = neighbour;
					break;
				}
			}
			if (previous == null)
			{
				return false;
			}
			tile = previous;
		}
		_path.Reverse();
		return true;
	}
}
