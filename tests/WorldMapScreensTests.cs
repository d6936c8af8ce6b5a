// Issue 8: the world map's screens: the shop and its tutorial, the hero and items screens, the army screen and
// the achievements these jobs and the story report (the save's record and the Steam stand-in's store).
using System.Linq;
using GameData;
using RalteNex;
using Steamworks;
using UnityEngine;
using Xunit;

public class WorldMapScreensTests : WorldMapTest
{
	/// <summary>Taps the object at <paramref name="path"/> (a button's centre) as seen by its camera.</summary>
	void TapAt(string path)
	{
		var t = GameObject.Find(path).transform;
		Host.TapWorld(t.position, t.gameObject.layer);
		EngineHost.RunSeconds(0.5f);
	}

	/// <summary>
	/// Finds the shop slot whose item asset has the given name; Single throws if the shop shows no
	/// such slot or more than one, so a duplicated item fails the test here.
	/// </summary>
	static ShopPopupItemSlot Slot(string item)
	{
		return Object.FindObjectsOfType<ShopPopupItemSlot>().Single(s => s.item.name == item);
	}

	/// <summary>
	/// Taps the slot's hint button when hint is true and its buy button otherwise; the cast to
	/// PPButtonBase gives both branches of the conditional one type, and the one-second wait lets
	/// the popup or purchase settle before the caller checks it.
	/// </summary>
	void TapSlot(string item, bool hint = false)
	{
		var slot = Slot(item);
		var button = hint ? (PPButtonBase)slot.hintButton : slot.buyButton;
		Host.TapWorld(button.transform.position, button.gameObject.layer);
		EngineHost.RunSeconds(1f);
	}

	static int Amount(ElementaryType stored, string item)
	{
		// Walks the stored save down to the Market event of node 4 and returns the amount left for
		// the item, passing -1 as the fallback so an item absent from the save is not read as 0.
		return stored.Dictionary("worldMap").Dictionary("nodes").Dictionary("4").Dictionary("events").Dictionary("Market").Dictionary("items").Dictionary(item).Int("amount", -1);
	}

	[Fact]
	public void ShopSellsEachKindOfItemAndStoresIt()
	{
		JoinPeasants();
		// 98 peasants plus the two bought below make the 100 checked later, where the Peasants buy
		// button turns off.
		Data.Player.AvailableArmy[0].Count = 98;
		Data.Player.AddGold(500);
		// Marks the wolves beaten, opens nodes 4 and 5 and stores the save, so Continue reloads a
		// map where the shop at node 4 can be reached.
		SaveBeyondWolves("4", "5");
		LeaveMap();
		Continue();
		Walk("4");
		// Four slots: Peasants, FireArrow, Sword and PeasantAbility, each tapped below.
		Assert.Equal(4, Object.FindObjectsOfType<ShopPopupItemSlot>().Length);
		TapSlot("Peasants", true);
		Assert.Equal("Peasant", Object.FindObjectOfType<UnitInfoShortPopup>().creature.className);
		Assert.False(Shown("Creatures."));
		// The Peasant's ability hint reads as locked until PeasantAbility is bought; the two Oks
		// close the hint and then the unit popup.
		Run("tap AbilityHint", "wait 1");
		Assert.True(Shown("Ability locked"));
		Run("tap Ok", "wait 1", "tap Ok", "wait 1");
		TapSlot("FireArrow", true);
		Assert.True(Shown("Fire Arrow"));
		Run("tap Ok", "wait 1");
		TapSlot("Sword", true);
		Assert.True(Shown("Sand Sword"));
		Run("tap Ok", "wait 1");
		TapSlot("PeasantAbility", true);
		// The ability slot's hint opens a plain InfoPopup rather than the unit popup the Peasants
		// slot uses.
		Assert.NotNull(Object.FindObjectOfType<InfoPopup>());
		Run("tap Ok", "wait 1");

		TapSlot("Peasants");
		TapSlot("Peasants");
		Assert.Equal(100, Data.Player.AvailableArmy[0].Count);
		Assert.False(Slot("Peasants").buyButton.IsEnabled);
		// Reaching 100 peasants is what this test expects to enable node 6.
		Assert.True(Map.FindNode("6").isEnabled);
		TapSlot("Sword");
		Assert.Equal("WeaponSandSword", Data.Player.Items.Single().Item.className);
		Assert.True(Data.Player.NotifyHero);
		TapSlot("FireArrow");
		Assert.Equal("FireArrow", Data.Player.Spells[0].Spell.className);
		// The done sprite at full opacity marks the spell slot as bought.
		Assert.Equal(1f, Slot("FireArrow").doneSprite.opacity);
		Assert.Equal("80", GameObject.Find("ShopPopup(Clone)/Gold").GetComponent<TextMesh>().text);
		Assert.False(Slot("PeasantAbility").buyButton.IsEnabled);
		Run("tap Close", "wait 1");
		// Closing the shop stores the save; loading slot 0 checks the written copy, not the live
		// Save.Current.
		var stored = GlobalSingletonBehaviour<SaveManager>.current.Load(SaveManager.MakeSlotName(Save.Id, 0));
		Assert.Equal(80, stored.Dictionary("player").Int("gold"));
		Assert.Equal(new[] { 48, 0, 0 }, new[] { "Peasants", "FireArrow", "Sword" }.Select(i => Amount(stored, i)));

		// 80 + 100 = 180 gold; the save afterwards holds 30, so the ability costs 150, more than
		// the 80 that kept its button off.
		Data.Player.AddGold(100);
		Walk("4");
		TapSlot("PeasantAbility");
		Assert.True(Data.Variables.Data.Bool(Flags.PeasantSpecialEnabled, false));
		Assert.Contains(Achievements.Current.data, a => a.id == "skill_1");
		// The same hint now shows the unlocked ability text in place of "Ability locked".
		TapSlot("Peasants", true);
		Run("tap AbilityHint", "wait 1");
		Assert.True(Shown("The peasants strike"));
		Run("tap Ok", "wait 1", "tap Ok", "wait 1");
		Run("tap Close", "wait 1");
		stored = GlobalSingletonBehaviour<SaveManager>.current.Load(SaveManager.MakeSlotName(Save.Id, 0));
		Assert.Equal(30, stored.Dictionary("player").Int("gold"));
		Assert.Equal(0, Amount(stored, "PeasantAbility"));
		Assert.True(stored.Dictionary("variables").Bool(Flags.PeasantSpecialEnabled, false));
		NoErrors();
	}

