// Battle missions, user against CPU (issue 9): the battle's start, the user's moves, attacks, waits and defends,
// the CPU's turns, the end of a battle, help mode; then the rules they rest on (damage, ranged rules, pathing).
using System.Collections.Generic;
using System.Linq;
using RalteNex;
using UnityEngine;
using Xunit;

public abstract class BattleTest : GameTest
{
	/// <summary>The fresh save (slot 0 of this test's data folder) at normal difficulty with <paramref name="army"/> in its slots.</summary>
	protected static void NewSave(params (string creature, int count)[] army)
	{
		GameData.Save.Current.Progress.difficulty = 1;
		foreach (var (creature, count) in army)
		{
			GameData.Save.Current.Player.AddCreatures(CreatureMetadata.Find(creature), count);
		}
	}

	/// <summary>Starts a mission from the level list of the sound menu, as a player picks it.</summary>
	protected void FromLevelList(string mission)
	{
		Start("mainmenu_sound");
		var levels = GameHost.Buttons().Where(b => b.name == "Level").ToList();
		Run("tap Level " + (levels.FindIndex(b => b.Tag == mission) + 1), "wait 2");
		Assert.Equal(mission, Application.loadedLevelName);
	}

	/// <summary>Closes the info popups of the enemies met first until the first round starts.</summary>
	protected void CloseUnitInfos()
	{
		for (var i = 0; i < 8 && BattleScene.current.currentRound == 0; i++)
		{
			EngineHost.RunUntil(() => Shown("UnitInfoShortPopup(Clone)/Title") != null || BattleScene.current.currentRound > 0, 300);
			Run("wait 0.5", "tap Ok", "wait 0.5");
		}
	}

	protected static string Shown(string path)
	{
		return GameHost.Texts().Where(t => t.Key.EndsWith(path)).Select(t => t.Value).FirstOrDefault();
	}

	protected static T Get<T>(string field)
	{
		return (T)typeof(BattleScene).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(BattleScene.current);
	}

	protected static CreatureStack Current
	{
		get { return Get<CreatureStack>("currentStack"); }
	}

	protected static IEnumerable<CreatureStack> Stacks
	{
		get { return Object.FindObjectsOfType<CreatureStack>(); }
	}

	protected static CreatureStack Stack(string name, int n = 1)
	{
		return Stacks.Where(s => s.name == name).Skip(n - 1).First();
	}

	/// <summary>The tile at (column, row) of the mission's field.</summary>
	protected static FieldTile Tile(int column, int row)
	{
		return GameObject.Find("Tile" + (column + row / 2) + "_" + row).GetComponent<FieldTile>();
	}

	/// <summary>Lets the battle run until the user may act with <paramref name="name"/> (any stack when null).</summary>
	protected static CreatureStack UserTurn(string name = null, int frames = 1500)
	{
		Assert.True(EngineHost.RunUntil(() => BattleScene.current.currentRound > 0 && UserReady && (name == null || Current.name == name), frames), "no turn of " + name);
		return Current;
	}

	/// <summary>Kills <paramref name="stack"/> with raw damage; <paramref name="sequence"/> watches its death (none: it dies at once).</summary>
	protected static void Kill(CreatureStack stack, AnimationSequence sequence)
	{
		stack.TakeActionDamage(null, null, new ActionDamage { minValue = 10000, maxValue = 10000, type = ActionDamageType.Raw }, 1f, sequence);
	}

	/// <summary>Puts <paramref name="stack"/> on <paramref name="tile"/> (as a move would end).</summary>
	protected static void Place(CreatureStack stack, FieldTile tile)
	{
		tile.AttachStack(stack);
		tile.field.AssignStackToTile(stack, tile);
	}

	/// <summary>Puts the current stack on <paramref name="tile"/>; help mode on and off lets the battle see it there.</summary>
	protected void PlaceCurrent(FieldTile tile)
	{
		Place(Current, tile);
		Run("tap Help", "wait 0.3", "tap Help", "wait 0.5");
	}

	protected static bool UserReady
	{
		get { return Current != null && Current.player.side == PlayerSide.Player && Current.tile.accent == FieldTileAccent.Selected && GameHost.Buttons().Any(b => b.name == "Defend"); }
	}

