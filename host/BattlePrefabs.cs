// The battle's prototypes (indicators, stack indication, hit and count animations, popups) and the BattleScene
// object with its buttons, built in code as a battle scene file and its prefabs would hold them: only the objects
// and fields the scripts look up, blank art. World objects are on layer 0, the HUD and popups on the UI layer.
using System.Linq;
using RalteNex;
using UnityEngine;

using static WorldMapPrefabs;

/// <summary>
/// Prototypes come from Build.Prefab or Build.Popup, which cache them by name, so a second call
/// returns the same asset.
/// </summary>
public static class BattlePrefabs
{
	/// <summary>
	/// Bars fills this lazily. The Unity null check rebuilds the bundle if the cached one was
	/// destroyed.
	/// </summary>
	static PPSpriteBundle bars;

	/// <summary>Bars and fills whose width the code reads: 64 units wide.</summary>
	static PPSpriteBundle Bars
	{
		// Five one-frame animations at 12 fps. Build.Bundle gives each the area (-32, -32, 64,
		// 64), so each spans x from -32 to 32 about the pivot.
		get { return bars != null ? bars : (bars = Build.Bundle("Bars", ("bar_top", 1, 12f), ("bar_middle", 1, 12f), ("bar_bottom", 1, 12f), ("cooldown", 1, 12f), ("xp_fill", 1, 12f))); }
	}

	static PPCroppedSprite Bar(string name, Transform parent, string sprite, PPOpacityController oc, float x = 0f, float y = 0f)
	{
		return Build.Sprite<PPCroppedSprite>(name, parent, sprite, oc, Bars, x, y);
	}

	public static GameObject Tile()
	{
		// The tile is built on layer 0, so the world camera draws it. The accent, border and
		// indicator children keep their empty start sprite, because only a null start sprite falls
		// back to the object's name.
		return Build.Prefab("Tile", t =>
		{
			var tile = t.gameObject.AddComponent<FieldTile>();
			Build.SpriteOn<PPSprite>(t.gameObject, "tile");
			tile.accentSprite = Build.Sprite("Accent", t, "");
			tile.borderSprite = Build.Sprite("Border", t, "");
			tile.indicatorSprite = Build.Sprite("Indicator", t, "");
			tile.selected = Build.Add<ParticleReference>("Selected", t);
			return t.gameObject;
		}, 0);
	}

	/// <summary>
	/// The name is the cache key, so the four indicators are four prefabs that differ only in name.
	/// IndicatorClip sends its messages to every component on this root.
	/// </summary>
	public static GameObject Indicator(string name)
	{
		return Build.Prefab(name, t =>
		{
			t.gameObject.AddComponent<FieldTileIndicator>();
			t.gameObject.AddComponent<IndicatorClip>();
			Build.Label("Label", t);
			return t.gameObject;
		}, 0);
	}

	public static GameObject StackIndication()
	{
		return Build.Prefab("StackIndication", t =>
		{
			var i = t.gameObject.AddComponent<CreatureStackIndication>();
			// The count group starts fully visible. The boss mark, health bar and help groups
			// start at opacity 0 and stay hidden until faded in.
			i.creatureCountOpacity = Build.Opacity("Count", t);
			i.background = Build.Sprite("Background", i.creatureCountOpacity.transform, "fight_units_blue", i.creatureCountOpacity, null, 30f, -10f);
			i.creatureCountText = Build.Text("CountText", i.background.transform, "", i.creatureCountOpacity);
			i.bossOpacity = Build.Opacity("Boss", t, 0f);
			Build.Sprite("BossMark", i.bossOpacity.transform, "boss", i.bossOpacity, null, 30f, -10f);
			i.effect = Build.Sprite("Effect", t, "", null, null, -30f, -10f);
			// Build.Add places the object at (0, -25) before init runs, so the bar's opacity and
			// its two bars become children of an object that is already positioned.
			i.healthBar = Build.Add<CreatureHealthBar>("HealthBar", t, h =>
			{
				h.opacity = Build.Opacity("Opacity", h.transform, 0f);
				h.bottom = Bar("Bottom", h.transform, "bar_bottom", h.opacity);
				h.top = Bar("Top", h.transform, "bar_top", h.opacity);
			}, 0f, -25f);
			i.order = Build.Label("Order", t, "", null, 0f, 90f);
			i.helpVisual = Build.Opacity("Help", t, 0f);
			Build.Sprite("HelpMark", i.helpVisual.transform, "help", i.helpVisual, null, 0f, 50f);
			i.helpButton = Build.Button("HelpButton", i.helpVisual.transform, 0f, 40f, 70f, 100f, i.helpVisual, b => b.IsEnabled = false);
			return t.gameObject;
		}, 0);
	}

