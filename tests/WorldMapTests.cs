// Issue 7: the world map opens with the save's state, the hero walks the roads and fires the nodes' events, the
// battle round trip, the settings popup and the HUD, and progress that survives leaving the map.
using System.Linq;
using System.Reflection;
using GameData;
using RalteNex;
using UnityEngine;
using Xunit;

/// <summary>Runs the game from the main menu to the map and reads what the map and the save hold.</summary>
public abstract class WorldMapTest : GameTest
{
	/// <summary>Ends the program and launches it again at the main menu on the same data folder.</summary>
	protected void Restart()
	{
		EngineHost.Shutdown();
		var host = new GameHost(DataFolder);
		FreshStart();
		host.Start("mainmenu", Output);
	}

	protected static Save Data
	{
		get { return Save.Current; }
	}

	protected static WorldMap Map
	{
		get { return WorldMap.current; }
	}

	protected static Node HeroNode
	{
		get { return Map.hero.node; }
	}

	protected static bool Shown(string text)
	{
		return GameHost.Texts().Any(t => t.Value.Contains(text));
	}

	/// <summary>Main menu: start, the first difficulty, the opening comics; then the map: its intro chat and the
	/// start node's signpost after it.</summary>
	protected void NewGame()
	{
		Start("mainmenu");
		Run("tap Start", "wait 1", "tap Easy");
		for (var i = 0; i < 60 && Application.loadedLevelName != WorldMap.sceneName; i++)
		{
			Run("wait 1", "tap 512 384");
		}
		Assert.Equal(WorldMap.sceneName, Application.loadedLevelName);
		ReadChat();
		Assert.True(Shown("East: the village."));
		Run("tap OK", "wait 1");
	}

	/// <summary>Main menu: start, the first slot (a saved game): the map.</summary>
	protected void Continue()
	{
		Start("mainmenu");
		Run("tap Start", "wait 1", "tap Slot1", "wait 3");
		Assert.Equal(WorldMap.sceneName, Application.loadedLevelName);
	}

	/// <summary>Back to the main menu through the map's settings popup.</summary>
	protected void LeaveMap()
	{
		Run("tap SettingsButton", "wait 1", "tap MainMenu", "wait 2");
		Assert.Equal("mainmenu", Application.loadedLevelName);
	}

	/// <summary>Reads the chat that opens (within 3 s): a tap a second until it closes.</summary>
	protected void ReadChat()
	{
		EngineHost.RunUntil(() => Object.FindObjectOfType<Chat>() != null, 90);
		Assert.NotNull(Object.FindObjectOfType<Chat>());
		for (var i = 0; i < 30 && Object.FindObjectOfType<Chat>() != null; i++)
		{
			Run("wait 1", "tap 512 384");
		}
		Run("wait 1");
	}

	protected void Walk(string node)
	{
		Run("tap " + node, "wait 3");
	}

	/// <summary>New game, then to node 1_1 where the peasants join (chat, reward).</summary>
	protected void JoinPeasants()
	{
		NewGame();
		Walk("1_1");
		ReadChat();
		Run("tap Ok", "wait 1");
	}

	/// <summary>Stores the wolves beaten and the nodes given enabled (a win opens 4, 5, 7 and 8), as a later save holds.</summary>
	protected static void SaveBeyondWolves(params string[] enabled)
	{
		var nodes = Data.WorldMap.data.DictionaryW("nodes");
		nodes.DictionaryW("2").DictionaryW("events").DictionaryW("Wolves")["enabled"] = false;
		foreach (var node in enabled)
		{
			nodes.DictionaryW(node)["enabled"] = true;
		}
		Data.Store();
	}
}

public class WorldMapTests : WorldMapTest
{
	[Fact]
	public void MapOpensWithTheSavedStateAndLevelsUpOnEnoughXP()
	{
		NewGame();
		Assert.Equal("1", HeroNode.name);
		Assert.Equal(new[] { "1", "1_1", "2", "3" }, new[] { "1", "1_1", "2", "3", "4", "5", "6" }.Where(n => Map.FindNode(n).isActive));
		Assert.True(Map.FindNode("2").roads[Map.FindNode("3")].isVisible);
		Assert.False(Map.FindNode("3").roads[Map.FindNode("4")].isVisible);
		Assert.Equal("Signpost", Map.FindNode("1").currentEvent.name);
		Assert.True(Map.FindEvent("2", "Wolves").isVisible);
		Assert.False(Map.FindEvent("3", "Den").isVisible);
		Assert.True(Map.FindScript("1_1", "TutorialArrow").isEnabled);

		Data.Player.AddXP(60);
		Data.Store();
		LeaveMap();
		Continue();
		Assert.Equal("1", HeroNode.name);
		Assert.True(Shown("Endurance"));
		Run("tap Ability2", "wait 1");
		Assert.Equal(2, Data.Player.Level);
		Assert.Equal(1, Data.Player.AttributeLevels[PlayerAttribute.Endurance]);
		Assert.Equal("2", GameObject.Find("HUD/XPBar/Level").GetComponent<TextMesh>().text);
		NoErrors();
	}

