/*
 * Lists highlight accents a field tile can show, from None through Skirmish, numbered from 0.
 */
using UnityEngine;

public enum FieldTileAccent
{
	None,
	Selected,
	Move,
	MoveLast,
	Enemy,
	EnemyHalf,
	Ally,
	Neutral,
	Obstacle,
	Skirmish
}
