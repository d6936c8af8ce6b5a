// Scene builder for the world map (the engine's part: objects and the fields the scripts look up, blank art).
// A map two screens wide, its left edge at world x 0 as the view measures it: the world camera draws the nodes,
// roads and hero (layer 0); a UI camera draws the HUD, the popups and the chat (UILayer). Nodes and their events,
// shop items and scripts carry the names the story handlers of WorldMapScript look up; the events reach those
// handlers by their onFire/onComplete/onBuy names.
//
//   1 (intro chat, then a signpost) - 1_1 (peasants join) - 2 (battle: wolves) - 3 (den) - 4 (market) - 6
//                                                                                3 - 5 (smith: a free item) - 7 - 8
// The battle blocks the way on until won; the win opens 4, 5, 7, 8 and the den's message; buying peasants at the
// market opens 6 (a treasure, then an altar). At 7 archers join; at 8, beyond the first screen (the map scrolls), a
// captive teaches them the power shot, then the robbers' battle (mission3).
using System;
using UnityEngine;

using static WorldMapPrefabs;

public partial class GameHost
{
	static void RegisterWorldMapScenes()
	{
		EngineHost.RegisterScene(WorldMap.sceneName, WorldMapScene.Create);
	}
}

public static class WorldMapScene
{
	/// <summary>The level the map's battle event starts (a mission of the battle scenes).</summary>
	public const string Battle = "battle_test";