	[Fact]
	public void TappingANodeWalksTheRoadsAndFiresItsEvents()
	{
		NewGame();
		Walk("1");
		Assert.True(Shown("East: the village."));
		Run("tap OK", "wait 1");
		Walk("4");
		Assert.Equal("1", HeroNode.name);
		Walk("2");
		Assert.Equal("1_1", HeroNode.name);
		Assert.True(Shown("Sir knight!"));
		ReadChat();
		Run("tap Ok", "wait 1");
		Walk("3");
		Assert.Equal("2", HeroNode.name);
		Assert.True(Shown("Wolves ahead!"));
		NoErrors();
	}

	[Fact]
	public void PathLeadsOnlyOverEnabledNodes()
	{
		JoinPeasants();
		SaveBeyondWolves("6");
		LeaveMap();
		Continue();
		Walk("6");
		Assert.Equal("1_1", HeroNode.name);
		Map.FindNode("4").isEnabled = true;
		Walk("6");
		Assert.Equal("6", HeroNode.name);
	}

	[Fact]
	public void CustomEventsRunTheirStoryHandlers()
	{
		NewGame();
		Walk("1_1");
		ReadChat();
		Assert.True(Shown("Peasants join your army!"));
		Assert.Equal("7", GameObject.Find("RewardPopup(Clone)/ImageText/Count").GetComponent<TextMesh>().text);
		Run("tap Ok", "wait 1");
		Assert.Equal(7, Data.Player.AvailableArmy.Single(a => a.Creature.className == "Peasant").Count);
		Assert.True(Map.FindScript("2", "TutorialArrow").isEnabled);
		Assert.Contains(Achievements.Current.data, a => a.id == "first_follower");

		SaveBeyondWolves("4", "6");
		LeaveMap();
		Continue();
		Walk("6");
		ReadChat();
		Assert.True(Shown("You found 500 gold!"));
		Assert.Equal(500, Data.Player.Gold);
		Run("tap Ok", "wait 1");
		ReadChat();
		Assert.True(Shown("Knowledge +1"));
		Run("tap Ok", "wait 1");
		Assert.Equal(1, Data.Player.AttributeBonuses[PlayerAttribute.Knowledge]);
		Assert.Null(Map.FindNode("6").currentEvent);
		NoErrors();
	}

	/// <summary>Runs the battle until the hero's unit may act (or the battle is over).</summary>
	static void PlayerTurn()
	{
		EngineHost.RunUntil(() => Application.loadedLevelName == WorldMap.sceneName || GameHost.Buttons().Any(b => b.name == "OK")
			|| Acting != null && Acting.player.side == PlayerSide.Player && GameHost.Buttons().Any(b => b.name == "Defend"), 3000);
	}

