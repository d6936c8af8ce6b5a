using UnityEngine;

/// <summary>
/// Определяет сторону создания
/// </summary>
public enum PlayerSide
{
	Player = 0,
	Enemy = 1,
	Neutral = 2
}
