/*
 * Counts speed spell uses in saved progress, stopping at ten, then reports the speed achievement
 * as uses over ten, so three uses report 0.3.
 */
using UnityEngine;

public class AchievementSpeedSpell : MonoBehaviour
{
    private const int Usages = 10;
    public void OnSpellConsume()
    {
        if (GameData.Save.Current.Progress.speedUsed < Usages)
        {
            GameData.Save.Current.Progress.speedUsed++;
            GameData.Save.Current.Store();
        }
        AchievementManager.ReportAchievement("speed", GameData.Save.Current.Progress.speedUsed >= Usages ? 1f : GameData.Save.Current.Progress.speedUsed / (float)Usages);
    }
}