	static CreatureStack Acting
	{
		get { return (CreatureStack)typeof(BattleScene).GetField("currentStack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(BattleScene.current); }
	}

	/// <summary>Each turn: attack the nearest enemy, or defend when it is out of reach; OK at the end.</summary>
	void WinBattle()
	{
		for (var i = 0; i < 40 && Application.loadedLevelName != WorldMap.sceneName; i++)
		{
			PlayerTurn();
			if (GameHost.Buttons().Any(b => b.name == "OK"))
			{
				Run("wait 2");
				Assert.True(Shown("+" + BattleResult.xp + " XP"));
				Run("tap OK", "wait 2");
				continue;
			}
			var unit = Acting;
			var wolf = Object.FindObjectsOfType<CreatureStack>().Where(c => c.player.side == PlayerSide.Enemy && !c.isDead).OrderBy(c => (c.transform.position - unit.transform.position).sqrMagnitude).First();
			Run("tap " + wolf.tile.name, "wait 2");
			if (Acting == unit && GameHost.Buttons().Any(b => b.name == "Defend"))
			{
				Run("tap Defend", "wait 2");
			}
		}
	}

	/// <summary>From 1_1 into the wolves' battle (their chat first).</summary>
	void StartBattle()
	{
		Walk("2");
		Assert.True(Shown("Wolves ahead!"));
		ReadChat();
		Run("wait 2");
		Assert.Equal(WorldMapScene.Battle, Application.loadedLevelName);
	}

	[Fact]
	public void BattleEventStartsTheBattleAndItsOutcomeComesBackToTheMap()
	{
		JoinPeasants();
		StartBattle();
		Run("tap Ok", "wait 1");
		PlayerTurn();
		Run("tap Exit", "wait 2", "tap Yes", "wait 3");
		Assert.Equal(WorldMap.sceneName, Application.loadedLevelName);
		Assert.True(Shown("You left the battle too soon."));
		Run("tap OK", "wait 3");
		Assert.Equal("1_1", HeroNode.name);
		Assert.True(Map.FindEvent("2", "Wolves").isEnabled);

		// A later loss with kills, as the battle leaves it in the save: compensation, then a step back.
		LeaveMap();
		Data.WorldMap.data["heroNode"] = "2";
		Data.WorldMap.NotifyEvent("2", "Wolves", new ElementaryDictionary { { "win", false }, { "gold", 40 }, { "round", 3 } });
		Data.Store();
		Continue();
		Assert.True(Shown("Your scouts collected 40 gold"));
		Run("tap OK", "wait 3");
		Assert.Equal(40, Data.Player.Gold);
		Assert.Equal("1_1", HeroNode.name);

		StartBattle();
		WinBattle();
		Assert.Equal(WorldMap.sceneName, Application.loadedLevelName);
		ReadChat();
		Assert.True(Shown("You found 100 gold!"));
		Run("tap Ok", "wait 1");
		Assert.Equal(40 + BattleResult.gold + 100, Data.Player.Gold);
		Assert.Equal(BattleResult.xp, Data.Player.XP);
		Assert.Equal("2", HeroNode.name);
		Assert.False(Map.FindEvent("2", "Wolves").isEnabled);
		Assert.True(Map.FindNode("4").isActive && Map.FindNode("5").isActive);
		Assert.True(Map.FindEvent("3", "Den").isEnabled);
		NoErrors();
	}

	[Fact]
	public void ArchersJoinLearnThePowerShotAndWinTheRobbersBattle()
	{
		JoinPeasants();
		SaveBeyondWolves("4", "5", "7", "8");
		LeaveMap();
		Continue();
		// node 8 lies beyond the first screen: the map is dragged to bring it into view
		Assert.Contains("nothing to tap named 8", Run("tap 8"));
		Run("drag 900 300 100 300");
		Walk("8");
		Assert.Equal("7", HeroNode.name);
		ReadChat();
		Assert.True(Shown("Archers join your army!"));
		Run("tap Ok", "wait 1");
		Walk("8");
		ReadChat();
		Assert.True(Shown("Your archers learn the Power Shot!"));
		Run("tap Ok", "wait 3");
		Assert.True(Data.Variables.Data.Bool(Flags.ArcherSpecialEnabled, false));

		// mission3: the tutorial has the archers shoot the bandit with their special, then the battle is won
		Assert.Equal("mission3", Application.loadedLevelName);
		var message = Localization.GetMessage("Tutorial.Mission3.1");
		for (var i = 0; i < 10 && !Shown(message); i++)
		{
			EngineHost.RunUntil(() => Shown(message) || GameHost.Buttons().Any(b => b.name == "Ok" || b.name == "Defend"), 3000);
			Run(Shown(message) ? "wait 0.5" : GameHost.Buttons().Any(b => b.name == "Ok") ? "tap Ok" : "tap Defend", "wait 1");
		}
		Run("key S", "wait 1", "tap " + Object.FindObjectsOfType<CreatureStack>().Single(c => c.name == "Bandit").tile.name, "wait 2");
		WinBattle();
		Assert.Contains("BattleTutorial3", Data.Progress.completedTutorials);
		Assert.Equal(WorldMap.sceneName, Application.loadedLevelName);
		Assert.Equal("8", HeroNode.name);
		Assert.False(Map.FindEvent("8", "Robbers").isEnabled);
		NoErrors();
	}

	[Fact]
	public void SettingsPopupAndHudFollowTheSave()
	{
		NewGame();
		Data.Player.AddGold(120);
		Data.Player.AddXP(30);
		Assert.Equal("120", GameObject.Find("HUD/GoldBar/Gold").GetComponent<TextMesh>().text);
		Assert.Equal("30/50", GameObject.Find("HUD/XPBar/XP").GetComponent<TextMesh>().text);
		Run("tap SettingsButton", "wait 1", "tap Difficulty", "wait 1", "tap Hard", "wait 1", "tap Close", "wait 1");
		Assert.Equal(2, Data.Progress.difficulty);
		LeaveMap();
		NoErrors();
	}

	[Fact]
	public void ProgressIsStoredAfterEachEventAndSurvivesReopening()
	{
		JoinPeasants();
		var stored = GlobalSingletonBehaviour<SaveManager>.current.Load(SaveManager.MakeSlotName(Save.Id, 0));
		Assert.Equal("1_1", stored.Dictionary("worldMap").String("heroNode"));
		Assert.False(stored.Dictionary("worldMap").Dictionary("nodes").Dictionary("1_1").Dictionary("events").Dictionary("JoinPeasant").Bool("enabled", true));
		LeaveMap();
		Continue();
		Assert.Equal("1_1", HeroNode.name);
		Assert.Null(HeroNode.currentEvent);
		Assert.False(Shown("Sir knight!"));
		Assert.Equal(7, Data.Player.AvailableArmy.Single().Count);
		NoErrors();
	}
}