	[Fact]
	public void FirstShopWithAFreeItemTeachesEquippingIt()
	{
		JoinPeasants();
		// Node 5's shop holds a free item, which starts the shop tutorial: Buy, Close, the hero
		// screen, then equipping the straw hat.
		SaveBeyondWolves("4", "5");
		LeaveMap();
		Continue();
		Walk("5");
		Assert.True(Shown("Tap here to buy."));
		Run("tap Buy", "wait 1");
		Assert.True(Shown("Tap here to close."));
		Run("tap Close", "wait 2");
		Assert.True(Shown("Open the hero screen"));
		Run("tap HeroButton", "wait 2");
		Assert.True(Shown("Tap here to see your items."));
		Run("tap Helmet", "wait 2", "tap Equip", "wait 1");
		Assert.Equal("HelmStrawHat", Data.Player.GetEquippedItem(PlayerItemSlot.Helmet).className);
		Assert.Contains(Achievements.Current.data, a => a.id == "equipped_1");
		Run("tap Ok", "wait 2", "tap Ok", "wait 2");
		// The last two Oks end the tutorial, record "shop" as completed and close the hero screen.
		Assert.False(ShopPopup.isTutorialActive);
		Assert.Contains("shop", Data.Progress.completedTutorials);
		Assert.Null(Object.FindObjectOfType<HeroPopup>());
		NoErrors();
	}

	[Fact]
	public void QuittingWithTheShopOpenKeepsTheSavedArmyAndItems()
	{
		JoinPeasants();
		Data.Player.Items.Add(new PlayerItem { Item = Item.Find("HelmStrawHat") });
		SaveBeyondWolves("4", "5");
		LeaveMap();
		Continue();
		Walk("4");
		Assert.NotNull(Object.FindObjectOfType<ShopPopup>());
		// Restart shuts the engine down with the shop still open; the slot must still hold the
		// peasants in the first army slot and the straw hat, which was added before
		// SaveBeyondWolves stored the save.
		Restart();
		var stored = GlobalSingletonBehaviour<SaveManager>.current.Load(SaveManager.MakeSlotName(Save.Id, 0)).Dictionary("player");
		Assert.Equal("Peasant", stored.List("availableArmy").Dictionary(0).String("creature"));
		Assert.Equal(0, stored.List("selectedArmy").Int(0));
		Assert.Equal("HelmStrawHat", stored.List("items").Dictionary(0).String("name"));
	}

