/*
 * Final mission script that reports completion achievements by the lowest difficulty played, flags
 * the game as completed, and returns to the ending comic.
 */
using System;
using GameData;
using UnityEngine;

public class Mission3_9Script : Script
{
	public void CompleteGame()
	{
		AchievementManager.ReportAchievement("sigurd_dead");
		// A minimum difficulty of 1 earns only "champion". A minimum of 2 earns both "champion"
		// and "legend".
		if (Save.Current.Progress.minDifficulty > 0)
		{
			AchievementManager.ReportAchievement("champion");
		}
		if (Save.Current.Progress.minDifficulty == 2)
		{
			AchievementManager.ReportAchievement("legend");
		}
		
		PlayerPrefs.SetInt("HasCompletedGame", 1);
		PlayerPrefs.Save();
		BattleScene.current.script.sceneToReturn = "comics_end";
	}
}
