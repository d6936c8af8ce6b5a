/*
 * Counts armor spell uses in saved progress, stopping at ten, then reports the defense achievement
 * as uses over ten, so five uses report 0.5.
 */
using UnityEngine;

public class AchievementArmorSpell : MonoBehaviour
{
    private const int Usages = 10;
    public void OnSpellConsume()
    {
        if (GameData.Save.Current.Progress.armorUsed < Usages)
        {
            GameData.Save.Current.Progress.armorUsed++;
            GameData.Save.Current.Store();
        }
        AchievementManager.ReportAchievement("defense", GameData.Save.Current.Progress.armorUsed >= Usages ? 1f : GameData.Save.Current.Progress.armorUsed / (float)Usages);
    }
}
