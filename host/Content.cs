// The game's content as the code loads it by path (Creatures/, Spells/, Items/ ...), built in code with blank art.
// A creature prefab is its CreatureMetadata, Creature (attributes, a "Sprite" child), its actions, effect builders
// and scripts on one object; a spell or an item is its component with the effect builders it hands out.
using System;
using GameData;
using UnityEngine;

public partial class GameHost
{
	/// <summary>
	/// Registers every clip, creature, spell, item and indicator under the path the game loads it
	/// by, each as a factory delegate handed to EngineHost. The ArcherBandit and Necromancer
	/// delegates look up "Creatures/Bandit" and "Creatures/Skeleton" through Resources.Load, so
	/// those paths must already be registered by the time those delegates run.
	/// </summary>
	static void RegisterContent()
	{
		// The creature palette is a static cache of the built game's assets: a fresh start has none.
		typeof(CreatureMetadata).GetField("_palette", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);

		// Music and sounds the code plays by path (blank clips)
		foreach (var clip in new[] { "Music/Title", "Music/Theme", "Music/Battle", "Sounds/Click" })
		{
			// Each lambda captures its own loop's clip, so each path gets a clip named after it.
			// In Unity's AudioClip.Create the arguments are the name, zero samples, one channel,
			// 44100 Hz and no streaming, which gives a silent clip of zero length.
			EngineHost.RegisterResource(clip, () => AudioClip.Create(clip, 0, 1, 44100, false));
		}

		// The hero's army
		NewCreature("Peasant", 1, 10, 1, 1f, 6, 3, 8, 0, 0, c =>
		{
			// Melee sets the creature's defaultAction. The Special calls that follow go into
			// specialActions instead, in the order they are made.
			Melee(c, 1, 2);
			// Passing the flag makes Special add an UnlockCreatureSpecialAction keyed to it. The
			// EnableCreatureSpecialAction below is keyed to the same flag, so one saved flag
			// drives both components.
			var fury = Special<ActionBuff>(c, "Fury", ActionTargetType.Ally, Flags.PeasantSpecialEnabled);
			fury.range = 0;
			fury.charges = 1;
			fury.consumeTurn = false;
			// The builder is added to the peasant's own GameObject, so it is part of the prefab,
			// and the fury only holds a reference to it.
			fury.effect = Effect<BurstEffect>(c, "Burst", e => { e.speedBonus = 1; e.damageBonus = 0.5f; e.defenceBonus = -0.5f; });
			// the fury is locked, and in the battle, only once the market has taught it; it leaves the turn to the peasants
			var enable = c.gameObject.AddComponent<EnableCreatureSpecialAction>();
			enable.action = fury;
			enable.conditionFlag = Flags.PeasantSpecialEnabled;
		});
		NewCreature("Archer", 2, 25, 2, 1.2f, 8, 3, 9, 0, 0, c =>
		{
			// Ranged returns the concrete ActionRangedMiss, so its missChance can be set on the
			// same line. Here the shot deals 2 to 3 physical damage with rangeAccurate 3 and Melee
			// proximity.
			Ranged<ActionRangedMiss>(c, 2, 3, 5, ActionRangedProximity.Melee).missChance = 0.1f;
			var power = Special<ActionBuff>(c, "PowerShot", ActionTargetType.Enemy, Flags.ArcherSpecialEnabled);
			power.cooldown = 2;
			power.damage = Damage(4, 6);
			// archers that have learnt the power shot strike before the enemy can answer
			var trained = c.gameObject.AddComponent<SetCreatureFlag>();
			trained.flag = "noEnemyRetaliation";
			trained.conditionFlag = Flags.ArcherSpecialEnabled;
		});
		NewCreature("Scout", 2, 20, 2, 1.1f, 10, 6, 12, 5, 0, c =>
		{
			Melee(c, 2, 4);
			var chest = Special<ActionChest>(c, "Treasure", ActionTargetType.FreeTile, Flags.ScoutSpecialEnabled);
			chest.range = 2;
			chest.charges = 1;
			chest.coinsMin = 1;
			chest.coinsMax = 3;
			// The chest prototype is built by NewChest while this setup runs. It is not registered
			// under a path of its own.
			chest.chestPrototype = NewChest<Chest>("Chest");
		});
		NewCreature("Healer", 3, 40, 2, 1.3f, 12, 4, 10, 0, 10, c =>
		{
			Melee(c, 1, 3);
			var heal = Special<ActionHeal>(c, "Heal", ActionTargetType.Ally);
			heal.value = 5;
			// Resurrect here contrasts with the Shaman's HitPointsOnly heal. Both are healing
			// modes of the same ActionHeal type.
			heal.mode = CreatureStackHealing.Resurrect;
			heal.cooldown = 1;
		});
		NewCreature("Footman", 4, 50, 3, 1.3f, 20, 4, 9, 20, 0, c =>
		{
			Melee(c, 3, 5);
			var bash = Special<ActionBuff>(c, "ShieldBash", ActionTargetType.Enemy, Flags.FootmanSpecialEnabled);
			bash.range = 1;
			bash.cooldown = 2;
			bash.damage = Damage(2, 3);
			bash.effect = Effect<StunEffect>(c, "Stun", e => e.turns = 2);
		});
		NewCreature("Arbalester", 5, 70, 3, 1.5f, 16, 3, 7, 10, 0, c =>
		{
			var bolt = Ranged<ActionRangedCharged>(c, 6, 9, 4, ActionRangedProximity.Disallowed);
			bolt.range = 8;
			bolt.chargedDamage = Damage(12, 16);
			var charge = Special<ActionCharge>(c, "Aim", ActionTargetType.Ally);
			charge.range = 0;
			charge.cooldown = 2;
			charge.chargedAction = bolt;
		});
		NewCreature("Paladin", 8, 120, 4, 1.6f, 40, 5, 11, 30, 20, c =>
		{
			Melee(c, 8, 12).damage.criticalPercent = 10;
			// The paladin gets NoEnemyRetaliationFeature as a component that no save flag governs.
			// The archer instead gets its "noEnemyRetaliation" flag through a flag-conditioned
			// SetCreatureFlag.
			c.gameObject.AddComponent<NoEnemyRetaliationFeature>();
			var aura = Special<ActionBuffAll>(c, "Aura", ActionTargetType.Ally);
			aura.targetSide = ActionTargetSide.Ally;
			aura.charges = 1;
			// Each ActionEffect wraps one builder. Both builders sit on the paladin's object, and
			// the single-charge aura hands out both to its allied targets.
			aura.effects = new[]
			{
				new ActionEffect { effect = Effect<InspirationEffect>(c, "Inspiration", e => { e.initiativeIncrease = 3; e.turns = 2; }) },
				new ActionEffect { effect = Effect<AttackEffect>(c, "AttackBonus", e => { e.bonus = 0.2f; e.turns = 2; }) },
			};
		});

		// Enemies (a special the CPU's AI knows goes first: it picks those by their names)
		NewCreature("Wolf", 2, 20, 1, 1f, 10, 6, 13, 0, 0, c => Melee(c, 2, 4));
		NewCreature("WulfLeader", 4, 40, 2, 1.3f, 20, 6, 14, 10, 0, c =>
		{
			Melee(c, 4, 6);
			var howl = Special<ActionBuffAll>(c, "Howl", ActionTargetType.Enemy);
			howl.targetSide = ActionTargetSide.Enemy;
			howl.charges = 1;
			howl.effects = new[] { new ActionEffect { effect = Effect<FearEffect>(c, "Fear", e => { e.initiativeDecrease = 3; e.damageDecrease = 0.3f; e.turns = 2; }) } };
		});
		NewCreature("Bandit", 2, 20, 1, 1f, 12, 4, 10, 5, 0, c =>
		{
			Melee(c, 2, 4);
			// The loot action is added directly rather than through Special. It therefore gets no
			// icon and no unlock, is left out of specialActions, and can only be started by the
			// ActionOnCreatureDeath below.
			var loot = c.gameObject.AddComponent<ActionChest>();
			loot.targetType = ActionTargetType.FreeTile;
			loot.coinsCountAbsolute = true;
			loot.coinsMin = 5;
			loot.coinsMax = 10;
			loot.chestPrototype = NewChest<Loot>("Loot");
			// On the bandit's own death, the loot action is run with the bandit itself as the
			// target (Self).
			var onDeath = c.gameObject.AddComponent<ActionOnCreatureDeath>();
			onDeath.action = loot;
			onDeath.target = ActionOnCreatureDeathTarget.Self;
		});
		NewCreature("ArcherBandit", 3, 30, 2, 1.1f, 10, 3, 9, 0, 0, c =>
		{
			Ranged<ActionRangedMiss>(c, 3, 4, 4, ActionRangedProximity.Melee).missChance = 0.2f;
			var whistle = Special<ActionBuffAll>(c, "Whistle", ActionTargetType.Ally);
			whistle.targetSide = ActionTargetSide.Ally;
			// Resolves the Bandit prefab by path and keeps its CreatureMetadata. targetTypes then
			// narrows the whistle's allies to that creature type.
			whistle.targetTypes = new[] { ((GameObject)Resources.Load("Creatures/Bandit")).GetComponent<CreatureMetadata>() };
			whistle.charges = 1;
			whistle.effects = new[] { new ActionEffect { effect = Effect<AttackEffect>(c, "AttackBonus", e => { e.bonus = 0.3f; e.turns = 2; }) } };
		});
		NewCreature("Skeleton", 1, 10, 1, 0.8f, 6, 4, 7, 10, 0, c =>
		{
			Melee(c, 1, 3);
			c.gameObject.AddComponent<RemoveBodyOnCreatureDeath>();
		});
		NewCreature("Necromancer", 6, 80, 3, 1.4f, 25, 3, 8, 0, 20, c =>
		{
			Ranged<ActionRanged>(c, 4, 6, 4, ActionRangedProximity.Melee).damage.type = ActionDamageType.Magical;
			var raise = Special<ActionSpawn>(c, "RaiseDead", ActionTargetType.FreeTile);
			raise.range = 2;
			raise.initialCooldown = 1;
			raise.cooldown = 3;
			raise.spawnCount = 3;
			raise.creature = ((GameObject)Resources.Load("Creatures/Skeleton")).GetComponent<Creature>();
			// when he falls, his skeletons rise in his place
			var rise = c.gameObject.AddComponent<ActionSpawn>();
			rise.targetType = ActionTargetType.FreeTile;
			rise.spawnCount = 3;
			rise.creature = raise.creature;
			var onDeath = c.gameObject.AddComponent<ActionOnCreatureDeath>();
			onDeath.action = rise;
			onDeath.target = ActionOnCreatureDeathTarget.Self;
			onDeath.removeBody = true;
		});
		NewCreature("Shaman", 5, 60, 2, 1.3f, 20, 4, 10, 0, 20, c =>
		{
			Melee(c, 2, 3);
			var fire = Special<ActionArea>(c, "FireCircle", ActionTargetType.AnyTile);
			fire.range = 5;
			fire.cooldown = 3;
			fire.damage = Damage(2, 3, ActionDamageType.Magical);
			fire.affectedTargets = ActionTargetType.Enemy;
			// Around yields seven offsets, the target tile plus its neighbours. Burn damage and
			// the fire damage reach enemies only, as set by affectedTargets.
			fire.tiles = Around();
			fire.effects = new[] { new ActionEffect { effect = Effect<BurnEffect>(c, "Burn", e => { e.damage = Damage(2, 4, ActionDamageType.Magical); e.turns = 2; }) } };
			var heal = Special<ActionHeal>(c, "Heal", ActionTargetType.Ally);
			heal.value = 4;
			heal.mode = CreatureStackHealing.HitPointsOnly;
			heal.cooldown = 1;
		});
		NewCreature("Druid", 4, 50, 1, 1.2f, 16, 4, 10, 0, 20, c =>
		{
			Melee(c, 2, 3);
			var blessing = Special<ActionBuffRandom>(c, "Blessing", ActionTargetType.Ally);
			blessing.targetSide = ActionTargetSide.Ally;
			// At most two allies are chosen, and every two-turn cooldown gives each of them the
			// Bark defence effect before its turn.
			blessing.maxTargets = 2;
			blessing.cooldown = 2;
			blessing.effects = new[] { new ActionEffect { effect = Effect<DefenseEffect>(c, "Bark", e => { e.physicalDefenseBuff = 15f; e.magicalDefenseBuff = 15f; e.turns = 2; e.activateBeforeTurn = true; e.indication = CreatureStackEffectIndication.Positive; }) } };
		});
		NewCreature("Troll", 6, 70, 3, 1.4f, 40, 3, 6, 20, 0, c =>
		{
			Melee(c, 5, 8);
			var stomp = Special<ActionWave>(c, "Stomp", ActionTargetType.Ally);
			stomp.range = 0;
			stomp.cooldown = 2;
			stomp.damage = Damage(3, 5);
		});
		NewCreature("Witch", 5, 60, 3, 1.4f, 18, 3, 11, 0, 30, c =>
		{
			Ranged<ActionRanged>(c, 3, 5, 5, ActionRangedProximity.Melee).damage.type = ActionDamageType.Magical;
			var freeze = Special<ActionBuff>(c, "Freeze", ActionTargetType.Enemy);
			freeze.range = 5;
			freeze.cooldown = 3;
			freeze.effect = Effect<FreezeEffect>(c, "Freeze", e => e.turns = 1);
		});
		NewCreature("Mage", 6, 80, 3, 1.5f, 20, 3, 9, 0, 30, c =>
		{
			Ranged<ActionRanged>(c, 4, 6, 5, ActionRangedProximity.Melee).damage.type = ActionDamageType.Magical;
			var meteor = Special<ActionWaveSplash>(c, "MageMeteor", ActionTargetType.Enemy);
			meteor.cooldown = 2;
			meteor.damage = Damage(6, 8, ActionDamageType.Magical);
			meteor.splashDamage = Damage(3, 4, ActionDamageType.Magical);
		});
		NewCreature("Pyro", 4, 50, 2, 1.3f, 16, 4, 10, 0, 10, c =>
		{
			Melee(c, 3, 4);
			var burn = Special<ActionBuff>(c, "PyroBurn", ActionTargetType.Enemy);
			burn.range = 4;
			burn.cooldown = 2;
			burn.damage = Damage(2, 3, ActionDamageType.Magical);
			burn.effect = Effect<BurnEffect>(c, "Burn", e => { e.damage = Damage(2, 3, ActionDamageType.Magical); e.turns = 2; });
		});
		NewCreature("Golem", 20, 300, 5, 2f, 150, 2, 5, 40, 10, c =>
		{
			// isBoss is set inside setup, after NewCreature has already filled the metadata's
			// other fields.
			c.metadata.isBoss = true;
			Melee(c, 15, 25);
			c.gameObject.AddComponent<ImmovableFeature>();
			var skin = Special<ActionBuff>(c, "GolemSnowFrozenSkin", ActionTargetType.Ally);
			skin.range = 0;
			skin.cooldown = 3;
			skin.effect = Effect<GolemDefenseEffect>(c, "GolemDefense", e => { e.factor = 1.5f; e.speedPenalty = 1; e.turns = 2; e.indication = CreatureStackEffectIndication.Positive; });
		});

		// The hero's spells
		NewSpell<FireArrowSpell>("FireArrow", 3, ActionTargetType.Enemy, s => { s.minDamageFactor = 0.5f; s.maxDamageFactor = 1f; });
		NewSpell<BuffSpell>("Speed", 2, ActionTargetType.Ally, s =>
		{
			s.effects = new CreatureStackEffectBuilder[] { Effect<SpeedEffect>(s, "Speed", e => e.bonus = 2) };
			s.gameObject.AddComponent<AchievementSpeedSpell>();
		});
		NewSpell<BuffSpell>("Armor", 2, ActionTargetType.Ally, s =>
		{
			s.effects = new CreatureStackEffectBuilder[] { Effect<DefenseEffect>(s, "Armor", e => { e.physicalDefenseBuff = 30f; e.magicalDefenseBuff = 30f; e.turns = 2; e.indication = CreatureStackEffectIndication.Positive; }) };
			s.gameObject.AddComponent<AchievementArmorSpell>();
		});
		NewSpell<InspirationSpell>("Inspiration", 4, ActionTargetType.Ally, s =>
		{
			s.targetSide = ActionTargetSide.Ally;
			s.effects = new[] { new ActionEffect { effect = Effect<InspirationEffect>(s, "Inspiration", e => { e.initiativeIncrease = 3; e.turns = 2; }) } };
		});
		NewSpell<FireRainSpell>("FireRain", 6, ActionTargetType.Enemy, s =>
		{
			s.targetSide = ActionTargetSide.Enemy;
			s.maxTargets = 3;
			// Only the damage type is changed here. The 0.3 to 0.6 factors scale the spell's
			// damage for up to three enemy targets.
			s.damage.type = ActionDamageType.Magical;
			s.minDamageFactor = 0.3f;
			s.maxDamageFactor = 0.6f;
		});

		// The hero's items
		NewItem<HelmStrawHatEffect>("HelmStrawHat", PlayerItemSlot.Helmet, 0, 10);
		NewItem<WeaponBowEffect>("WeaponBow", PlayerItemSlot.Weapon, 120, 15);
		NewItem<WeaponDaggerEffect>("WeaponDagger", PlayerItemSlot.Weapon, 100, 10);
		// With PlayerAttribute.Attack, the sand sword gets one ItemAttributeBonus of +2 attack and
		// is marked top class. Its effect builder receives a value of 20.
		NewItem<WeaponSandSwordEffect>("WeaponSandSword", PlayerItemSlot.Weapon, 300, 20, PlayerAttribute.Attack, true);
		NewItem<BeltBanditEffect>("BeltBandit", PlayerItemSlot.Belt, 80, 10);
		NewItem<BeltMonkEffect>("BeltMonk", PlayerItemSlot.Belt, 80, 10, PlayerAttribute.Knowledge);

		EngineHost.RegisterResource("Indicators/CoinsIndicator", () => BattlePrefabs.Indicator("CoinsIndicator"));
	}

