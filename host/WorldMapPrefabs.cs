// The prototypes the world map's scripts instantiate (popups, chat, tutorial message, markers), built in code as
// prefab assets (once per host, on the UI layer the UI camera draws), with only the objects and fields the
// scripts look up and blank art.
using System;
using System.Collections.Generic;
using GameData;
using UnityEngine;

public partial class GameHost
{
	static void RegisterWorldMapPrefabs()
	{
		WorldMapPrefabs.Clear();
	}
}

public static class WorldMapPrefabs
{
	/// <summary>The layer of screen-fixed objects (HUD, popups, chat), drawn by the scene's UI camera.</summary>
	public const int UILayer = 5;

	static readonly Dictionary<string, UnityEngine.Object> worldMapPrefabs = new Dictionary<string, UnityEngine.Object>();

	public static void Clear()
	{
		worldMapPrefabs.Clear();
	}

	/// <summary>A prototype built once per host as an asset whose root is on <paramref name="layer"/>.</summary>
	static T Prefab<T>(string name, Func<Transform, T> build, int layer = UILayer) where T : Component
	{
		if (worldMapPrefabs.TryGetValue(name, out var cached) && cached != null)
		{
			return (T)cached;
		}
		var prefab = EngineHost.BuildAsset(() =>
		{
			var root = new GameObject(name) { layer = layer };
			return build(root.transform);
		});
		worldMapPrefabs[name] = prefab;
		return prefab;
	}

	/// <summary>A popup: opacity controller and blank background on the root, the popup script, its content.</summary>
	static T PopupPrefab<T>(string name, Action<T, Transform, PPOpacityController> build) where T : Popup
	{
		return Prefab(name, t =>
		{
			var oc = t.gameObject.AddComponent<PPOpacityController>();
			Background(t, oc);
			var popup = t.gameObject.AddComponent<T>();
			Build.Set(popup, "opacityController", oc);
			build(popup, t, oc);
			return popup;
		});
	}

	static PPSprite Background(Transform t, PPOpacityController oc, string sprite = "background")
	{
		var s = t.gameObject.AddComponent<PPSprite>();
		s.spriteBundle = Build.Blank;
		s.startSprite = sprite;
		s.opacityController = oc;
		return s;
	}

	static TextMesh Label(string name, Transform parent, PPOpacityController oc, float x, float y, string text = "")
	{
		return Build.Text(name, parent, text, oc, x, y).textMesh;
	}

	static Transform[] Places(string name, Transform parent, int count, Func<int, Vector2> at)
	{
		var places = new Transform[count];
		for (var i = 0; i < count; i++)
		{
			var p = at(i);
			places[i] = Build.Obj(name + (i + 1), parent, p.x, p.y).transform;
		}
		return places;
	}

	public static GameObject WorldMarker(string name)
	{
		return Prefab(name, t => Background(t, null, name), 0).gameObject;
	}

	public static BattleTutorialMessageArrow TutorialMessagePrefab()
	{
		return Prefab("TutorialMessage", t =>
		{
			var oc = t.gameObject.AddComponent<PPOpacityController>();
			Background(t, oc, "tutorial_message");
			var msg = t.gameObject.AddComponent<BattleTutorialMessageArrow>();
			Build.Set(msg, "opacityController", oc);
			Build.Set(msg, "textMesh", Build.Text("Text", t, "", oc, 0f, 60f));
			var arrow = Build.Sprite("Arrow", t, "arrow", oc);
			var pulse = arrow.gameObject.AddComponent<PositionPulse>();
			pulse.target = arrow.transform;
			pulse.offset = new Vector3(0f, -10f, 0f);
			pulse.period = 0.5f;
			pulse.opacityController = oc;
			Build.Set(msg, "arrow", arrow);
			Build.Set(msg, "arrowPulse", pulse);
			return msg;
		});
	}

