// Scene builders for the battle missions (the engine's part: objects and the fields the scripts look up, blank
// art). A mission is a BattleSceneBuilder with its field of pregenerated tiles, the left army (the save's army
// slots and fixed stacks), the CPU's right army, the placeables, the BattleScene object, and the mission's
// tutorial or script. Places are given as (column, row) of the 11 x 7 field, column 0 on the left.
using System;
using UnityEngine;

public partial class GameHost
{
	static void RegisterBattleScenes()
	{
		BattleMission.Register("battle_test", m =>
		{
			m.Slots();
			m.Ally("Peasant", 10, 1, 3);
			m.Enemy("Wolf", 2, 9, 2);
			m.Enemy("Wolf", 2, 9, 4);
			m.Placeable<Obstacle>("Rock", 5, 3);
			m.Chest<Chest>(5, 1, 30);
			m.Chest<Loot>(2, 0, 20);
		});
		BattleMission.Register("mission1", m =>
		{
			m.Slots();
			m.Ally("Peasant", 7, 1, 3);
			var wolf = m.Enemy("Wolf", 3, 9, 3);
			m.Tutorial<BattleTutorial1>(t =>
			{
				t.peasantType = CreatureMetadata.Find("Peasant");
				t.wolf = wolf;
				t.wolfTarget = m.Tile(4, 3);
				t.peasantTarget = m.Tile(3, 3);
			});
		});
		BattleMission.Register("mission2", m =>
		{
			m.Slots();
			m.Ally("Archer", 5, 1, 3);
			var wolf = m.Enemy("Wolf", 3, 9, 3);
			m.Tutorial<BattleTutorial2>(t =>
			{
				t.archerType = CreatureMetadata.Find("Archer");
				t.message2Tile = m.Tile(6, 3);
				t.wolf = wolf;
				t.wolfTarget = m.Tile(5, 3);
			});
		});
		BattleMission.Register("mission3", m =>
		{
			m.Slots();
			m.Ally("Archer", 5, 1, 3);
			var peon = m.Enemy("Bandit", 4, 8, 3);
			m.Enemy("WulfLeader", 2, 9, 5);
			m.Tutorial<BattleTutorial3>(t =>
			{
				t.archerType = CreatureMetadata.Find("Archer");
				t.peon = peon;
			});
		});
		BattleMission.Register("mission4", m =>
		{
			m.Slots();
			m.Ally("Peasant", 10, 1, 3);
			m.Enemy("Bandit", 4, 9, 2);
			m.Enemy("ArcherBandit", 3, 9, 4);
			m.Tutorial<BattleTutorial4>(t => t.spell = Spell.Find("FireArrow"));
		});
		BattleMission.Register("mission3_9", m =>
		{
			m.Slots();
			m.Boss("Golem", 9, 3);
			m.Enemy("Necromancer", 2, 10, 1);
			m.Enemy("Pyro", 3, 8, 1);
			m.Enemy("Mage", 2, 10, 5);
			m.Enemy("Skeleton", 6, 8, 5);
			m.Enemy("Healer", 4, 10, 3);
			m.Placeable<Obstacle>("Rock", 5, 2);
			m.Script<Mission3_9Script>(s => s.onWin = "CompleteGame");
		});
		BattleMission.Register("mission5", m =>
		{
			m.Slots();
			m.Enemy("Bandit", 5, 9, 1);
			m.Enemy("ArcherBandit", 4, 10, 3);
			m.Enemy("Shaman", 2, 9, 5);
			m.Enemy("Witch", 2, 10, 5);
			m.Placeable<Obstacle>("Rock", 5, 4);
			m.Script<Mission5DemoScript>(s => s.onWin = "CompleteGame");
		});
		BattleMission.Register("mission_specials", m =>
		{
			m.Slots();
			m.Ally("Arbalester", 3, 0, 0);
			m.Ally("Shaman", 3, 1, 1);
			m.Ally("Druid", 3, 1, 2);
			m.Ally("Troll", 2, 1, 3);
			m.Ally("Mage", 2, 1, 4);
			m.Ally("Necromancer", 2, 1, 5);
			m.Ally("Healer", 5, 1, 6);
			m.Enemy("Pyro", 2, 7, 1);
			m.Enemy("Bandit", 4, 7, 3);
			m.Enemy("Skeleton", 6, 7, 5);
			m.Placeable<Obstacle>("Rock", 5, 6);
		});
		BattleMission.Register("mission_chat", m =>
		{
			m.Slots();
			m.Ally("Footman", 4, 1, 3);
			m.Enemy("Bandit", 5, 9, 2);
			m.Enemy("ArcherBandit", 3, 9, 4);
			m.Script<ChatTest>(s => s.onStart = "StartMission");
		});
		BattleMission.Register("mission_debug", m =>
		{
			m.Slots();
			m.Ally("Peasant", 10, 1, 3);
			m.Enemy("Wolf", 3, 9, 3);
			m.Script<BattleSceneDebugScript>(s => s.onStart = "TestWin");
		});
	}
}