	/// <summary>
	/// Registers a factory at "Creatures/" + name. On each call the factory builds one GameObject
	/// holding the metadata, the Creature with a "Sprite" child and the attributes, then runs setup
	/// last so that setup can add actions or override any field set here.
	/// </summary>
	static void NewCreature(string name, int leadership, int cost, int level, float coolness, int hitPoints, int speed, int initiative, int physicalDefense, int magicalDefense, Action<Creature> setup)
	{
		EngineHost.RegisterResource("Creatures/" + name, () =>
		{
			var go = new GameObject(name);
			var metadata = go.AddComponent<CreatureMetadata>();
			metadata.className = name;
			metadata.iconSpriteBundle = Build.Blank;
			metadata.iconSprite = "icon_" + name;
			metadata.leadership = leadership;
			metadata.cost = cost;
			metadata.level = level;
			metadata.coolness = coolness;
			var creature = go.AddComponent<Creature>();
			creature.sprite = Build.Sprite("Sprite", go.transform, "idle");
			creature.idleAnimation = "idle";
			creature.moveAnimation = "move";
			creature.damagedAnimation = "damaged";
			creature.deathAnimation = "death";
			// Special reads specialActions.Length before resizing, so the list must start as an
			// empty array rather than null.
			creature.specialActions = new CreatureAction[0];
			var a = creature.attributes;
			a.maxHitPoints = hitPoints;
			a.speed = speed;
			a.initiative = initiative;
			a.physicalDefense = physicalDefense;
			a.magicalDefense = magicalDefense;
			setup(creature);
			return go;
		});
	}

