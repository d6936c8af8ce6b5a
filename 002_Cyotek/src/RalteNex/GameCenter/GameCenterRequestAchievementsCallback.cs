/*
 * Declares a callback type that is handed an array of achievement strings.
 */
namespace RalteNex.GameCenter
{
	public delegate void GameCenterRequestAchievementsCallback(string[] achievements);
}
