// Issue 4: the game's data and services: saves by slot, achievements, level tables,
// localization. Content (creatures, spells, items) comes from the start program's registry.
using System.Linq;
using GameData;
using RalteNex;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks save slots, achievements, level tables and localization through the static SaveManager,
/// Save and Localization state. Each test enters a slot through Use, which sets the slot number and
/// then reloads, so Save.Current.Player shows that slot's stored data. A test changes the player,
/// calls Store, then switches slots or peeks to show what was written to the slot and what stayed
/// in memory.
/// </summary>
public class DataTests : GameTest
{
	/// <summary>Switches to a save slot as the main menu does; the save data is static, so each test starts here.</summary>
	static GameData.Player Use(int slot)
	{
		// The slot must be set before ReloadSlotData, or the reload would read the slot that was
		// current before.
		SaveManager.current.currentSlot = slot;
		SaveManager.current.ReloadSlotData();
		return Save.Current.Player;
	}

	[Fact]
	public void PlayerIsStoredAndReadBackBySlotAndPeekedWithoutSwitching()
	{
		var player = Use(1);
		player.AddGold(500);
		player.AddXP(120);
		player.LevelUp(PlayerAttribute.Attack, 2);
		player.AttributeBonuses[PlayerAttribute.Spirit] = 3;
		player.AddCreatures(CreatureMetadata.Find("Peasant"), 30);
		player.AddCreatures(CreatureMetadata.Find("Archer"), 5);
		player.SetEquippedArmy(3, player.AvailableArmy[0]);
		player.Spells[2] = new PlayerSpell { Spell = Spell.Find("FireArrow") };
		var belt = Item.Find("BeltMonk");
		player.Items.Add(new PlayerItem { Item = belt, IsNew = true });
		player.SetEquippedItem(PlayerItemSlot.Belt, belt);
		Save.Current.Store();

		// The reload refills the same Player object rather than making a new one, so the slot 1
		// changes are gone from it and its gold reads 0.
		Assert.Same(player, Use(0));
		Assert.Equal(0, player.Gold);
		// Peeking reads slot 1's stored player into a separate object; the checks that follow show
		// that the current slot and the in-memory player stay unchanged.
		var peeked = Save.PeekPlayerAtSlot(1);
		Assert.Equal(0, SaveManager.current.currentSlot);
		Assert.Equal(0, player.Gold);
		// Nothing was ever stored in slot 2, so peeking it gives null.
		Assert.Null(Save.PeekPlayerAtSlot(2));
		// The peeked copy and the player reloaded from slot 1 must both hold every stored value.
		foreach (var p in new[] { peeked, Use(1) })
		{
			Assert.NotEqual(System.DateTime.MinValue, p.DateSaved);
			Assert.Equal(new[] { 500, 120, 2 }, new[] { p.Gold, p.XP, p.Level });
			Assert.Equal(new[] { "Peasant:30", "Archer:5" }, p.AvailableArmy.Select(a => a.Creature.className + ":" + a.Count));
			Assert.Null(p.GetEquippedArmy(0));
			// The test never sets equipped slot 1, yet it must come back holding the Archer stack,
			// while slot 0 stays empty.
			Assert.Same(p.AvailableArmy[1], p.GetEquippedArmy(1));
			Assert.Same(p.AvailableArmy[0], p.GetEquippedArmy(3));
			Assert.Equal("FireArrow", p.Spells[2].Spell.className);
			Assert.Null(p.Spells[0]);
			Assert.True(p.Items.Single().IsNew);
			Assert.Same(belt, p.GetEquippedItem(PlayerItemSlot.Belt));
			// Spirit reads 3 from its bonus, and the untouched Knowledge reads 2.
			Assert.Equal(new[] { 2, 3, 2 }, new[] { p.GetAttributeValue(PlayerAttribute.Attack), p.GetAttributeValue(PlayerAttribute.Spirit), p.GetAttributeValue(PlayerAttribute.Knowledge) });
		}
		Assert.Same(player, Save.Current.Player);
		NoErrors();
	}

	[Fact]
	public void AchievementsAreKeptAcrossSlots()
	{
		Use(0);
		AchievementManager.ReportAchievement("kept_across_slots", 0.5f);
		// A later, lower report must not lower the progress already recorded.
		AchievementManager.ReportAchievement("kept_across_slots", 0.25f);
		Use(1);
		// After the switch to slot 1, the record loaded under Achievements.Id still holds 0.5, so
		// achievements are not stored per slot.
		Achievements.Current.FromElementary(SaveManager.current.Load(Achievements.Id));
		Assert.Contains(Achievements.Current.data, a => a.id == "kept_across_slots" && a.progress == 0.5f);
		NoErrors();
	}

	[Fact]
	public void HeroLevelsUpByTheLevelTableAndArmyPowerFollowsLeadership()
	{
		var player = Use(0);
		player.AddXP(160);
		// 160 XP is enough for two pending levels by the table, and ShouldLevelUp counts them.
		Assert.Equal(2, player.ShouldLevelUp());
		player.LevelUp(PlayerAttribute.Attack, 1);
		player.LevelUp(PlayerAttribute.Endurance, 2);
		Assert.Equal(0, player.ShouldLevelUp());
		Assert.Equal(3, player.Level);
		// The level's Leadership is read from Tables.Levels at the index of the level itself, here
		// 3.
		Assert.Equal(new[] { Tables.Levels[3].Leadership, 1, 2 }, new[] { player.GetAttributeValue(PlayerAttribute.Leadership), player.GetAttributeValue(PlayerAttribute.Attack), player.GetAttributeValue(PlayerAttribute.Endurance) });
		var archer = CreatureMetadata.Find("Archer");
		player.AddCreatures(archer, 1000);
		// 1000 archers are more than the leadership can lead, so power is the number of archers
		// that fit, Leadership divided by archer.leadership, times coolness and leadership.
		Assert.Equal(Tables.Levels[3].Leadership / archer.leadership * archer.coolness * archer.leadership, player.ArmyPower, 3);
		// a level more leads more of them
		player.AddXP(Tables.Levels[3].XP - player.XP);
		player.LevelUp(PlayerAttribute.Attack, 1);
		Assert.Equal(Tables.Levels[4].Leadership / archer.leadership * archer.coolness * archer.leadership, player.ArmyPower, 3);
	}

	[Fact]
	public void LocalizedMessageWithAFormatPatternComesForTheSteamLanguage()
	{
		Assert.True(SteamManager.current.isAvailable);
		Assert.Equal(SystemLanguage.English, Localization.currentLocale);
		Assert.Equal("XP: 10/50", string.Format(Localization.GetMessage("Hero.XP"), 10, 50));
		// A missing key comes back as the key itself.
		Assert.Equal("Hero.Missing", Localization.GetMessage("Hero.Missing"));
		try
		{
			SteamStandIn.Language = "german";
			Assert.Equal("de", Localization.GetLocaleCode(Localization.currentLocale));
			// The locale code is now "de", yet this message is expected as the English sentence.
			Assert.Equal("Your scouts collected 25 gold from the battlefield.", string.Format(Localization.GetMessage("Popups.GoldCompensation"), 25));
		}
		finally
		{
			// The language is static, so it is restored even when an assertion fails, keeping
			// later tests in English.
			SteamStandIn.Language = "english";
		}
		NoErrors();
	}
}