	/// <summary>
	/// Damage defaults to physical, so Damage(4, 6) gives a physical range of 4 to 6.
	/// </summary>
	static ActionDamage Damage(int min, int max, ActionDamageType type = ActionDamageType.Physical)
	{
		return new ActionDamage { minValue = min, maxValue = max, type = type };
	}

	/// <summary>
	/// The melee always targets enemies and becomes defaultAction. A later Ranged call on the same
	/// creature would replace it as the default.
	/// </summary>
	static ActionMelee Melee(Creature c, int min, int max)
	{
		var melee = c.gameObject.AddComponent<ActionMelee>();
		melee.className = "Melee";
		melee.targetType = ActionTargetType.Enemy;
		melee.damage = Damage(min, max);
		c.defaultAction = melee;
		return melee;
	}

	/// <summary>A shooter's default action: any range, half damage beyond <paramref name="accurate"/> tiles.</summary>
	static T Ranged<T>(Creature c, int min, int max, int accurate, ActionRangedProximity proximity) where T : ActionRanged
	{
		// Every shooter shares a fixed proximityDamageFactor of 0.5 and is marked isShooter. The
		// returned T lets callers set type-specific fields.
		var shot = c.gameObject.AddComponent<T>();
		shot.className = "Shot";
		shot.targetType = ActionTargetType.Enemy;
		shot.damage = Damage(min, max);
		shot.rangeAccurate = accurate;
		shot.proximity = proximity;
		shot.proximityDamageFactor = 0.5f;
		c.isShooter = true;
		c.defaultAction = shot;
		return shot;
	}

