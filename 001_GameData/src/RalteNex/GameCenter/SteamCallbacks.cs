/*
 * Callback signature receiving an array of SteamAchievementData for an achievements request.
 */
using UnityEngine;

namespace RalteNex.GameCenter
{
	public delegate void SteamRequestAchievementsCallback(SteamAchievementData[] achievments);

}