	public static RewardPopup RewardPopupPrefab()
	{
		return PopupPrefab<RewardPopup>("RewardPopup", (p, t, oc) =>
		{
			p.text = Label("Text", t, oc, 0f, 150f);
			p.image = Build.Sprite("Image", t, "", oc);
			p.imageCenterOffset = -20f;
			p.imageTextOpacityController = Build.Opacity("ImageText", t, 0f, oc);
			p.imageText = Label("Count", p.imageTextOpacityController.transform, p.imageTextOpacityController, 60f, -60f);
			p.hintSprite = Build.Sprite("HintIcon", t, "hint", oc, null, 120f, 60f);
			p.hintSprite.opacity = 0f;
			p.hintButton = Build.SpriteButton("Hint", t, 120f, 60f, 60f, 60f, oc, b => b.IsEnabled = false);
			p.okButton = Build.SpriteButton("Ok", t, 0f, -200f, 160f, 60f, oc);
		});
	}

	public static LevelUpPopup LevelUpPopupPrefab()
	{
		return PopupPrefab<LevelUpPopup>("LevelUpPopup", (p, t, oc) =>
		{
			p.level = Label("Level", t, oc, 0f, 250f);
			p.leadership = Label("Leadership", t, oc, 0f, 200f);
			LevelUpPopupAttribute Ability(string name, float x)
			{
				var a = Build.SpriteButton(name, t, x, -20f, 260f, 300f, oc).gameObject.AddComponent<LevelUpPopupAttribute>();
				a.title = Label("Title", a.transform, oc, 0f, 110f);
				a.value = Label("Value", a.transform, oc, 0f, 60f);
				a.icon = Build.Sprite("Icon", a.transform, "", oc);
				a.description = Label("Description", a.transform, oc, 0f, -90f);
				return a;
			}
			p.ability1 = Ability("Ability1", -160f);
			p.ability2 = Ability("Ability2", 160f);
		});
	}

	static void InfoFields(InfoPopup p, Transform t, PPOpacityController oc)
	{
		Build.Set(p, "_title", Label("Title", t, oc, 0f, 200f));
		Build.Set(p, "_description", Build.Text("Description", t, "", oc, 0f, 0f));
		Build.Set(p, "_image", Build.Sprite("Image", t, "", oc, null, 0f, 120f));
		Build.Set(p, "_okButton", Build.SpriteButton("Ok", t, 0f, -200f, 160f, 60f, oc));
	}

	public static InfoPopup InfoPopupPrefab()
	{
		return PopupPrefab<InfoPopup>("InfoPopup", InfoFields);
	}

	static HeroItemsPopupAttribute ItemAttributePrefab()
	{
		return Prefab("ItemAttribute", t =>
		{
			var oc = t.gameObject.AddComponent<PPOpacityController>();
			var a = t.gameObject.AddComponent<HeroItemsPopupAttribute>();
			a.opacityController = oc;
			a.icon = Build.Sprite("Icon", t, "", oc);
			a.value = Build.Text("Value", t, "", oc, 30f, 0f);
			return a;
		});
	}

	public static ItemInfoPopup ItemInfoPopupPrefab()
	{
		return PopupPrefab<ItemInfoPopup>("ItemInfoPopup", (p, t, oc) =>
		{
			InfoFields(p, t, oc);
			Build.Set(p, "_attributePrototype", ItemAttributePrefab());
			Build.Set(p, "_attributes", Build.Obj("Attributes", t, 0f, -100f).transform);
			Build.Set(p, "_attributeSpacing", 80f);
		});
	}

	public static UnitInfoShortPopup UnitInfoShortPopupPrefab()
	{
		return PopupPrefab<UnitInfoShortPopup>("UnitInfoShortPopup", (p, t, oc) =>
		{
			Build.Set(p, "_okButton", Build.SpriteButton("Ok", t, 0f, -250f, 160f, 60f, oc));
			Build.Set(p, "_creatureIcon", Build.Sprite("Icon", t, "", oc, null, -250f, 100f));
			Build.Set(p, "_titleText", Label("Title", t, oc, 0f, 250f));
			Build.Set(p, "_descriptionText", Label("Description", t, oc, 100f, 100f));
			Build.Set(p, "_specialText", Build.Text("Special", t, "", oc, 100f, -50f));
			Build.Set(p, "_stars", Build.Obj("Stars", t, -250f, 200f).transform);
			Build.Set(p, "_starsSpacing", 30f);
			Build.Set(p, "_starPrototype", WorldMarker("Star"));
			var ability = Build.Opacity("Ability", t, 0f, oc, -250f, -100f);
			Build.Set(p, "_ablilityOpacity", ability);
			Build.Set(p, "_abilityBackground", Build.Sprite("AbilityBackground", ability.transform, "ability_locked", ability));
			Build.Set(p, "_abilityIcon", Build.Sprite("AbilityIcon", ability.transform, "", ability));
			Build.Set(p, "_abilityButton", Build.SpriteButton("AbilityHint", ability.transform, 0f, 0f, 80f, 80f, ability));
			Build.Set(p, "_unlockedAbilityBackground", "ability_unlocked");
			Build.Set(p, "_infoPopupPrototype", InfoPopupPrefab());
		});
	}

