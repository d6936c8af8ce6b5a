/*
 * Shared constants: a default creature move speed of 150 and a critical factor of 1.5.
 */
using UnityEngine;

public static class Global
{
	public const float DefaultCreatureMoveSpeed = 150f;
	public const float CriticalFactor = 1.5f;
}
