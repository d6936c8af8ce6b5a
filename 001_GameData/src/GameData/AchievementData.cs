/*
 * Pairs an achievement identifier string with a float progress value.
 */
using UnityEngine;

namespace GameData
{
	public struct AchievementData
	{
		public string id;
		public float progress;
	}
}