	static T ChatMessagePrefab<T>(string name) where T : ChatMessageBase
	{
		return Prefab(name, t =>
		{
			var m = t.gameObject.AddComponent<T>();
			var oc = m.opacityController = t.gameObject.AddComponent<PPOpacityController>();
			m.text = Label("Text", t, oc, 60f, 0f);
			m.fastForward = Build.Sprite("FastForward", t, "fast_forward", oc, null, 380f, -60f);
			if (m is ChatMessage message)
			{
				message.bubble = Build.Sprite("Bubble", t, "bubble", oc);
				message.portrait = Build.Sprite("Portrait", t, "", oc, null, -380f, 0f);
				message.portraitTransform = message.portrait.transform;
				message.invertTransforms = new[] { message.portraitTransform, m.text.transform };
				message.wrapLength = 60;
			}
			else
			{
				((ChatMessageEmpty)(ChatMessageBase)m).wrapLength = 70;
			}
			return m;
		});
	}

	public static Chat ChatPrefab()
	{
		return Prefab("Chat", t =>
		{
			t.gameObject.AddComponent<TouchLayerArea>().FullScreen = true;
			var chat = t.gameObject.AddComponent<Chat>();
			var oc = chat.opacityController = t.gameObject.AddComponent<PPOpacityController>();
			chat.typeSpeed = 60f;
			chat.startOffset = -250f;
			chat.rollStartOffset = 40f;
			chat.background = Build.Sprite<PPCroppedSprite>("Background", t, "chat_background", oc);
			chat.leftRoll = Build.Sprite("LeftRoll", t, "chat_roll", oc, null, -460f).transform;
			chat.rightRoll = Build.Sprite("RightRoll", t, "chat_roll", oc, null, 460f).transform;
			chat.chatMessagePrototype = ChatMessagePrefab<ChatMessage>("ChatMessage");
			chat.chatMessageEmptyPrototype = ChatMessagePrefab<ChatMessageEmpty>("ChatMessageEmpty");
			return chat;
		});
	}

	static ShopPopupItemSlot ShopSlotPrefab()
	{
		return Prefab("ShopSlot", t =>
		{
			var s = t.gameObject.AddComponent<ShopPopupItemSlot>();
			var oc = s.opacityController = t.gameObject.AddComponent<PPOpacityController>();
			s.image = Build.Sprite("Image", t, "", oc, null, 0f, 40f);
			s.doneSprite = Build.Sprite("Done", t, "done", oc, null, 0f, 40f);
			s.coinSprite = Build.Sprite("Coin", t, "coin", oc, null, -40f, -110f);
			s.priceText = Label("Price", t, oc, 20f, -110f);
			s.buyButton = Build.SpriteButton("Buy", t, 0f, -180f, 150f, 60f, oc);
			s.amountLabels = Build.Opacity("Amount", t, 0f, oc);
			s.amountText = Label("AmountText", s.amountLabels.transform, s.amountLabels, 60f, 140f);
			s.unitLabels = Build.Opacity("Units", t, 0f, oc);
			s.unitText = Label("UnitText", s.unitLabels.transform, s.unitLabels, 0f, -60f);
			s.hintSprite = Build.Sprite("HintIcon", t, "hint", oc, null, -60f, 140f);
			s.hintButton = Build.SpriteButton("Hint", t, -60f, 140f, 50f, 50f, oc);
			return s;
		});
	}