	protected static bool Adjacent(CreatureStack a, CreatureStack b)
	{
		return BattleScene.current.GetDistance(a.tile.index, b.tile.index, true) == 1;
	}

	/// <summary>Lets the battle run, the user's stacks defending, until <paramref name="until"/> holds.</summary>
	protected void DefendUntil(System.Func<bool> until, int frames = 3000)
	{
		for (var frame = 0; frame < frames && !until(); frame++)
		{
			if (UserReady)
			{
				Run("key Space");
			}
			EngineHost.Step();
		}
		Assert.True(until());
	}

	/// <summary>Lets the other user stacks defend until it is <paramref name="name"/>'s turn.</summary>
	protected CreatureStack DefendUntil(string name)
	{
		for (var stack = UserTurn(); stack.name != name; stack = UserTurn())
		{
			Run("key Space");
		}
		return Current;
	}
}

public class BattleTests : BattleTest
{
	[Fact]
	public void BattleStartsWithArmiesNewEnemiesInfoAndRoundAfterRound()
	{
		NewSave(("Archer", 5));
		FromLevelList("mission5");
		var titles = new List<string>();
		for (var i = 0; i < 4; i++)
		{
			EngineHost.RunUntil(() => Shown("UnitInfoShortPopup(Clone)/Title") != null, 300);
			titles.Add(Shown("UnitInfoShortPopup(Clone)/Title"));
			Run("wait 0.5", "tap Ok", "wait 0.5");
		}
		Assert.Equal(new[] { "Bandit", "Bandit Archer", "Shaman", "Witch" }, titles);
		Assert.Equal(new[] { "Bandit", "ArcherBandit", "Shaman", "Witch" }, GameData.SaveManager.current.Load("Save_0").Dictionary("progress").List("encounteredCreatures").Select(e => e.String()));
		Assert.Equal(Tile(0, 3), Stack("Archer").tile);
		Assert.Equal(Tile(10, 5), Stack("Witch").tile);

		UserTurn("Archer");
		EngineHost.TouchDown(new Vector2(512f, 740f));
		EngineHost.Run(2);
		Assert.Equal("1", Shown("Archer/StackIndication(Clone)/Order"));
		// the quicker enemies have acted this round
		Assert.Equal(4, GameHost.Texts().Count(t => t.Key.EndsWith("/Order") && t.Value == "-"));
		EngineHost.TouchUp(new Vector2(512f, 740f));
		EngineHost.Run(2);
		Assert.Null(Shown("/Order"));
		for (var round = 1; round <= 3; round++)
		{
			UserTurn("Archer");
			Assert.Equal(round, BattleScene.current.currentRound);
			Run("key Space", "wait 1");
		}
		NoErrors();
	}

	/// <summary>Taps <paramref name="tap"/> and runs until the turn of <paramref name="stack"/> is over (at most 4 s), noting each tile it stands on.</summary>
	List<FieldTile> Walk(CreatureStack stack, FieldTile tap)
	{
		var path = new List<FieldTile> { stack.tile };
		Run("tap " + tap.name);
		EngineHost.RunUntil(() =>
		{
			if (stack.tile != path[path.Count - 1])
			{
				path.Add(stack.tile);
			}
			return Current != stack;
		}, 120);
		return path;
	}

	static void Stepwise(List<FieldTile> path)
	{
		for (var i = 1; i < path.Count; i++)
		{
			Assert.Equal(1, BattleScene.current.GetDistance(path[i - 1].index, path[i].index, true));
		}
	}

