/*
 * Records achievement progress locally and mirrors it to Steam when that service is available.
 * Initialize acts only on its first call. Once Steam is initialized, it requests the server's
 * achievements and re-sends any local progress that the server lacks or holds at a lower value.
 * ReportAchievement first stores progress in the local achievement data and saves it. It forwards
 * to Steam only if the local store accepted the update.
 */
using RalteNex;
using RalteNex.GameCenter;
using UnityEngine;

public static class AchievementManager
{
    private const string AchievementPrefix = "grp.braveland.";

    private static bool initialized;

    public static void Initialize()
    {
        if (initialized)
            return;
        
        initialized = true;

        if (SteamAchievementsManager.current.isAvailable && !SteamAchievementsManager.current.isInitialized)
        {
            // While Steam is still starting, the sync waits for its initialized callback;
            // otherwise it runs right away.
            SteamAchievementsManager.current.onInitialized = OnInitialized;
        }
        else
            OnInitialized();
    }
    
    public static void ReportAchievement(string id, float progress)
    {
        // When AddAchievement returns false, the local data is not saved and nothing is sent to
        // Steam.
        if (!GameData.Achievements.Current.AddAchievement(id, progress))
            return;
        
        GameData.Achievements.Current.Save();
        
        if (!SteamAchievementsManager.current.isAvailable)
            return;
        
        SteamAchievementsManager.current.ReportAchievement(id, progress);
    }
    
    public static void ReportAchievement(string id)
    {
        ReportAchievement(id, 1f);
    }

    private static void OnInitialized()
    {
        if (SteamAchievementsManager.current.isAvailable)
            SteamAchievementsManager.current.RequestAchievements(ReportMissingAchievements);
    }

    private static void ReportMissingAchievements(SteamAchievementData[] achievements)
    {
        if (achievements == null || !SteamAchievementsManager.current.isAvailable)
            return;
        
        foreach (GameData.AchievementData ach in GameData.Achievements.Current.data)
        {
            bool found = false;
            for (int i = achievements.Length - 1; i >= 0; --i)
            {
                if (achievements[i].id == ach.id)
                {
                    // A server entry counts as up to date when its progress equals or exceeds the
                    // local value. A lower or absent entry is reported again.
                    if (Mathf.Approximately(achievements[i].progress, ach.progress) || achievements[i].progress > ach.progress)
                        found = true;
                    break;
                }
            }
            if (!found)
                SteamAchievementsManager.current.ReportAchievement(ach.id, ach.progress);
        }
    }
}