/// <summary>One mission scene under construction: the builder, its field and armies, and where things stand.</summary>
public class BattleMission
{
	const int Columns = 11, Rows = 7;

	public BattleSceneBuilder builder;
	public Field field;

	public static void Register(string name, Action<BattleMission> setup)
	{
		EngineHost.RegisterScene(name, () => setup(new BattleMission()));
	}

	BattleMission()
	{
		Build.WorldAndUICameras();
		builder = Build.Add<BattleSceneBuilder>("Battle");
		builder.battleSceneObject = BattlePrefabs.BattleSceneObject();
		field = Build.Add<Field>("Field", builder.transform, f =>
		{
			f.columns = Columns;
			f.rows = Rows;
			f.tileWidth = 80f;
			f.tileHeight = 60f;
			f.tileThickness = 10f;
			f.newFlyoutDistance = 20f;
			f.newFlyoutHeight = 60f;
			f.indicatorYStep = 20f;
			f.tilePrototype = BattlePrefabs.Tile();
			f.pregenerated = true;
		}, 0f, 0f, BattleMapLayers.Tiles);
		field.Init(true);
		field.GenerateTilesForEditor(p => UnityEngine.Object.Instantiate(p));
		foreach (var tile in field.GetComponentsInChildren<FieldTile>())
		{
			tile.name = "Tile" + tile.tileX + "_" + tile.tileY;
		}
		builder.field = field;
		builder.leftArmy = Build.Obj("LeftArmy", builder.transform);
		builder.rightArmy = Build.Obj("RightArmy", builder.transform);
		builder.placeables = Build.Obj("Placeables", builder.transform).transform;
	}

	/// <summary>The tile at (column, row).</summary>
	public FieldTile Tile(int column, int row)
	{
		return field.transform.Find("Tile" + (column + row / 2) + "_" + row).GetComponent<FieldTile>();
	}

	GameObject Place(GameObject go, Transform parent, int column, int row)
	{
		go.transform.parent = parent;
		go.transform.position = field.GetPositionAtIndex(column + row / 2, row);
		return go;
	}

	/// <summary>The five places the save's army slots fill (slot 0 in the middle of the left edge).</summary>
	public void Slots()
	{
		var rows = new[] { 3, 2, 4, 1, 5 };
		for (var i = 0; i < rows.Length; i++)
		{
			Place(Build.Obj("Slot" + i), builder.leftArmy.transform, 0, rows[i]).AddComponent<CreatureStackPlayerSlot>().slotNumber = i;
		}
	}

	/// <summary>An instance of the creature's prefab at (column, row) of <paramref name="army"/>.</summary>
	GameObject Unit(string creature, GameObject army, int column, int row)
	{
		var go = Place((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Creatures/" + creature)), army.transform, column, row);
		go.name = creature;
		return go;
	}

	Creature Stack(string creature, int count, GameObject army, int column, int row)
	{
		var go = Unit(creature, army, column, row);
		go.AddComponent<CreatureStackBuilder>().count = count;
		return go.GetComponent<Creature>();
	}

	/// <summary>A fixed stack of the user's army.</summary>
	public Creature Ally(string creature, int count, int column, int row)
	{
		return Stack(creature, count, builder.leftArmy, column, row);
	}

	public Creature Enemy(string creature, int count, int column, int row)
	{
		return Stack(creature, count, builder.rightArmy, column, row);
	}

	/// <summary>A single unit of the CPU's army (a boss shows a boss mark and no health bar).</summary>
	public Creature Boss(string creature, int column, int row)
	{
		var go = Unit(creature, builder.rightArmy, column, row);
		go.AddComponent<SingleStackBuilder>();
		return go.GetComponent<Creature>();
	}

	public T Placeable<T>(string name, int column, int row) where T : Placeable
	{
		var go = Place(Build.Obj(name), builder.placeables, column, row);
		Build.Sprite("Sprite", go.transform, name.ToLowerInvariant());
		return go.AddComponent<T>();
	}

	public T Chest<T>(int column, int row, int gold) where T : Chest
	{
		var chest = Placeable<T>(typeof(T).Name, column, row);
		chest.sprite = chest.GetComponentInChildren<PPSprite>();
		chest.openedAnimation = chest.sprite.startSprite + "_opened";
		chest.visualHeight = 40f;
		chest.rewards = new[] { new BattleReward { gold = gold } };
		return chest;
	}

	public void Tutorial<T>(Action<T> init) where T : BattleTutorialLogic
	{
		var tutorial = builder.gameObject.AddComponent<T>();
		tutorial.className = typeof(T).Name;
		init(tutorial);
	}

	/// <summary>The mission's script (a Script subclass) and the BattleSceneScript that calls its handlers.</summary>
	public void Script<T>(Action<BattleSceneScript> init) where T : Script
	{
		var script = builder.gameObject.AddComponent<BattleSceneScript>();
		script.script = builder.gameObject.AddComponent<T>();
		init(script);
	}
}
