/*
 * Turns gameplay events into achievement progress. Counters for chests, inspired units and fire
 * arrow damage live in the saved progress. Each counter is raised and stored only while it is
 * below its target. Each call then reports the count over the target, capped at 1. CheckVariables
 * instead derives the skill achievements from the ability flags in the saved variables.
 */
using RalteNex;

public static class AchievmentHelper
{
    public const int ChestsToPick = 3;
    public const int SkillsToLearn = 2;
    public const string FireRainClassName = "FireRain";
    public const int UnitsToInspire = 100;
    public const int FireArrowDamageToDeal = 1000;

    public static void PickChest()
    {
        if (GameData.Save.Current.Progress.chestsPicked < ChestsToPick)
        {
            GameData.Save.Current.Progress.chestsPicked++;
            GameData.Save.Current.Store();
        }
        // Every pick completes chest. chest_3 gets picks over three, for example 0.67 after two
        // picks.
        AchievementManager.ReportAchievement("chest");
        if (GameData.Save.Current.Progress.chestsPicked < ChestsToPick)
            AchievementManager.ReportAchievement("chest_3", GameData.Save.Current.Progress.chestsPicked / (float)ChestsToPick);
        else
            AchievementManager.ReportAchievement("chest_3");
    }

    public static void CheckVariables()
    {
        // Counts abilities whose flag is true, with missing flags read as false. With four
        // abilities and one learned, skill_1 completes, skill_2 gets 0.5 and skill_3 gets 0.25.
        int learned = 0;
        ElementaryDictionary variables = GameData.Save.Current.Variables.Data;
        for (int i = 0; i < GameData.Flags.Abilities.Length; ++i)
        {
            if (variables.Bool(GameData.Flags.Abilities[i], false))
                learned++;
        }
        if (learned > 0)
            AchievementManager.ReportAchievement("skill_1");
        if (learned >= SkillsToLearn)
            AchievementManager.ReportAchievement("skill_2");
        else
            AchievementManager.ReportAchievement("skill_2", learned / (float)SkillsToLearn);
        if (learned >= GameData.Flags.Abilities.Length)
            AchievementManager.ReportAchievement("skill_3");
        else
            AchievementManager.ReportAchievement("skill_3", (float)learned / GameData.Flags.Abilities.Length);
    }

    public static void UnitsInspired(int count)
    {
        // Counts of zero or less are ignored, so the stored total never shrinks.
        if (count <= 0)
            return;
        
        // The whole count is added while below target, so the total can pass it (95 + 10 = 105);
        // the report still caps at 1.
        if (GameData.Save.Current.Progress.unitsInspired < UnitsToInspire)
        {
            GameData.Save.Current.Progress.unitsInspired += count;
            GameData.Save.Current.Store();
        }
        AchievementManager.ReportAchievement("inspiration", GameData.Save.Current.Progress.unitsInspired < UnitsToInspire ? GameData.Save.Current.Progress.unitsInspired / (float)UnitsToInspire : 1f);
    }

    public static void FireArrowDamage(int value)
    {
        // Damage of zero or less is ignored. Otherwise 250 damage from zero reports 0.25 toward
        // the 1000 target.
        if (value <= 0)
            return;
        
        if (GameData.Save.Current.Progress.fireArrowDamageDealt < FireArrowDamageToDeal)
        {
            GameData.Save.Current.Progress.fireArrowDamageDealt += value;
            GameData.Save.Current.Store();
        }
        AchievementManager.ReportAchievement("fire_arrow", GameData.Save.Current.Progress.fireArrowDamageDealt < FireArrowDamageToDeal ? GameData.Save.Current.Progress.fireArrowDamageDealt / (float)FireArrowDamageToDeal : 1f);
    }
}