	public static CreatureCountAnimation CountAnimation()
	{
		// The type argument is the component, so the cache holds the CreatureCountAnimation and
		// this returns it. The top count starts at (30, 20) and the bottom count at (30, -10),
		// both faded out.
		return Build.Prefab("CountAnimation", t =>
		{
			var a = t.gameObject.AddComponent<CreatureCountAnimation>();
			a.countTopOpacity = Build.Opacity("Top", t, 0f, null, 30f, 20f);
			a.countTopBackground = Build.Sprite("Background", a.countTopOpacity.transform, "fight_units_blue", a.countTopOpacity);
			a.countTopText = Build.Text("Text", a.countTopOpacity.transform, "", a.countTopOpacity);
			a.countBottomOpacity = Build.Opacity("Bottom", t, 0f, null, 30f, -10f);
			a.countBottomBackground = Build.Sprite("Background", a.countBottomOpacity.transform, "fight_units_blue", a.countBottomOpacity);
			a.countBottomText = Build.Text("Text", a.countBottomOpacity.transform, "", a.countBottomOpacity);
			return a;
		}, 0);
	}

	public static CreatureHitAnimation HitAnimation()
	{
		return Build.Prefab("HitAnimation", t =>
		{
			var a = t.gameObject.AddComponent<CreatureHitAnimation>();
			a.opacity = Build.Opacity("Opacity", t, 0f);
			a.scaler = Build.Obj("Scaler", t, 0f, -25f).transform;
			a.bottom = Bar("Bottom", a.scaler, "bar_bottom", a.opacity);
			a.middle = Bar("Middle", a.scaler, "bar_middle", a.opacity);
			a.top = Bar("Top", a.scaler, "bar_top", a.opacity);
			return a;
		}, 0);
	}

	/// <summary>The full unit info: the short popup's parts, the creature's numbers and a tooltip button for each.</summary>
	public static UnitInfoFullPopup UnitInfoFullPopup()
	{
		return Build.Popup<UnitInfoFullPopup>("UnitInfoFullPopup", (p, t, oc) =>
		{
			UnitInfoFields(p, t, oc);
			// names[i] pairs with the i-th field stem. For i = 2 the mesh is named
			// PhysicalDefense, is stored in _physDefText and sits at (150, 40 - 100) = (150, -60).
			var names = new[] { "Damage", "HitPoints", "PhysicalDefense", "MagicalDefense", "Speed", "Initiative" };
			for (var i = 0; i < names.Length; i++)
			{
				Build.Set(p, "_" + new[] { "damage", "hp", "physDef", "magDef", "speed", "initiative" }[i] + "Text", Build.TextMesh(names[i], t, "", oc, 150f, 40f - 50f * i));
			}
			// The hint buttons share the text rows at x = 50, each 200 x 40, with tags such as
			// UnitInfo.Damage. The cast makes ToArray yield a PPButtonBase array.
			Build.Set(p, "_attributeButtons", names.Select((n, i) => (PPButtonBase)Build.SpriteButton(n + "Hint", t, 50f, 40f - 50f * i, 200f, 40f, oc, b => b.Tag = "UnitInfo." + n)).ToArray());
			Build.Set(p, "_tooltipPrototype", TooltipPrefab("BattleTooltip"));
		});
	}