	public static void Create()
	{
		var worldCamera = Build.WorldAndUICameras();

		var go = Build.Obj("WorldMap");
		var map = go.AddComponent<WorldMap>();
		var script = go.AddComponent<WorldMapScript>();
		script.attributeRewardsBundle = Build.Blank;
		var view = Build.Add<WorldMapView>("View", null, v =>
		{
			v.size = new Vector2(2048f, 768f);
			v.scrollSpeed = 600f;
			v.scrollRadius = 4f;
			v.worldCamera = worldCamera;
		}, 0f, 384f);
		var hero = Build.Sprite("Hero", null, "hero_idle").gameObject.AddComponent<WorldMapHero>();
		hero.map = view;
		hero.speed = 400f;
		hero.idleAnimation = "hero_idle";
		hero.walkAnimation = "hero_walk";

		// node positions are given from the first screen's centre
		var nodes = Build.Obj("Nodes", null, 512f);
		Node AddNode(string name, float x, float y, bool enabled)
		{
			var n = Build.Obj(name, nodes.transform, x, y);
			Build.SpriteOn<PPSprite>(n, null);
			n.AddComponent<PPButton>().TouchArea = new Rect(-40f, -40f, 80f, 80f);
			var node = n.AddComponent<Node>();
			node.startEnabled = enabled;
			return node;
		}
		T AddEvent<T>(Node node, string name, Action<T> init) where T : NodeEvent
		{
			return Build.Add<T>(name, node.transform, init);
		}
		void TutorialArrow(Node node)
		{
			Build.Add<TutorialVisualScript>("TutorialArrow", node.transform, s =>
			{
				s.startEnabled = false;
				s.visual = Build.Opacity("Visual", s.transform, 0f, null, 0f, 60f);
				Build.Sprite("Arrow", s.visual.transform, "tutorial_arrow", s.visual);
			});
		}
		var n1 = AddNode("1", -400f, -150f, true);
		var n1_1 = AddNode("1_1", -220f, -50f, true);
		var n2 = AddNode("2", -40f, 50f, true);
		var n3 = AddNode("3", 150f, 120f, true);
		var n4 = AddNode("4", 350f, 200f, false);
		var n5 = AddNode("5", 150f, -150f, false);
		var n6 = AddNode("6", 420f, -50f, false);
		var n7 = AddNode("7", 300f, -280f, false);
		var n8 = AddNode("8", 800f, -250f, false);
		n1.isStartNode = true;
		n1.connections = new[] { n1_1 };
		n1_1.connections = new[] { n2 };
		n2.connections = new[] { n3 };
		n3.connections = new[] { n4, n5 };
		n4.connections = new[] { n6 };
		n5.connections = new[] { n7 };
		n7.connections = new[] { n8 };

		AddEvent<CustomEvent>(n1, "Intro", e => e.onFire = "ChatIntro");
		AddEvent<MessageEvent>(n1, "Signpost", e =>
		{
			e.text = "East: the village. Beyond the wolves' den: the market and the smithy.";
			e.isPassable = true;
			e.stayEnabled = true;
		});
		TutorialArrow(n1_1);
		AddEvent<CustomEvent>(n1_1, "JoinPeasant", e => e.onFire = "JoinPeasant");
		TutorialArrow(n2);
		var den = AddEvent<MessageEvent>(n3, "Den", e =>
		{
			e.text = "The wolves' den lies empty. The road to the market is free.";
			e.startEnabled = false;
		});
		AddEvent<BattleEvent>(n2, "Wolves", e =>
		{
			e.levelName = Battle;
			e.isBlocking = true;
			e.onFire = "ChatFirstWolves";
			e.onComplete = "ChatS1Treasure";
			e.enableNodes = new[] { n4, n5, n7, n8 };
			e.enableEvents = new NodeEvent[] { den };
			e.battlePower = 20f;
		});
		AddShop(n4, "Market", s =>
		{
			Build.Add<CreatureShopItem>("Peasants", s, i =>
			{
				i.creature = CreatureMetadata.Find("Peasant");
				i.startAmount = 50;
				i.onBuy = "ArchersBought";
			});
			Build.Add<SpellShopItem>("FireArrow", s, i =>
			{
				i.spell = Spell.Find("FireArrow");
				i.cost = 100;
				i.startAmount = 1;
			});
			Build.Add<PlayerItemShopItem>("Sword", s, i =>
			{
				i.item = Item.Find("WeaponSandSword");
				i.startAmount = 1;
			});
			Build.Add<CreatureAbilityShopItem>("PeasantAbility", s, i =>
			{
				i.flagName = GameData.Flags.PeasantSpecialEnabled;
				i.creature = CreatureMetadata.Find("Peasant").creature;
				i.iconBundle = Build.Blank;
				i.iconSprite = "ability_peasant";
				i.cost = 150;
				i.startAmount = 1;
			});
		});
		AddShop(n5, "Smith", s => Build.Add<PlayerItemShopItem>("Hat", s, i =>
		{
			i.item = Item.Find("HelmStrawHat");
			i.startAmount = 1;
		}));
		AddEvent<CustomEvent>(n6, "Treasure", e => e.onFire = "ChatS3SmithTreasure");
		AddEvent<CustomEvent>(n6, "Altar", e => e.onFire = "ChatS3AltarKnowledgeInSnow");
		AddEvent<CustomEvent>(n7, "JoinArcher", e => e.onFire = "JoinArcher");
		AddEvent<CustomEvent>(n8, "ArcherSpecial", e => e.onFire = "ChatArcherSpecial");
		AddEvent<BattleEvent>(n8, "Robbers", e =>
		{
			e.levelName = "mission3";
			e.isBlocking = true;
			e.battlePower = 30f;
		});

		var hud = Build.Obj("HUD", null, 0f, 0f, 30f);
		hud.layer = Build.UILayer;
		map.heroMenuButton = Build.HudButton<PPSpriteButton>("HeroButton", hud.transform, -440f, 320f, 100f, 100f);
		map.heroMenuButton.gameObject.AddComponent<HeroIcon>().particle = Build.Add<ParticleReference>("Notify", map.heroMenuButton.transform);
		map.settingsMenuButton = Build.HudButton<PPSpriteButton>("SettingsButton", hud.transform, 440f, 320f, 100f, 100f);
		Build.Add<WorldMapGoldBar>("GoldBar", hud.transform, g => g.goldText = Build.TextMesh("Gold", g.transform), 200f, 330f);
		Build.Add<WorldMapXPBar>("XPBar", hud.transform, b =>
		{
			b.levelText = Build.TextMesh("Level", b.transform, "", null, -60f);
			b.xpText = Build.TextMesh("XP", b.transform);
			b.xpFill = Build.Sprite<PPCroppedSprite>("XPFill", b.transform, "xp_fill", null, null, 0f, -20f);
		}, -200f, 330f);

		map.objsBundle = Build.Blank;
		map.view = view;
		map.hero = hero;
		map.moveSpeedup = 3f;
		map.moveSpeedupNodeCount = 3;
		map.roadDotPrototype = WorldMarker("RoadDot");
		map.moveTargetPrototype = WorldMarker("MoveTarget");
		map.rewardPopupPrototype = RewardPopupPrefab();
		map.shopPopupPrototype = ShopPopupPrefab();
		map.heroPopupPrototype = HeroPopupPrefab();
		map.armyPopupPrototype = map.heroPopupPrototype.armyPopupPrototype;
		map.chatPrototype = ChatPrefab();
		map.infoPopupPrototype = InfoPopupPrefab();
		map.itemInfoPopupPrototype = ItemInfoPopupPrefab();
		map.unitInfoShortPopupPrototype = UnitInfoShortPopupPrefab();
		map.levelUpPopupPrototype = LevelUpPopupPrefab();
		map.tutorialMessagePrototype = TutorialMessagePrefab();

		var builder = go.AddComponent<WorldMapSceneBuilder>();
		builder.map = map;
		builder.script = script;
		builder.nodes = nodes.transform;
	}

	/// <summary>A shop event on a node: its accent and the shop items <paramref name="items"/> adds under it.</summary>
	static void AddShop(Node node, string name, Action<Transform> items)
	{
		Build.Add<ShopEvent>(name, node.transform, e =>
		{
			e.isPassable = true;
			e.accent = Build.Opacity("Accent", e.transform, 0f);
			Build.Sprite("Sign", e.accent.transform, "shop_accent", e.accent, null, 0f, 60f);
			items(e.transform);
		});
	}
}