	[Fact]
	public void HeroScreenShowsTheHeroAndEquipsUnequipsAndSellsItems()
	{
		JoinPeasants();
		var sword = Item.Find("WeaponSandSword");
		Data.Player.Items.Add(new PlayerItem { Item = sword });
		Run("tap HeroButton", "wait 2");
		Assert.True(Shown("XP: 0/50"));
		Assert.Equal(5, Object.FindObjectsOfType<HeroPopupAttribute>().Length);
		Assert.Equal(4, Object.FindObjectsOfType<HeroPopupSlot>().Length);
		Run("tap Attack/Hint", "frames 3");
		Assert.True(Shown("Attack. Each point adds 1%"));
		// Equip toggles: the first tap equips the sword, the second unequips it, the third
		// re-equips it before the sale.
		Run("wait 1", "tap Weapon", "wait 2", "tap Equip", "wait 1");
		Assert.Same(sword, Data.Player.GetEquippedItem(PlayerItemSlot.Weapon));
		Run("tap Equip", "wait 1");
		Assert.Null(Data.Player.GetEquippedItem(PlayerItemSlot.Weapon));
		// Answering No keeps the item; the second Sell asks again, and Yes removes it from the
		// items and the weapon slot and pays half its cost.
		Run("tap Equip", "wait 1", "tap Sell", "wait 1", "tap No", "wait 1");
		Assert.Single(Data.Player.Items);
		Run("tap Sell", "wait 1");
		Assert.True(Shown("Sell this item?"));
		Run("tap Yes", "wait 1");
		Assert.Empty(Data.Player.Items);
		Assert.Null(Data.Player.GetEquippedItem(PlayerItemSlot.Weapon));
		Assert.Equal(sword.cost / 2, Data.Player.Gold);
		Run("tap Ok", "wait 1");
		Assert.True(Shown("Attack: 1"));
		NoErrors();
	}

	[Fact]
	public void ArmyScreenMovesUnitsWithinTheStarCap()
	{
		// the archers join at 7 and stand in the second slot; the army screen takes them out and puts them back
		JoinPeasants();
		// Opening node 7 lets the archers join, and they stand in the second army slot.
		SaveBeyondWolves("4", "5", "7");
		LeaveMap();
		Continue();
		Walk("7");
		ReadChat();
		Run("tap Ok", "wait 1");
		Run("tap HeroButton", "wait 2", "tap Army", "wait 2");
		// Tapping a filled slot empties it; tapping Unit2 from the list puts the archers back.
		TapAt("ArmyPopup(Clone)/Slot2");
		Assert.Null(Data.Player.GetEquippedArmy(1));
		TapAt("ArmyPopup(Clone)/Unit2");
		Assert.Equal("Archer", Data.Player.GetEquippedArmy(1).Creature.className);
		TapAt("ArmyPopup(Clone)/Ok");

		foreach (var unit in new[] { "Scout", "Healer", "Footman", "Paladin", "Golem" })
		{
			Data.Player.AddCreatures(CreatureMetadata.Find(unit), 1);
		}
		Run("tap HeroButton", "wait 2", "tap Army", "wait 2");
		Assert.True(Shown("Tap a unit to remove it"));
		// With the five added units owned and peasants and archers equipped, 10 of the 15-star cap
		// is used.
		Assert.True(Shown("10/15"));
		TapAt("ArmyPopup(Clone)/Slot1");
		Assert.True(Shown("Tap a free slot"));
		// Peasants out of slot 1 and the Paladin in raise the total from 10 to 13 and mark the
		// organizeArmy tutorial done.
		TapAt("ArmyPopup(Clone)/Unit6");
		Assert.Equal("Paladin", Data.Player.GetEquippedArmy(0).Creature.className);
		Assert.Contains("organizeArmy", Data.Progress.completedTutorials);
		Assert.True(Shown("13/15"));

		TapAt("ArmyPopup(Clone)/Slot2");
		TapAt("ArmyPopup(Clone)/Unit7");
		// Unit7 would go past the cap, so an InfoPopup refuses it and the second slot stays empty.
		Assert.True(Shown("Too many stars"));
		Assert.Null(Data.Player.GetEquippedArmy(1));
		TapAt("InfoPopup(Clone)/Ok");
		TapAt("ArmyPopup(Clone)/Unit1/ArmyUnit(Clone)/Help");
		Assert.Equal("Peasant", Object.FindObjectOfType<UnitInfoShortPopup>().creature.className);
		TapAt("UnitInfoShortPopup(Clone)/Ok");
		TapAt("ArmyPopup(Clone)/Ok");
		var stored = GlobalSingletonBehaviour<SaveManager>.current.Load(SaveManager.MakeSlotName(Save.Id, 0));
		// The stored selectedArmy keeps -1 for the emptied second slot.
		Assert.Equal(-1, stored.Dictionary("player").List("selectedArmy").Int(1));
		NoErrors();
	}

	[Fact]
	public void AchievementsAreKeptAndInitializeReportsWhatSteamLacks()
	{
		JoinPeasants();
		var record = GlobalSingletonBehaviour<SaveManager>.current.Load(Achievements.Id);
		Assert.Equal("first_follower", record.Dictionary(0).String("id"));
		Assert.Contains(SteamStandIn.StoredAchievements, a => a.Key == "first_follower" && a.Value);

		Achievements.Current.AddAchievement("chest", 1f);
		Achievements.Current.Save();
		Assert.DoesNotContain(SteamStandIn.StoredAchievements, a => a.Key == "chest");
		Restart();
		Run("wait 3");
		Assert.Contains(SteamStandIn.StoredAchievements, a => a.Key == "chest" && a.Value);
	}
}