	static RagePopupSpell RageSpell()
	{
		return Build.Prefab("RagePopupSpell", t =>
		{
			var s = t.gameObject.AddComponent<RagePopupSpell>();
			var oc = s.opacityController = t.gameObject.AddComponent<PPOpacityController>();
			s.icon = Build.Sprite("Icon", t, "", oc);
			s.title = Build.TextMesh("Title", t, "", oc, 0f, -60f);
			s.cost = Build.TextMesh("Cost", t, "", oc, 40f, 40f);
			// Both buttons carry the RagePopupSpell in ComponentReference, so a handler can reach
			// the spell from either one.
			s.button = Build.SpriteButton("Spell", t, 0f, 0f, 120f, 120f, oc, b => b.ComponentReference = s);
			s.helpButton = Build.SpriteButton("SpellHelp", t, 50f, -50f, 40f, 40f, oc, b => b.ComponentReference = s);
			return s;
		});
	}

	public static RagePopup RagePopup()
	{
		return Build.Popup<RagePopup>("RagePopup", (p, t, oc) =>
		{
			Build.Set(p, "_spellPrototype", RageSpell());
			// This nested prefab is cached under SpellLocked. The object stored is the PPSprite on
			// its child, not the root.
			Build.Set(p, "_spellLockedPrototype", Build.Prefab("SpellLocked", s => Build.Sprite("SpellLocked", s, "spell_locked")));
			Build.Set(p, "_infoPopupPrototype", InfoPopupPrefab());
			Build.Set(p, "_closeButton", Build.SpriteButton("Close", t, 400f, 250f, 60f, 60f, oc));
			// Builds five containers named Spell1 to Spell5, placed at x = -320 + 160 * i: -320,
			// -160, 0, 160 and 320.
			Build.Set(p, "_spellContainers", Build.Places("Spell", t, 5, i => new Vector2(-320f + 160f * i, 0f)));
			Build.Set(p, "_rageValue", Build.TextMesh("Rage", t, "", oc, 0f, 200f));
		});
	}

	static BattleEndPopupSlot EndSlot()
	{
		return Build.Prefab("BattleEndPopupSlot", t =>
		{
			var s = t.gameObject.AddComponent<BattleEndPopupSlot>();
			s.opacityController = t.gameObject.AddComponent<PPOpacityController>();
			s.unit = Build.Sprite("Unit", t, "", s.opacityController);
			s.icon = Build.Sprite("Icon", t, "skull", s.opacityController, null, 30f, -30f);
			s.shadingText = Build.TextMesh("Count", t, "", s.opacityController, 0f, -40f);
			return s;
		});
	}

	/// <summary>The battle's end popup: part of the BattleScene object, shown (activated) when the battle ends.</summary>
	static BattleEndPopup EndPopup(Transform parent)
	{
		// The popup is a child of the BattleScene root, so it takes that root's UI layer. It is
		// not cached as a prefab.
		var root = Build.Obj("BattleEndPopup", parent);
		// The object is deactivated before its components are added, so Unity holds their Awake
		// and OnEnable until the popup is activated.
		root.SetActive(false);
		return Build.PopupOn<BattleEndPopup>(root.transform, "background", (p, t, oc) =>
		{
			p.bundleFor5 = p.bundleFor7 = Bars;
			p.okButton = Build.SpriteButton("OK", t, 0f, -300f, 160f, 60f, oc);
			p.titleText = Build.TextMesh("Title", t, "", oc, 0f, 300f);
			p.levelText = Build.Text("Level", t, "", oc, -200f, 220f);
			// newLevelText sits at the same place as levelText, and opacity 0 keeps it hidden at
			// first.
			p.newLevelText = Build.Text("NewLevel", t, "", oc, -200f, 220f);
			p.newLevelText.opacity = 0f;
			p.xpText = Build.Text("XP", t, "", oc, 200f, 220f);
			p.xpFill = Bar("XPFill", t, "xp_fill", oc, 0f, 220f);
			p.goldText = Build.TextMesh("Gold", t, "", oc, 0f, -200f);
			// Rows sit at y = 150 - 50 * i, so the five-slot columns end at -50 and the seven-slot
			// columns at -150.
			p.leftSlots5 = Build.Places("Left5_", t, 5, i => new Vector2(-250f, 150f - 50f * i));
			p.rightSlots5 = Build.Places("Right5_", t, 5, i => new Vector2(250f, 150f - 50f * i));
			p.leftSlots7 = Build.Places("Left7_", t, 7, i => new Vector2(-250f, 150f - 50f * i));
			p.rightSlots7 = Build.Places("Right7_", t, 7, i => new Vector2(250f, 150f - 50f * i));
			p.slotPrototype = EndSlot();
			// The recovery and reward groups start hidden and take oc as their parent controller,
			// so they also fade with the popup.
			p.recoveryOpacity = Build.Opacity("Recovery", t, 0f, oc, 0f, -240f);
			p.recoveryText = Build.Text("RecoveryText", p.recoveryOpacity.transform, "", p.recoveryOpacity);
			p.rewardOpacity = Build.Opacity("Reward", t, 0f, oc, 0f, -160f);
			p.rewardText = Build.Text("RewardText", p.rewardOpacity.transform, "", p.rewardOpacity);
		});
	}