	[Fact]
	public void UserMovesAttacksWithRetaliationWaitsAndDefends()
	{
		NewSave(("Archer", 5));
		Start("battle_test");
		CloseUnitInfos();
		var archer = UserTurn("Archer");
		Run("key W", "wait 1");
		Assert.True(archer.isWaiting);

		// the peasants go first now: they walk up to the nearest wolf and strike, and the wolves strike back
		var peasant = UserTurn();
		Assert.Equal("Peasant", peasant.name);
		var wolf = Stacks.Where(s => s.player.side == PlayerSide.Enemy).OrderBy(s => BattleScene.current.GetDistance(s.tile.index, peasant.tile.index, true)).First();
		var wolfLife = wolf.totalHitPoints;
		var path = Walk(peasant, wolf.tile);
		Assert.True(path.Count >= 2);
		Stepwise(path);
		Assert.Equal(1, BattleScene.current.GetDistance(peasant.tile.index, wolf.tile.index, true));
		Assert.True(wolf.totalHitPoints < wolfLife);
		Assert.True(peasant.totalHitPoints < 60);

		// the waiting archers act later in the same round, and defend until their next turn
		Assert.Same(archer, UserTurn());
		Assert.Equal(1, BattleScene.current.currentRound);
		Run("tap Defend", "wait 1");
		Assert.Contains(archer.effects, e => e.id == DefenseEffect.Id);
		Assert.Same(archer, UserTurn("Archer"));
		Assert.Equal(2, BattleScene.current.currentRound);
		Assert.DoesNotContain(archer.effects, e => e.id == DefenseEffect.Id);

		// a move to the farthest tile of the archers' reach
		var target = Object.FindObjectsOfType<FieldTile>().Where(t => t.accent == FieldTileAccent.Move || t.accent == FieldTileAccent.MoveLast)
			.OrderBy(t => BattleScene.current.GetDistance(t.index, archer.tile.index)).Last();
		path = Walk(archer, target);
		Stepwise(path);
		Assert.Equal(4, path.Count);
		Assert.Same(target, archer.tile);
		NoErrors();
	}

	[Fact]
	public void UserShootsWithRangeHalfDamageProximityAndMisses()
	{
		NewSave(("Archer", 5));
		Start("mission4");
		CloseUnitInfos();
		var archer = UserTurn("Archer");
		var shot = (ActionRangedMiss)archer.creature.defaultAction;
		var shooter = Stack("ArcherBandit");
		var life = shooter.totalHitPoints;
		shot.missChance = 1f;
		Run("tap " + shooter.tile.name, "frames 10");
		Assert.NotNull(GameObject.Find("MissIndicator(Clone)"));
		Assert.Equal(life, shooter.totalHitPoints);

		// beyond the accurate range of 5 tiles a shot deals half damage: 5 archers x 2-3 / 2
		DefendUntil("Archer");
		Assert.True(BattleScene.current.GetDistance(archer.tile.index, shooter.tile.index, true) > 5);
		Assert.Equal(FieldTileAccent.EnemyHalf, shooter.tile.accent);
		shot.missChance = 0f;
		Run("tap " + shooter.tile.name, "frames 10");
		var damage = int.Parse(Shown("DamageIndicator(Clone)/Label"));
		Assert.InRange(damage, 5, 7);
		Assert.Equal(life - damage, shooter.totalHitPoints);

		// with an enemy next to them the archers only hit their neighbours, at half damage and never miss
		for (var i = 0; i < 6 && !Stacks.Any(s => s.player.side == PlayerSide.Enemy && !s.isDead && Adjacent(s, archer)); i++)
		{
			Run("key Space");
			DefendUntil("Archer");
		}
		var accents = Object.FindObjectsOfType<FieldTile>().Where(t => t.accent == FieldTileAccent.Enemy || t.accent == FieldTileAccent.EnemyHalf).ToList();
		Assert.NotEmpty(accents);
		Assert.All(accents, t => { Assert.Equal(FieldTileAccent.EnemyHalf, t.accent); Assert.True(Adjacent(t.creature, archer)); });
		shot.missChance = 1f;
		var neighbour = accents[0].creature;
		life = neighbour.totalHitPoints;
		Run("tap " + neighbour.tile.name, "frames 10");
		Assert.True(neighbour.totalHitPoints < life);
		NoErrors();
	}