	/// <summary>A special action appended to the creature's list, locked unless the save sets <paramref name="flag"/>.</summary>
	static T Special<T>(Creature c, string name, ActionTargetType target, string flag = null) where T : CreatureAction
	{
		var action = c.gameObject.AddComponent<T>();
		action.className = name;
		action.iconSpriteBundle = Build.Blank;
		action.iconSprite = "ability_" + name;
		action.targetType = target;
		// Grows the array by one and stores the action last. For example, the Shaman's calls give
		// [FireCircle, Heal].
		Array.Resize(ref c.specialActions, c.specialActions.Length + 1);
		c.specialActions[c.specialActions.Length - 1] = action;
		// With no flag, no UnlockCreatureSpecialAction is added, as for the Healer's Heal.
		if (flag != null)
		{
			var unlock = c.gameObject.AddComponent<UnlockCreatureSpecialAction>();
			unlock.action = action;
			unlock.conditionFlag = flag;
		}
		return action;
	}

	/// <summary>
	/// The owner can be any component, whether a creature, spell or item, and the builder is added
	/// to its GameObject. className is set before init runs, so init may overwrite it.
	/// </summary>
	static T Effect<T>(Component owner, string name, Action<T> init) where T : CreatureStackEffectBuilder
	{
		var effect = owner.gameObject.AddComponent<T>();
		effect.className = name;
		init(effect);
		return effect;
	}

