/*
 * Holds per-tile scratch data and a coordinate queue for grid walks; Clear empties the queue and
 * resets every tile to default values.
 */
using UnityEngine;
using System.Collections;
using RalteNex;

public struct UtilityMap
{
	public UtilityTile[,]			map;
	public System.Collections.Generic.Queue<IntVector2>	queue;

	public UtilityMap(int width, int height)
	{
		map = new UtilityTile[width, height];
		queue = new System.Collections.Generic.Queue<IntVector2>();
	}

	public void Clear()
	{
		queue.Clear();
		UtilityTile def = new UtilityTile();
		for (int x = map.GetLength(0)-1; x >= 0; x--)
		{
			for (int y = map.GetLength(1)-1; y >= 0; y--)					
			{
				map[x,y] = def;
			}
		}
	}
}

public struct UtilityTile
{
	public bool			marked;
	public uint			flags;
	public int			value;

	/// <summary>
	/// C# masks uint shift counts to five bits, so position 33 reads the same bit as 1.
	/// </summary>
	public bool GetFlag(byte position)
	{
		return (flags & (1u << position)) != 0;
	}

	public void SetFlag(byte position, bool value)
	{
		if (value)
			flags |= (1u << (position & 31));
		else
			flags &= ~(1u << (position & 31));
	}
}