	[Fact]
	public void CpuMovesAttacksWaitsAndDefends()
	{
		NewSave(("Footman", 5));
		Start("mission3_9");
		CloseUnitInfos();
		var footman = Stack("Footman");
		var life = footman.totalHitPoints;
		// one of the two necromancers falls: the CPU's healers raise him again
		var necromancer = Stack("Necromancer");
		necromancer.TakeActionDamage(null, null, new ActionDamage { minValue = 25, maxValue = 25, type = ActionDamageType.Raw }, 1f, AnimationSequence.Acquire());
		Assert.Equal(1, necromancer.count);
		var actions = new HashSet<(string, BattleScenePlayerAction)>();
		for (var frame = 0; frame < 3000 && BattleScene.current.currentRound < 3; frame++)
		{
			if (Current.player.side == PlayerSide.Player && GameHost.Buttons().Any(b => b.name == "Defend"))
			{
				Run("key Space");
			}
			EngineHost.Step();
			if (Current.player.side == PlayerSide.Enemy)
			{
				actions.Add((Current.name, Get<BattleScenePlayerAction>("playerAction")));
			}
		}
		Assert.Contains(("Skeleton", BattleScenePlayerAction.Move), actions);
		Assert.Contains(("Necromancer", BattleScenePlayerAction.Action), actions);
		// the golem can't move: it waits, and when its turn comes again it defends
		Assert.Contains(("Golem", BattleScenePlayerAction.Wait), actions);
		Assert.Contains(("Golem", BattleScenePlayerAction.Defend), actions);
		Assert.Contains(Stack("Golem").effects, e => e.id == DefenseEffect.Id);
		Assert.True(footman.totalHitPoints < life);
		Assert.Contains(("Healer", BattleScenePlayerAction.Action), actions);
		Assert.Equal(2, necromancer.count);
		NoErrors();
	}

	/// <summary>Starts <paramref name="mission"/> from the world map as its battle event does.</summary>
	void FromWorldMap(string mission)
	{
		Start("worldmap");
		BattleScene.missionNode = "2";
		BattleScene.missionEvent = "Wolves";
		BattleScene.StartBattle(mission);
		Run("wait 2");
		CloseUnitInfos();
	}

	static ElementaryType Notification()
	{
		return GameData.SaveManager.current.Load("Save_0").Dictionary("worldMap").Dictionary("nodes").Dictionary("2").Dictionary("events").Dictionary("Wolves").List("notifications")[0];
	}

	[Fact]
	public void LossEndsTheBattleAsALoss()
	{
		NewSave(("Peasant", 2));
		FromWorldMap("mission3_9");
		while (BattleScene.current.currentRound < 6 && Shown("BattleEndPopup/Title") == null)
		{
			EngineHost.RunUntil(() => Shown("BattleEndPopup/Title") != null || Current != null && Current.player.side == PlayerSide.Player && GameHost.Buttons().Any(b => b.name == "Defend"), 900);
			Run("key Space");
		}
		Run("wait 3");
		Assert.Equal("Defeat", Shown("BattleEndPopup/Title"));
		Assert.False(Notification().Bool("win"));
		Assert.Equal(BattleResult.xp, GameData.Save.Current.Player.XP);
		Assert.Equal(0, GameData.Save.Current.Player.Gold);
		Run("tap OK", "wait 2");
		Assert.Equal("worldmap", Application.loadedLevelName);
		NoErrors();
	}

	[Fact]
	public void HelpModeAndFullUnitInfo()
	{
		NewSave(("Archer", 5));
		Start("battle_test");
		CloseUnitInfos();
		UserTurn("Archer");
		Run("tap Help", "wait 0.5");
		Assert.Equal(3, GameHost.Buttons().Count(b => b.name == "HelpIcon")); // no rage without spells
		Run("tap HelpIcon 2", "wait 1");
		Assert.Equal("Wait", Shown("InfoPopup(Clone)/Title"));
		Run("tap Ok", "wait 1");
		Assert.Null(Shown("InfoPopup(Clone)/Title"));
		Assert.DoesNotContain(GameHost.Buttons(), b => b.name == "HelpIcon");

		// in help mode each stack has a help button that opens its full info
		Run("tap Help", "wait 0.5");
		var wolf = Stack("Wolf");
		Run("tap " + wolf.name + "/StackIndication(Clone)/Help/HelpButton", "wait 1");
		Assert.Equal("Wolf", Shown("UnitInfoFullPopup(Clone)/Title"));
		Assert.Equal("2-4", Shown("UnitInfoFullPopup(Clone)/Damage"));
		Assert.Equal("13", Shown("UnitInfoFullPopup(Clone)/Initiative"));
		Run("tap InitiativeHint", "wait 1");
		Assert.Equal(RalteNex.Localization.GetMessage("UnitInfo.Initiative"), Shown("BattleTooltip(Clone)/Text").Replace("\n", " "));
		Run("tap Ok", "wait 1");
		Assert.Null(Shown("UnitInfoFullPopup(Clone)/Title"));

		// the right mouse button on a stack opens it too
		var archer = Stack("Archer");
		var point = (Vector2)Camera.main.WorldToScreenPoint(archer.indication.helpButton.transform.position + new Vector3(0f, 40f, 0f));
		EngineHost.MouseMove(point);
		EngineHost.MouseDown(point, 1);
		EngineHost.Run(2);
		EngineHost.MouseUp(point, 1);
		Run("wait 1");
		Assert.Equal("Archer", Shown("UnitInfoFullPopup(Clone)/Title"));
		NoErrors();
	}