	public static ShopPopup ShopPopupPrefab()
	{
		return PopupPrefab<ShopPopup>("ShopPopup", (p, t, oc) =>
		{
			p.slots = Build.Obj("Slots", t).transform;
			p.slotPrototype = ShopSlotPrefab();
			p.slotsSpacing = 200f;
			p.closeButton = Build.SpriteButton("Close", t, 440f, 280f, 60f, 60f, oc);
			p.goldText = Label("Gold", t, oc, 0f, 280f);
			p.tutorialMessagePrototype = TutorialMessagePrefab();
		});
	}

	static Tooltip TooltipPrefab()
	{
		return Prefab("Tooltip", t =>
		{
			var oc = t.gameObject.AddComponent<PPOpacityController>();
			Background(t, oc, "tooltip");
			var tip = t.gameObject.AddComponent<Tooltip>();
			Build.Set(tip, "opacityController", oc);
			Build.Set(tip, "textMesh", Build.Text("Text", t, "", oc));
			return tip;
		});
	}

	static HeroPopupSlot HeroSlotPrefab()
	{
		return Prefab("HeroSlot", t =>
		{
			var s = t.gameObject.AddComponent<HeroPopupSlot>();
			var oc = s.opacityController = t.gameObject.AddComponent<PPOpacityController>();
			s.buttonImage = Background(t, oc, "button_glass");
			s.button = t.gameObject.AddComponent<PPSpriteButton>();
			s.button.TouchArea = new Rect(-50f, -50f, 100f, 100f);
			s.button.OpacityController = oc;
			s.isNewImage = Build.Add<ParticleReference>("New", t, r => r.opacityController = oc);
			s.itemImage = Build.Sprite("Item", t, "", oc);
			return s;
		});
	}

	static HeroItemsPopupItem HeroItemPrefab()
	{
		return Prefab("HeroItem", t =>
		{
			var i = t.gameObject.AddComponent<HeroItemsPopupItem>();
			var oc = i.opacityController = t.gameObject.AddComponent<PPOpacityController>();
			i.isNewImage = Build.Add<ParticleReference>("New", t, r => r.opacityController = oc);
			i.isAcceptedImage = Build.Sprite("Accepted", t, "accepted", oc, null, -200f);
			i.isAcceptedImage.opacity = 0f;
			i.overlay = Build.Sprite("Overlay", t, "item_overlay", oc);
			i.selectedOverlaySprite = "item_overlay_selected";
			i.itemImage = Build.Sprite("Image", t, "", oc, null, -250f);
			i.title = Build.Text("Title", t, "", oc, 0f, 25f);
			i.description = Build.Text("Description", t, "", oc, 0f, -15f);
			i.attributePrototype = ItemAttributePrefab();
			i.attributeContainer = Build.Obj("Attributes", t, 120f, 25f).transform;
			i.attributeSpacing = 60f;
			i.itemButton = Build.SpriteButton("Equip", t, 0f, 0f, 400f, 80f, oc, b => b.ComponentReference = i);
			i.iconButton = Build.SpriteButton("Icon", t, -250f, 0f, 80f, 80f, oc);
			i.sellButton = Build.SpriteButton("Sell", t, 260f, 0f, 100f, 60f, oc, b => b.ComponentReference = i);
			i.sellCostText = Label("SellCost", i.sellButton.transform, oc, 0f, 0f);
			return i;
		});
	}

	static HeroItemsPopup HeroItemsPopupPrefab()
	{
		return PopupPrefab<HeroItemsPopup>("HeroItemsPopup", (p, t, oc) =>
		{
			p.itemPrototype = HeroItemPrefab();
			p.itemContainers = Places("Item", t, 4, i => new Vector2(0f, 180f - 100f * i));
			p.okButton = Build.SpriteButton("Ok", t, 0f, -260f, 160f, 60f, oc);
		});
	}