	/// <summary>A tile and its six neighbours.</summary>
	static ActionAreaOffset[] Around()
	{
		// The seven offsets are the origin, ±1 on x, ±1 on y, and the diagonal pair (1,1) and
		// (−1,−1).
		return new[] { new ActionAreaOffset(), new ActionAreaOffset { x = 1 }, new ActionAreaOffset { x = -1 }, new ActionAreaOffset { y = 1 }, new ActionAreaOffset { y = -1 },
			new ActionAreaOffset { x = 1, y = 1 }, new ActionAreaOffset { x = -1, y = -1 } };
	}

	/// <summary>A chest (or loot) prototype as a prefab: opened by the stack that reaches it, it adds its rewards.</summary>
	static T NewChest<T>(string name) where T : Chest
	{
		// BuildAsset returns the built GameObject, from which the chest component is taken. The
		// sprite and animation come from the lowercased name, so "Loot" gives sprite "loot" and
		// "loot_opened".
		return EngineHost.BuildAsset(() =>
		{
			var chest = Build.Add<T>(name);
			chest.sprite = Build.Sprite("Sprite", chest.transform, name.ToLowerInvariant());
			chest.openedAnimation = name.ToLowerInvariant() + "_opened";
			chest.visualHeight = 40f;
			return chest.gameObject;
		}).GetComponent<T>();
	}