	static ActionDamage Damage(int min, int max, ActionDamageType type)
	{
		return new ActionDamage { minValue = min, maxValue = max, type = type };
	}

	[Fact]
	public void DamageIsCutByDefenseAndSpreadOverTheStack()
	{
		NewSave(("Paladin", 3), ("Archer", 5));
		Start("battle_test");
		CloseUnitInfos();
		UserTurn();
		var paladin = Stack("Paladin");
		var archer = Stack("Archer");
		// physical defense 30 cuts 30%, magical 20 cuts 20%, raw damage ignores defense; 10 attackers of 2-4
		var d = CreatureStack.CalculateDamageData(paladin, null, 10, null, Damage(2, 4, ActionDamageType.Physical), 1f);
		Assert.Equal((14f, 28f), (d.minValue, d.maxValue), new ToleranceComparer());
		d = CreatureStack.CalculateDamageData(paladin, null, 10, null, Damage(2, 4, ActionDamageType.Magical), 0.5f);
		Assert.Equal((8f, 16f), (d.minValue, d.maxValue), new ToleranceComparer());
		d = CreatureStack.CalculateDamageData(paladin, null, 10, null, Damage(2, 4, ActionDamageType.Raw), 1f);
		Assert.Equal((20f, 40f), (d.minValue, d.maxValue), new ToleranceComparer());
		// defending adds 20: 50 cuts half; defense never cuts more than three quarters
		BattleScene.current.AddEffect(((BuffSpell)BattleScene.current.defenseSpell).effects[0], paladin, 1);
		d = CreatureStack.CalculateDamageData(paladin, null, 10, null, Damage(2, 4, ActionDamageType.Physical), 1f);
		Assert.Equal((10f, 20f), (d.minValue, d.maxValue), new ToleranceComparer());
		paladin.creature.attributes.physicalDefense = 90;
		paladin.SetAttributesDirty();
		d = CreatureStack.CalculateDamageData(paladin, null, 10, null, Damage(2, 4, ActionDamageType.Physical), 1f);
		Assert.Equal((5f, 10f), (d.minValue, d.maxValue), new ToleranceComparer());

		// 5 archers of 8: 9 damage leaves 4 (3 full, 1 with 7); more than all kills the stack
		var sequence = AnimationSequence.Acquire();
		Assert.Equal(9, archer.TakeActionDamage(null, null, Damage(9, 9, ActionDamageType.Raw), 1f, sequence));
		Assert.Equal((4, 7), (archer.count, archer.hitPoints));
		Assert.Equal("4", Shown("Archer/StackIndication(Clone)/Count/Background/CountText"));
		var tile = archer.tile;
		Assert.Equal(31, archer.TakeActionDamage(null, null, Damage(100, 100, ActionDamageType.Raw), 1f, sequence));
		Assert.True(archer.isDead);
		Assert.Equal(0, archer.count);
		Assert.DoesNotContain(archer, archer.player.aliveArmy);
		Assert.Null(tile.creature);
		Assert.Contains(archer, tile.deadCreatures);
		Assert.True(tile.IsFreeFor(null));
		Run("wait 2");
		NoErrors();
	}

	class ToleranceComparer : IEqualityComparer<(float, float)>
	{
		public bool Equals((float, float) a, (float, float) b) { return System.Math.Abs(a.Item1 - b.Item1) < 0.01f && System.Math.Abs(a.Item2 - b.Item2) < 0.01f; }
		public int GetHashCode((float, float) a) { return 0; }
	}