	/// <summary>The hero and army screens (each opens the other).</summary>
	public static HeroPopup HeroPopupPrefab()
	{
		if (worldMapPrefabs.TryGetValue("HeroPopup", out var cached) && cached != null)
		{
			return (HeroPopup)cached;
		}
		var hero = PopupPrefab<HeroPopup>("HeroPopup", (p, t, oc) =>
		{
			p.level = Label("Level", t, oc, -250f, 280f);
			p.xp = Label("XP", t, oc, -250f, 240f);
			p.xpFill = Build.Sprite<PPCroppedSprite>("XPFill", t, "xp_fill", oc, null, -250f, 210f);
			p.attributesContainer = Build.Obj("Attributes", t, -300f, 0f).transform;
			var attributes = (PlayerAttribute[])Enum.GetValues(typeof(PlayerAttribute));
			for (var i = 0; i < attributes.Length; i++)
			{
				var a = Build.Add<HeroPopupAttribute>(attributes[i].ToString(), p.attributesContainer, null, 0f, 140f - 70f * i);
				a.attribute = attributes[i];
				a.icon = Build.Sprite("Icon", a.transform, "", oc);
				a.value = Build.Text("Value", a.transform, "{0}: {1} {2}", oc, 120f, 0f);
				a.hintButton = Build.SpriteButton("Hint", a.transform, 0f, 0f, 60f, 60f, oc);
			}
			p.slotPrototype = HeroSlotPrefab();
			p.slotContainers = new Transform[GameData.Player.ItemSlotCount];
			for (var i = 0; i < p.slotContainers.Length; i++)
			{
				p.slotContainers[i] = Build.Obj(((PlayerItemSlot)i).ToString(), t, 100f + 150f * (i % 2), 100f - 150f * (i / 2)).transform;
			}
			p.itemsPopupPrototype = HeroItemsPopupPrefab();
			p.tooltipPrototype = TooltipPrefab();
			p.okButton = Build.SpriteButton("Ok", t, 0f, -280f, 160f, 60f, oc);
			p.armyButton = Build.SpriteButton("Army", t, 300f, -280f, 160f, 60f, oc);
		});
		hero.armyPopupPrototype = PopupPrefab<ArmyPopup>("ArmyPopup", (p, t, oc) =>
		{
			p.heroPopupPrototype = hero;
			p.tutorialMessagePrototype = TutorialMessagePrefab();
			p.smallSlotPrototype = Prefab("ArmySlot", s =>
			{
				var u = s.gameObject.AddComponent<ArmyPopupUnitSmall>();
				var uoc = u.opacityController = s.gameObject.AddComponent<PPOpacityController>();
				u.icon = Build.Sprite("Icon", s, "", uoc);
				u.removeIcon = Build.Sprite("RemoveIcon", s, "remove", uoc, null, 40f, 40f);
				u.button = Build.SpriteButton("Remove", s, 0f, 0f, 120f, 120f, uoc);
				return u;
			});
			p.bigSlotPrototype = Prefab("ArmyUnit", s =>
			{
				var u = s.gameObject.AddComponent<ArmyPopupUnitBig>();
				var uoc = u.opacityController = s.gameObject.AddComponent<PPOpacityController>();
				u.icon = Build.Sprite("Icon", s, "", uoc);
				u.star = Build.Sprite("Star", s, "star_1", uoc, null, -50f, 50f);
				u.count = Label("Count", s, uoc, 0f, -60f);
				u.button = Build.SpriteButton("Select", s, 0f, -20f, 150f, 120f, uoc);
				u.helpButton = Build.SpriteButton("Help", s, 0f, 70f, 40f, 40f, uoc);
				return u;
			});
			p.bigSlotLockedPrototype = Prefab("ArmyLocked", s => Background(s, null, "slot_locked"));
			p.smallSlots = Places("Slot", t, GameData.Player.SlotCount, i => new Vector2(-300f + 150f * i, 220f));
			p.bigSlots = Places("Unit", t, 8, i => new Vector2(-300f + 200f * (i % 4), 20f - 200f * (i / 4)));
			p.starCount = Label("Stars", t, oc, 420f, 220f);
			p.starSprite = "star";
			p.okButton = Build.SpriteButton("Ok", t, 0f, -320f, 160f, 60f, oc);
			p.heroButton = Build.SpriteButton("Hero", t, -400f, -320f, 160f, 60f, oc);
		});
		return hero;
	}
}