	/// <summary>The BattleScene object of a mission: the scene script, its HUD, its popups and prototypes.</summary>
	public static GameObject BattleSceneObject()
	{
		// With no parent, Obj sets no layer, so the next line sets it. It must come before any
		// child is made, because Obj copies the parent's layer when it creates an object.
		var root = Build.Obj("BattleScene", null, 0f, 0f, 30f);
		root.layer = Build.UILayer;
		var t = root.transform;
		var scene = root.AddComponent<BattleScene>();

		// An ally-targeted BuffSpell whose only effect is a DefenseEffect on the same object,
		// applied before the turn and shown as positive.
		var defense = Build.Add<BuffSpell>("DefenseSpell", t, s =>
		{
			s.className = "Defense";
			s.targetType = ActionTargetType.Ally;
		});
		var effect = defense.gameObject.AddComponent<DefenseEffect>();
		effect.activateBeforeTurn = true;
		effect.indication = CreatureStackEffectIndication.Positive;
		defense.effects = new CreatureStackEffectBuilder[] { effect };
		scene.defenseSpell = defense;

		scene.damageIndicatorPrototype = Indicator("DamageIndicator");
		scene.criticalDamageIndicatorPrototype = Indicator("CriticalDamageIndicator");
		scene.healingIndicatorPrototype = Indicator("HealingIndicator");
		scene.missIndicatorPrototype = Indicator("MissIndicator");
		scene.creatureStackIndicationPrototype = StackIndication();
		scene.creatureCountAnimationPrototype = CountAnimation();
		scene.creatureHitAnimationPrototype = HitAnimation();
		// The blank bundle does not list hourglass, so GetAnimation gives one blank frame at the
		// bundle's 12 fps.
		scene.waitAnimation = Build.Add<SimpleSpriteAnimation>("WaitAnimation", t, a =>
		{
			a.sprite = Build.Sprite("Hourglass", a.transform, "");
			a.animationName = "hourglass";
		});
		scene.winPopup = EndPopup(t);
		scene.unitInfoPopupPrototype = UnitInfoShortPopupPrefab();
		scene.unitInfoFullPopupPrototype = UnitInfoFullPopup();
		scene.infoPopupPrototype = InfoPopupPrefab();
		scene.ragePopupPrototype = RagePopup();
		scene.chatPrototype = ChatPrefab();
		scene.tutorialMessagePrototype = scene.tutorialMessageArrowPrototype = TutorialMessagePrefab();
		scene.uiSpriteBundle = scene.abilitiesSpriteBundle = Build.Blank;

		// HudButton runs init inside SpriteButton, before it adds the TouchLayerArea. The bottom
		// row sits at y = -330.
		scene.specialButton = Build.HudButton<ActionButton>("Special", t, -300f, -330f, 100f, 100f, null, b =>
		{
			b.innerContent = Build.Opacity("Content", b.transform);
			b.icon = Build.Sprite("Icon", b.innerContent.transform, "", b.innerContent);
			b.frame = Build.Sprite("Frame", b.transform, "frame");
			b.panel = Build.Sprite("Panel", b.transform, "panel", null, null, 30f, -30f);
			b.counterText = Build.Text("Charges", b.panel.transform, "");
			b.hourglass = Build.Sprite("Hourglass", b.transform, "hourglass", null, null, -30f, -30f);
			b.hourglassTransform = b.hourglass.transform;
			b.cooldown = Bar("Cooldown", b.transform, "cooldown", null);
			b.accent = Build.Add<ParticleReference>("Accent", b.transform);
			b.frameSelectedSprite = "frame_selected";
			b.frameLockedSprite = "frame_locked";
			b.disabledSprite = "special_disabled";
		});
		scene.waitButton = Build.HudButton<PPSpriteButton>("Wait", t, -150f, -330f, 100f, 100f);
		scene.defenseButton = Build.HudButton<PPSpriteButton>("Defend", t, 0f, -330f, 100f, 100f);
		// RageOpacity sits at (0, 0) and starts at opacity 0, so the rage button stays hidden
		// until it is faded in.
		var rage = Build.Opacity("RageOpacity", t, 0f);
		scene.rageButton = Build.HudButton<RageButton>("Rage", rage.transform, 300f, -330f, 100f, 100f, rage, b =>
		{
			b.mainOpacityController = rage;
			b.counterText = Build.TextMesh("RageCount", b.transform, "", rage, 0f, -40f);
			b.waiter = Build.Opacity("Waiter", b.transform, 0f, rage);
			Build.Sprite("WaiterIcon", b.waiter.transform, "rage_waiter", b.waiter);
			b.generateRageAnimation = Build.Add<RageCounterAnimation>("RageCounter", b.transform);
		});
		scene.helpButton = Build.HudButton<HelpButton>("Help", t, -450f, 330f, 80f, 80f);
		scene.exitButton = Build.HudButton<PPSpriteButton>("Exit", t, 450f, 330f, 80f, 80f);
		// Adds one help icon 60 units above each bottom button, with Index 0 to 3 in the order
		// special, wait, defense, rage. Each starts disabled and at opacity 0, and its
		// TouchLayerArea gets a copy of the 60 x 60 rect, because Rect is a struct.
		scene.helpIconButtons = new[] { scene.specialButton.transform, scene.waitButton.transform, scene.defenseButton.transform, scene.rageButton.transform }
			.Select((b, i) =>
			{
				var oc = Build.Opacity("HelpIcon", b, 0f, null, 0f, 60f);
				var button = oc.gameObject.AddComponent<PPButton>();
				button.TouchArea = new Rect(-30f, -30f, 60f, 60f);
				button.opacityController = oc;
				button.Index = i;
				button.IsEnabled = false;
				oc.gameObject.AddComponent<TouchLayerArea>().TouchArea = button.TouchArea;
				Build.Sprite("Icon", oc.transform, "help_icon", oc);
				return (PPButtonBase)button;
			}).ToArray();
		return root;
	}
}

/// <summary>Stands in for an indicator's animation clip: its events release the indicator, then finish it.</summary>
public class IndicatorClip : MonoBehaviour
{
	/// <summary>
	/// Seconds of scaled engine time since the clip began.
	/// </summary>
	float _time;

	void Update()
	{
		// The test runs before the frame's time is added, so ReleaseAnimation goes out only in the
		// frame that crosses 0.5. With steps of 0.25 it fires in the second frame, as _time goes
		// from 0.25 to 0.5.
		if (_time < 0.5f && _time + Time.deltaTime >= 0.5f)
		{
			SendMessage("ReleaseAnimation");
		}
		_time += Time.deltaTime;
		// A first frame of 1.2 sends both messages, release first. Disabling stops Update, so
		// Finish goes out once.
		if (_time >= 1f)
		{
			SendMessage("Finish");
			enabled = false;
		}
	}
}