	[Fact]
	public void RangedRulesRangeAccurateRangeAndProximity()
	{
		NewSave(("Arbalester", 5));
		Start("battle_test");
		CloseUnitInfos();
		UserTurn();
		var wolf = Stack("Wolf");
		var bolt = (ActionRanged)Stack("Arbalester").creature.defaultAction;
		Place(wolf, Tile(10, 1));
		Place(bolt.owner, Tile(1, 1));
		bolt.UpdateState();
		// the arbalesters reach 8 tiles at most, beyond their accurate range of 4 at half damage
		Assert.Equal(ActionTargetCheckInfo.None, bolt.CheckTarget(wolf.tile));
		Place(wolf, Tile(9, 1));
		Assert.Equal(ActionTargetCheckInfo.ActionHalf, bolt.CheckTarget(wolf.tile));

		// next to an enemy the arbalesters can't shoot at all
		Place(wolf, Tile(5, 1));
		Place(bolt.owner, Tile(6, 1));
		bolt.UpdateState();
		Assert.False(bolt.IsAvailable());
		NoErrors();
	}

	[Fact]
	public void PathsGoAroundStacksAndObstacles()
	{
		NewSave(("Scout", 5));
		Start("battle_test");
		CloseUnitInfos();
		var scout = UserTurn("Scout");
		var scene = BattleScene.current;
		Assert.Equal(Tile(0, 3), scout.tile);
		// the rock (column 5) and the peasants (column 1) stand on the straight way to column 6: 6 tiles, 8 around both
		var behindRock = Tile(6, 3);
		Assert.Equal(6, scene.GetDistance(scout.tile.index, behindRock.index, true));
		Assert.Equal(8, scene.GetDistance(scout.tile.index, behindRock.index, false));
		Assert.Equal(FieldTileAccent.None, behindRock.accent);
		Assert.Equal(FieldTileAccent.None, Tile(5, 3).accent);
		// right behind the peasants: 2 tiles straight, a walk of 3 around them
		var target = Tile(2, 3);
		Assert.Equal(FieldTileAccent.Move, target.accent);
		var path = Walk(scout, target);
		Assert.Equal(4, path.Count);
		Stepwise(path);
		Assert.DoesNotContain(Tile(1, 3), path);
		Assert.Same(scout, target.creature);
		Assert.Null(Tile(0, 3).creature);
		NoErrors();
	}

	[Fact]
	public void ImmovableCpuBossStrikesANeighbourInsteadOfWaiting()
	{
		NewSave(("Footman", 5));
		Start("mission3_9");
		CloseUnitInfos();
		var footman = UserTurn("Footman");
		var golem = Stack("Golem");
		Place(footman, Tile(8, 3));
		Run("key Space");
		var actions = new List<BattleScenePlayerAction>();
		EngineHost.RunUntil(() =>
		{
			if (Current == golem)
			{
				actions.Add(Get<BattleScenePlayerAction>("playerAction"));
			}
			return BattleScene.current.currentRound == 2 || footman.isDead;
		}, 1500);
		Assert.Contains(BattleScenePlayerAction.Action, actions);
		Assert.DoesNotContain(BattleScenePlayerAction.Wait, actions);
		Assert.DoesNotContain(BattleScenePlayerAction.Move, actions);
		Assert.Equal(Tile(9, 3), golem.tile);
		NoErrors();
	}

	[Fact]
	public void CpuOfShootersOnlyStaysDefensiveAgainstMeleeOutOfReach()
	{
		NewSave(("Footman", 5));
		Start("mission3_9");
		CloseUnitInfos();
		// left with its necromancers and mages, who can shoot the footmen that can't reach them yet
		foreach (var name in new[] { "Golem", "Pyro", "Skeleton", "Healer" })
		{
			Kill(Stack(name), AnimationSequence.Acquire());
		}
		System.Func<LogEntry, bool> decision = e => e.Message == "Offensive" || e.Message == "Defensive";
		AILogicState.debugAI = true;
		try
		{
			DefendUntil(() => EngineHost.Log.Any(decision));
		}
		finally
		{
			AILogicState.debugAI = false;
		}
		Assert.Equal("Defensive", EngineHost.Log.First(decision).Message);
	}
}
