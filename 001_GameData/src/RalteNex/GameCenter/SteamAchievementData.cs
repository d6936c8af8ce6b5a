/*
 * Pairs a Steam achievement identifier with its float progress.
 */
using UnityEngine;

namespace RalteNex.GameCenter
{
	public struct SteamAchievementData
	{
		public string id;
		public float progress;
	}
}