	static void NewSpell<T>(string name, int rageCost, ActionTargetType target, Action<T> setup) where T : Spell
	{
		EngineHost.RegisterResource("Spells/" + name, () =>
		{
			// For "FireArrow", the spell is registered at "Spells/FireArrow" with the icon
			// "spell_FireArrow". setup runs after the rage cost and target are set.
			var spell = new GameObject(name).AddComponent<T>();
			spell.className = name;
			spell.iconSpriteBundle = Build.Blank;
			spell.iconSprite = "spell_" + name;
			spell.rageCost = rageCost;
			spell.targetType = target;
			setup(spell);
			return spell.gameObject;
		});
	}

	/// <summary>
	/// Registers "Items/" + name. Cost, slot and top-class mark go on the Item, and an optional
	/// attribute bonus is always worth 2.
	/// </summary>
	static void NewItem<T>(string name, PlayerItemSlot slot, int cost, int value, PlayerAttribute? bonus = null, bool topClass = false) where T : ItemEffect
	{
		EngineHost.RegisterResource("Items/" + name, () =>
		{
			var item = new GameObject(name).AddComponent<Item>();
			item.iconBundle = Build.Blank;
			item.iconSprite = "item_" + name;
			item.cost = cost;
			item.slot = slot;
			item.isTopClass = topClass;
			item.attributeBonuses = bonus == null ? new ItemAttributeBonus[0] : new[] { new ItemAttributeBonus { attribute = bonus.Value, value = 2 } };
			// The item's ItemEffect builder is named after the item, and the value is passed to
			// Build.Set under the member name "value".
			Effect<T>(item, name, e => Build.Set(e, "value", value));
			return item.gameObject;
		});
	}
}
