// Battle special actions, rage spells, effects, chests, death scripts, tutorials and mission scripts (issue 10).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleActionsTests : BattleTest
{
	static List<CreatureStack> Allies(CreatureStack stack)
	{
		return stack.player.aliveArmy.ToList();
	}

	static CreatureStack NearestEnemy(CreatureStack stack)
	{
		return Stacks.Where(s => s.player.side == PlayerSide.Enemy && !s.isDead).OrderBy(s => BattleScene.current.GetDistance(s.tile.index, stack.tile.index, true)).First();
	}

	static bool Has(CreatureStack stack, string effect)
	{
		return stack.effects != null && stack.effects.Any(e => e.id == effect);
	}

	/// <summary>Selects the special action with the special button, then taps <paramref name="target"/>.</summary>
	void Special(FieldTile target)
	{
		Run("tap Special", "wait 0.3");
		Assert.True(BattleScene.current.specialButton.isSelected);
		Run("tap " + target.name, "wait 2");
	}

	static FieldTile FreeTileNear(CreatureStack stack)
	{
		return Object.FindObjectsOfType<FieldTile>().First(t => t.IsFreeFor(null) && t.placeables.Count == 0 && BattleScene.current.GetDistance(t.index, stack.tile.index, true) == 1);
	}

	[Fact]
	public void SpecialActionsOfEachKindWithChargesAndCooldowns()
	{
		NewSave(("Peasant", 10), ("Scout", 5), ("Paladin", 3));
		foreach (var flag in GameData.Flags.Abilities)
		{
			GameData.Save.Current.Variables.Data[flag] = true;
		}
		Start("mission_specials");
		CloseUnitInfos();
		var used = new Dictionary<string, int>();
		bool cooledDown = false, chargedShot = false;
		for (var turn = 0; turn < 60 && (used.Count < 10 || !cooledDown || !chargedShot); turn++)
		{
			var stack = UserTurn();
			var special = stack.creature.specialActions.FirstOrDefault();
			var enemy = NearestEnemy(stack);
			if (special == null || used.ContainsKey(stack.name) || !special.IsAvailable() || special is ActionArea && !special.CanTarget(enemy.tile))
			{
				if (stack.name == "Shaman" && used.TryGetValue("Shaman", out var round))
				{
					// cooling down for 3 turns: the button shows the hourglass
					Assert.Equal(BattleScene.current.currentRound - round < 3, !special.IsAvailable());
					Assert.Equal(special.IsAvailable() ? 0f : 1f, BattleScene.current.specialButton.hourglass.opacity);
					cooledDown |= special.IsAvailable();
				}
				if (stack.name == "Arbalester" && ((ActionCharge)special).chargedAction.charge != null)
				{
					// the charged shot: 3 arbalesters x 12-16
					var life = enemy.totalHitPoints;
					Run("tap " + enemy.tile.name, "wait 2");
					Assert.InRange(life - enemy.totalHitPoints, 36 * 0.5f, 48);
					Assert.Null(((ActionCharge)special).chargedAction.charge);
					chargedShot = true;
					continue;
				}
				Run("key Space", "wait 0.5");
				continue;
			}
			used[stack.name] = BattleScene.current.currentRound;
			var enemyLife = enemy.totalHitPoints;
			switch (special)
			{
			case ActionChest _:
				var free = FreeTileNear(stack);
				Special(free);
				var chest = free.placeables.OfType<Chest>().Single();
				Assert.InRange(chest.rewards[0].gold, 5, 15);
				break;
			case ActionBuffAll _:
				Special(stack.tile);
				Assert.All(Allies(stack), a => Assert.True(Has(a, InspirationEffect.Id) && Has(a, AttackEffect.Id)));
				break;
			case ActionBuffRandom _:
				Special(stack.tile);
				Assert.Equal(2, Allies(stack).Count(a => Has(a, "Bark")));
				break;
			case ActionHeal _:
				var paladin = Stack("Paladin");
				paladin.TakeActionDamage(null, null, new ActionDamage { minValue = 50, maxValue = 50, type = ActionDamageType.Raw }, 1f, AnimationSequence.Acquire());
				Assert.Equal(2, paladin.count);
				Special(paladin.tile);
				Assert.Equal((3, 15), (paladin.count, paladin.hitPoints));
				break;
			case ActionArea _:
				Special(enemy.tile);
				Assert.True(enemy.totalHitPoints < enemyLife);
				Assert.True(Has(enemy, "Burn"));
				break;
			case ActionWaveSplash _:
				var neighbours = Stacks.Where(n => n.player == enemy.player && !n.isDead && Adjacent(n, enemy)).ToDictionary(n => n, n => n.totalHitPoints);
				Special(enemy.tile);
				Assert.True(enemy.totalHitPoints < enemyLife);
				Assert.All(neighbours, n => Assert.True(n.Key.totalHitPoints < n.Value));
				break;
			case ActionSpawn _:
				free = FreeTileNear(stack);
				Special(free);
				Assert.Equal("Skeleton", free.creature.name);
				Assert.True(free.creature.isSummoned);
				Assert.Equal(3, free.creature.count);
				Assert.Same(stack.player, free.creature.player);
				break;
			case ActionCharge charge:
				Special(stack.tile);
				Assert.NotNull(charge.chargedAction.charge);
				break;
			case ActionWave _:
				PlaceCurrent(FreeTileNear(enemy));
				Special(stack.tile);
				Assert.True(enemy.totalHitPoints < enemyLife);
				break;
			case ActionBuff _:
				// the peasants' fury: one use a battle; the turn stays theirs, one tile farther
				var points = stack.GetActionPoints();
				Special(stack.tile);
				Assert.True(Has(stack, BurstEffect.Id));
				Assert.Same(stack, UserTurn());
				Assert.Equal(points + 1, stack.GetActionPoints());
				Assert.Equal(0, special.GetChargesLeft());
				Assert.False(special.IsAvailable());
				break;
			}
		}
		Assert.Equal(new[] { "Arbalester", "Druid", "Healer", "Mage", "Necromancer", "Paladin", "Peasant", "Scout", "Shaman", "Troll" }, used.Keys.OrderBy(k => k));
		Assert.True(cooledDown && chargedShot);
		NoErrors();
	}

	/// <summary>Opens the rage popup and picks the <paramref name="n"/>-th spell.</summary>
	void Cast(int n, FieldTile target = null)
	{
		Run("tap Rage", "wait 1", "tap Spell " + n, "wait 1");
		if (target != null)
		{
			Run("tap " + target.name);
		}
		Run("wait 2");
	}

	[Fact]
	public void RageGrowsWithWoundsAndCastsEachKindOfSpellOncePerRound()
	{
		NewSave(("Paladin", 3), ("Footman", 5), ("Archer", 10));
		var hero = GameData.Save.Current.Player;
		hero.AttributeBonuses[GameData.PlayerAttribute.Spirit] = 5;
		var spells = new[] { "FireArrow", "Speed", "Armor", "Inspiration", "FireRain" };
		for (var i = 0; i < spells.Length; i++)
		{
			hero.Spells[i] = new GameData.PlayerSpell { Spell = Spell.Find(spells[i]) };
		}
		Start("mission3_9");
		CloseUnitInfos();
		var user = Object.FindObjectsOfType<Player>().Single(p => p.side == PlayerSide.Player);
		Assert.Equal((5, 20), (user.rage, user.maxRage));

		// round 1: a fire arrow, then the rage button stays off for the round
		var stack = UserTurn();
		var rage = user.rage;
		var golem = Stack("Golem");
		var life = golem.totalHitPoints;
		Cast(1, golem.tile);
		Assert.True(golem.totalHitPoints < life);
		Assert.Equal(life - golem.totalHitPoints, GameData.Save.Current.Progress.fireArrowDamageDealt);
		Assert.Equal(rage - 3, user.rage);
		Assert.False(BattleScene.current.rageButton.IsEnabled);
		Run("key Space");

		// round 2: the enemies' hits have raised the rage; speed lets a stack go 2 tiles farther this turn
		DefendUntilRound(2);
		stack = UserTurn();
		Assert.True(user.rage > rage - 3);
		Assert.Equal(user.rage.ToString(), Shown("Rage/RageCount"));
		var speed = stack.GetActionPoints();
		Cast(2, stack.tile);
		Assert.Equal(speed + 2, stack.GetActionPoints());
		Assert.Equal(1, GameData.Save.Current.Progress.speedUsed);
		Run("key Space");

		// round 3: armor, round 4: inspiration for all, round 5: fire rain on up to 3 enemies
		DefendUntilRound(3);
		stack = UserTurn();
		Cast(3, stack.tile);
		Assert.Contains(stack.effects, e => e.id == "Armor");
		Assert.Equal(1, GameData.Save.Current.Progress.armorUsed);
		Run("key Space");
		DefendUntilRound(4);
		UserTurn();
		Cast(4);
		Assert.All(user.aliveArmy, a => Assert.Contains(a.effects, e => e.id == InspirationEffect.Id));
		Assert.Equal(user.aliveArmy.Count, GameData.Save.Current.Progress.unitsInspired);
		Run("key Space");
		DefendUntilRound(5);
		UserTurn();
		var enemies = Stacks.Where(s => s.player.side == PlayerSide.Enemy && !s.isDead).ToDictionary(s => s, s => s.totalHitPoints);
		Cast(5);
		Assert.Equal(Mathf.Min(3, enemies.Count), enemies.Count(e => e.Key.totalHitPoints < e.Value));
		NoErrors();
	}

	void DefendUntilRound(int round)
	{
		while (BattleScene.current.currentRound < round)
		{
			UserTurn();
			if (BattleScene.current.currentRound < round)
			{
				Run("key Space");
			}
		}
	}

	static T Builder<T>(string prefab) where T : Component
	{
		return ((GameObject)Resources.Load(prefab)).GetComponent<T>();
	}

	[Fact]
	public void EffectsApplyStackTickAndExpire()
	{
		NewSave(("Footman", 5), ("Paladin", 3));
		var hero = GameData.Save.Current.Player;
		hero.AttributeBonuses[GameData.PlayerAttribute.Endurance] = 5;
		hero.AttributeBonuses[GameData.PlayerAttribute.Attack] = 10;
		hero.SetEquippedItem(GameData.PlayerItemSlot.Weapon, Item.Find("WeaponSandSword"));
		Start("battle_test");
		CloseUnitInfos();
		var paladin = UserTurn("Paladin");
		var footman = Stack("Footman");
		var scene = BattleScene.current;

		// the hero's attributes (+5 defense, +10% damage and the sword's +2%) for all, the sand sword's +20% for footmen only
		Assert.Equal((25, 1.32f), (footman.GetEffectiveAttributes().physicalDefense, footman.GetEffectiveAttributes().damageFactor), new Close());
		Assert.Equal((35, 1.12f), (paladin.GetEffectiveAttributes().physicalDefense, paladin.GetEffectiveAttributes().damageFactor), new Close());
		// on the paladins: fear twice (-3 initiative each), burn, a stun, and speed and burst for this turn
		scene.AddEffect(Builder<FearEffect>("Creatures/WulfLeader"), paladin, 1);
		scene.AddEffect(Builder<FearEffect>("Creatures/WulfLeader"), paladin, 1);
		Assert.Equal(5, paladin.GetEffectiveAttributes().initiative);
		scene.AddEffect(Builder<BurnEffect>("Creatures/Pyro"), paladin, 3);
		scene.AddEffect(Builder<StunEffect>("Creatures/Footman"), paladin, 1);
		scene.AddEffect(Builder<SpeedEffect>("Spells/Speed"), paladin, 1);
		scene.AddEffect(Builder<BurstEffect>("Creatures/Peasant"), paladin, 1);
		Assert.Equal(5 + 2 + 1, paladin.GetActionPoints());
		// a slowing speed effect takes points away; removing the effect drops all of its applications
		var slow = new GameObject("Slow").AddComponent<SpeedEffect>();
		slow.bonus = -3;
		var speed = scene.AddEffect(slow, paladin, 1);
		Assert.Equal(5 + 2 - 3 + 1, paladin.GetActionPoints());
		Assert.True(scene.RemoveEffect(speed));
		Assert.False(speed.isActive);
		Assert.Equal(5 + 1, paladin.GetActionPoints());
		scene.AddEffect(Builder<SpeedEffect>("Spells/Speed"), paladin, 1);
		Assert.Equal(17, paladin.GetEffectiveAttributes().physicalDefense);
		// on the footmen: a freeze and golem defense
		scene.AddEffect(Builder<FreezeEffect>("Creatures/Witch"), footman, 1);
		scene.AddEffect(Builder<GolemDefenseEffect>("Creatures/Golem"), footman, 1);
		Assert.Equal((37, 0, 3), (footman.GetEffectiveAttributes().physicalDefense, footman.GetEffectiveAttributes().magicalDefense, footman.GetEffectiveAttributes().speed));
		Run("key Space");
		Assert.False(Has(paladin, SpeedEffect.Id));

		// the frozen footmen can't move this turn; the freeze wears off when it ends
		Assert.Same(footman, UserTurn());
		Assert.Equal(0, footman.GetActionPoints());
		Assert.DoesNotContain(Object.FindObjectsOfType<FieldTile>(), t => t.accent == FieldTileAccent.Move);
		Run("key Space");
		Assert.False(Has(footman, FreezeEffect.Id));

		// round 2: the burn ticks as the paladins' turn starts (3 x 2-3, 20% off), then the stun makes them lose it
		var life = 0f;
		DefendUntil(() =>
		{
			if (Current == paladin && scene.currentRound == 2)
			{
				return true;
			}
			life = paladin.totalHitPoints;
			return false;
		});
		Assert.InRange(life - paladin.totalHitPoints, 4, 7);
		Assert.True(Has(paladin, StunEffect.Id));
		DefendUntil(() =>
		{
			Assert.NotEqual(FieldTileAccent.Selected, paladin.tile.accent);
			return Current != paladin;
		});
		Assert.False(Has(paladin, BurstEffect.Id));
		DefendUntil(() => scene.currentRound == 3);
		// skipped turns end as others do: fear has ticked twice now
		Assert.False(Has(paladin, FearEffect.Id) || Has(footman, "GolemDefense"));
		Assert.True(Has(paladin, "Burn"));
		Assert.Same(paladin, UserTurn("Paladin"));
		Assert.False(Has(paladin, StunEffect.Id));
		DefendUntil(() => scene.currentRound == 4);
		Assert.False(Has(paladin, "Burn"));
		Assert.Equal(11, paladin.GetEffectiveAttributes().initiative);
		NoErrors();
	}

	class Close : IEqualityComparer<(int, float)>
	{
		public bool Equals((int, float) a, (int, float) b) { return a.Item1 == b.Item1 && Mathf.Abs(a.Item2 - b.Item2) < 0.001f; }
		public int GetHashCode((int, float) a) { return a.Item1; }
	}

	[Fact]
	public void ChestsAndLootAddToTheBattleReward()
	{
		NewSave(("Scout", 5), ("Paladin", 8));
		Start("battle_test");
		CloseUnitInfos();
		// loot is picked up by walking onto it, a chest is opened from a tile next to it
		var scout = UserTurn("Scout");
		var loot = Tile(2, 0).placeables.OfType<Loot>().Single();
		Run("tap " + loot.tile.name, "wait 4");
		Assert.Same(Tile(2, 0), scout.tile);
		Assert.True(loot == null);
		Assert.Equal(20, Get<List<BattleReward>>("_rewards").Single().gold);
		var chest = Tile(5, 1).placeables.OfType<Chest>().Single();
		DefendUntil(() => Current == scout && scout.tile.accent == FieldTileAccent.Selected);
		Run("tap " + chest.tile.name, "wait 5");
		Assert.True(chest == null);
		Assert.Equal(1, GameData.Save.Current.Progress.chestsPicked);
		Assert.Equal(2, Get<List<BattleReward>>("_rewards").Count);
		Assert.Equal(50, Get<List<BattleReward>>("_rewards").Sum(r => r.gold));

		// the rewards come on top of the gold for the kills
		var wolves = Stacks.Where(s => s.player.side == PlayerSide.Enemy).ToList();
		while (EngineHost.RunUntil(() => UserReady || wolves.All(w => w.isDead), 900) && wolves.Any(w => !w.isDead))
		{
			PlaceCurrent(FreeTileNear(wolves.First(w => !w.isDead)));
			Run("tap " + wolves.First(w => !w.isDead).tile.name, "wait 2");
		}
		Run("wait 4");
		Assert.True(BattleResult.win);
		Assert.True(BattleResult.goldPlus > 50);
		Assert.Equal(BattleResult.goldPlus.ToString(), Shown("Reward/RewardText"));
		NoErrors();
	}

	[Fact]
	public void DeathScriptsDropLootRemoveBodiesAndRaiseSkeletonsWithoutAKiller()
	{
		NewSave(("Paladin", 12));
		Start("mission_specials");
		CloseUnitInfos();
		// a burn kills the necromancers: no killer; the body makes way for three skeletons, and the battle goes on
		var necromancer = Stack("Necromancer");
		var place = necromancer.tile;
		necromancer.TakeActionDamage(null, null, new ActionDamage { minValue = (int)necromancer.totalHitPoints - 1, maxValue = (int)necromancer.totalHitPoints - 1, type = ActionDamageType.Raw }, 1f, AnimationSequence.Acquire());
		BattleScene.current.AddEffect(Builder<BurnEffect>("Creatures/Pyro"), necromancer, 1);
		DefendUntil(() => necromancer.isDead);
		UserTurn();
		Assert.DoesNotContain(necromancer, place.deadCreatures ?? new List<CreatureStack>());
		Assert.Equal(("Skeleton", 3), (place.creature.name, place.creature.count));
		Assert.Same(necromancer.player, place.creature.player);

		var paladin = Stack("Paladin");
		foreach (var name in new[] { "Bandit", "Skeleton" })
		{
			DefendUntil(() => UserReady && Current == paladin);
			var enemy = Stacks.First(s => s.name == name && s.player.side == PlayerSide.Enemy);
			var tile = enemy.tile;
			PlaceCurrent(FreeTileNear(enemy));
			Run("tap " + tile.name, "wait 3");
			Assert.True(enemy.isDead);
			switch (name)
			{
			case "Bandit":
				// the bandit's loot lies where he fell
				Assert.InRange(tile.placeables.OfType<Loot>().Single().rewards[0].gold, 5, 10);
				Assert.Contains(enemy, tile.deadCreatures);
				break;
			case "Skeleton":
				// nothing is left of a skeleton
				Assert.DoesNotContain(enemy, tile.deadCreatures ?? new List<CreatureStack>());
				Assert.False(enemy.creature.isVisible);
				break;
			}
		}
		// a death outside any animation sequence leaves the body on its tile at once
		var pyro = Stack("Pyro");
		Kill(pyro, null);
		Assert.Contains(pyro, pyro.tile.deadCreatures);
		NoErrors();
	}

	static bool Message(string text)
	{
		return GameHost.Texts().Any(t => t.Key.EndsWith("TutorialMessage(Clone)/Text") && t.Value.Replace("\n", " ") == text);
	}

	/// <summary>Runs until the tutorial shows <paramref name="text"/>, the user's stacks defending meanwhile when <paramref name="defend"/>.</summary>
	void Until(string text, bool defend = false)
	{
		var message = RalteNex.Localization.GetMessage(text);
		if (defend)
		{
			DefendUntil(() => Message(message));
		}
		Assert.True(EngineHost.RunUntil(() => Message(message), 900), "no message " + message);
		Run("wait 0.5");
	}

	void Completed(string tutorial)
	{
		Run("wait 1");
		Assert.Contains(tutorial, GameData.Save.Current.Progress.completedTutorials);
	}

	[Fact]
	public void BattleTutorialsRunTheirStepsAndAreCompleted()
	{
		NewSave();
		Start("mission1");
		CloseUnitInfos();
		var wolf = Stack("Wolf");
		Until("Tutorial.Mission1.1");
		Until("Tutorial.Mission1.3");
		Assert.Same(Tile(4, 3), wolf.tile);
		Run("tap " + Tile(3, 3).name, "wait 2");
		Until("Tutorial.Mission1.4");
		Run("tap " + wolf.tile.name, "wait 2");
		Completed("BattleTutorial1");

		Start("mission2");
		CloseUnitInfos();
		wolf = Stack("Wolf");
		Until("Tutorial.Mission2.1");
		Until("Tutorial.Mission2.3");
		Assert.Same(Tile(5, 3), wolf.tile);
		Run("tap " + wolf.tile.name, "frames 10");
		Assert.True(GameObject.Find("DamageIndicator(Clone)") || GameObject.Find("MissIndicator(Clone)"));
		Completed("BattleTutorial2");

		GameData.Save.Current.Variables.Data[GameData.Flags.ArcherSpecialEnabled] = true;
		Start("mission3");
		CloseUnitInfos();
		Until("Tutorial.Mission3.1");
		Run("key S", "wait 0.5");
		Until("Tutorial.Mission3.2");
		var peon = Stack("Bandit");
		var life = peon.totalHitPoints;
		Run("tap " + peon.tile.name, "wait 2");
		Assert.True(peon.totalHitPoints < life);
		Completed("BattleTutorial3");

		GameData.Save.Current.Player.Spells[0] = new GameData.PlayerSpell { Spell = Spell.Find("FireArrow") };
		Start("mission4");
		CloseUnitInfos();
		Until("Tutorial.Mission4.1");
		Until("Tutorial.Mission4.2", true);
		Run("tap Rage", "wait 1");
		Until("Tutorial.Mission4.3");
		Run("tap Spell 1", "wait 1");
		Completed("BattleTutorial4");
		Assert.Same(Spell.Find("FireArrow").GetType(), Get<ActionBase>("currentAction").GetType());
		NoErrors();
	}

	/// <summary>Wins the battle at once: the enemies fall to raw damage, and the battle sees it at the next turn.</summary>
	void Win()
	{
		UserTurn();
		// the necromancers' skeletons rise after them
		for (var i = 0; i < 3; i++)
		{
			foreach (var enemy in Stacks.Where(e => e.player.side == PlayerSide.Enemy && !e.isDead).ToList())
			{
				Kill(enemy, AnimationSequence.Acquire());
			}
			Run("wait 2");
		}
		Run("key Space", "wait 5");
		Assert.Equal("Victory!", Shown("BattleEndPopup/Title"));
	}

	[Fact]
	public void MissionScriptsRunTheirHandlers()
	{
		NewSave(("Footman", 5));
		// the debug script's TestWin wins the battle as it starts; OK goes back to the level list
		FromLevelList("mission_debug");
		Run("wait 2", "tap Ok", "wait 3");
		Assert.Equal("Victory!", Shown("BattleEndPopup/Title"));
		Run("tap OK", "wait 2");
		Assert.Equal("mainmenu_sound", Application.loadedLevelName);

		// the chat test opens a chat as the battle starts
		FromLevelList("mission_chat");
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("Chat(Clone)") != null, 300));
		Run("wait 3");
		Assert.StartsWith("Эй, вы!", Shown("ChatMessage(Clone)/Text"));
		for (var i = 0; i < 10 && GameObject.Find("Chat(Clone)") != null; i++)
		{
			Run("tap 512 384", "wait 2");
		}
		Assert.Null(GameObject.Find("Chat(Clone)"));
		CloseUnitInfos();
		Assert.Equal(1, BattleScene.current.currentRound);

		// winning the last missions ends the game (comics) or the demo
		FromLevelList("mission3_9");
		CloseUnitInfos();
		Win();
		Assert.Equal(1, PlayerPrefs.GetInt("HasCompletedGame"));
		Run("tap OK", "wait 2");
		Assert.Equal("comics_end", Application.loadedLevelName);
		FromLevelList("mission5");
		CloseUnitInfos();
		Win();
		Run("tap OK", "wait 2");
		Assert.Equal("demo_end", Application.loadedLevelName);
		NoErrors();
	}

	[Fact]
	public void CreatureFeaturesAndScriptsImmovableNoEnemyRetaliationAndSaveFlags()
	{
		NewSave(("Paladin", 3), ("Archer", 10), ("Footman", 5), ("Peasant", 10));
		GameData.Save.Current.Variables.Data[GameData.Flags.ArcherSpecialEnabled] = true;
		Start("mission3_9");
		CloseUnitInfos();
		var golem = Stack("Golem");
		Assert.Equal(0, golem.GetEffectiveAttributes().effectiveSpeed);
		// the peasants have not learnt their fury: it is not in the battle
		Assert.Null(Stack("Peasant").creature.specialActions[0]);
		// the golem hits back at the footmen, never at the paladins nor at the trained archers
		foreach (var (name, free) in new[] { ("Paladin", true), ("Archer", true), ("Footman", false) })
		{
			DefendUntil(() => UserReady && Current.name == name);
			var stack = Current;
			PlaceCurrent(Object.FindObjectsOfType<FieldTile>().First(t => t.IsFreeFor(null) && BattleScene.current.GetDistance(golem.tile.index, t.index, true) == 1));
			var life = (stack.totalHitPoints, golem.totalHitPoints);
			Run("tap " + golem.tile.name);
			Assert.True(EngineHost.RunUntil(() => Current != stack, 300));
			Assert.True(golem.totalHitPoints < life.Item2);
			Assert.Equal(free, stack.totalHitPoints == life.Item1);
		}
		Assert.Same(Tile(9, 3), golem.tile);
		NoErrors();
	}
}
