// The prototypes the world map's scripts instantiate (popups, chat, tutorial message, markers), built in code as
// prefab assets (once per host, on the UI layer the UI camera draws), with only the objects and fields the
// scripts look up and blank art.
using System;
using GameData;
using UnityEngine;

public static class WorldMapPrefabs
{
	public static GameObject WorldMarker(string name)
	{
		// Builds a prefab whose root carries a PPSprite named like the prefab; the unit info
		// popup's star prototype is one of these.
		return Build.Prefab(name, t => Build.SpriteOn<PPSprite>(t.gameObject, name), 0).gameObject;
	}

	public static BattleTutorialMessageArrow TutorialMessagePrefab()
	{
		// The tutorial message's text sits below its arrow. The arrow gets a PositionPulse with a
		// -10 y offset and a 0.5 period, and shares the popup's opacity controller with the other
		// parts.
		return Build.Popup<BattleTutorialMessageArrow>("TutorialMessage", (msg, t, oc) =>
		{
			Build.Set(msg, "textMesh", Build.Text("Text", t, "", oc, 0f, -60f));
			var arrow = Build.Sprite("Arrow", t, "arrow", oc);
			var pulse = arrow.gameObject.AddComponent<PositionPulse>();
			pulse.target = arrow.transform;
			pulse.offset = new Vector3(0f, -10f, 0f);
			pulse.period = 0.5f;
			pulse.opacityController = oc;
			Build.Set(msg, "arrow", arrow);
			Build.Set(msg, "arrowPulse", pulse);
		}, sprite: "tutorial_message");
	}

	public static RewardPopup RewardPopupPrefab()
	{
		return Build.Popup<RewardPopup>("RewardPopup", (p, t, oc) =>
		{
			// The reward image's count text sits under its own ImageText opacity controller,
			// nested in the popup's. The hint sprite starts at opacity 0 and the hint button
			// starts disabled, both at (120, 60).
			p.text = Build.TextMesh("Text", t, "", oc, 0f, 150f);
			p.image = Build.Sprite("Image", t, "", oc);
			p.imageCenterOffset = -20f;
			p.imageTextOpacityController = Build.Opacity("ImageText", t, 0f, oc);
			p.imageText = Build.TextMesh("Count", p.imageTextOpacityController.transform, "", p.imageTextOpacityController, 60f, -60f);
			p.hintSprite = Build.Sprite("HintIcon", t, "hint", oc, null, 120f, 60f);
			p.hintSprite.opacity = 0f;
			p.hintButton = Build.SpriteButton("Hint", t, 120f, 60f, 60f, 60f, oc, b => b.IsEnabled = false);
			p.okButton = Build.SpriteButton("Ok", t, 0f, -200f, 160f, 60f, oc);
		});
	}

	public static LevelUpPopup LevelUpPopupPrefab()
	{
		return Build.Popup<LevelUpPopup>("LevelUpPopup", (p, t, oc) =>
		{
			p.level = Build.TextMesh("Level", t, "", oc, 0f, 250f);
			p.leadership = Build.TextMesh("Leadership", t, "", oc, 0f, 200f);
			LevelUpPopupAttribute Ability(string name, float x)
			{
				// Each ability is a sprite button with a LevelUpPopupAttribute added to the same
				// object, and its title, value, icon and description hang below it.
				var a = Build.SpriteButton(name, t, x, -20f, 260f, 300f, oc).gameObject.AddComponent<LevelUpPopupAttribute>();
				a.title = Build.TextMesh("Title", a.transform, "", oc, 0f, 110f);
				a.value = Build.TextMesh("Value", a.transform, "", oc, 0f, 60f);
				a.icon = Build.Sprite("Icon", a.transform, "", oc);
				a.description = Build.TextMesh("Description", a.transform, "", oc, 0f, -90f);
				return a;
			}
			// The two abilities sit side by side at x -160 and 160.
			p.ability1 = Ability("Ability1", -160f);
			p.ability2 = Ability("Ability2", 160f);
		});
	}

	/// <summary>
	/// Fills the fields that InfoPopup and ItemInfoPopup share; ItemInfoPopup passes itself in
	/// here, so it is an InfoPopup.
	/// </summary>
	static void InfoFields(InfoPopup p, Transform t, PPOpacityController oc)
	{
		Build.Set(p, "_title", Build.TextMesh("Title", t, "", oc, 0f, 200f));
		Build.Set(p, "_description", Build.Text("Description", t, "", oc, 0f, 0f));
		Build.Set(p, "_image", Build.Sprite("Image", t, "", oc, null, 0f, 120f));
		Build.Set(p, "_okButton", Build.SpriteButton("Ok", t, 0f, -200f, 160f, 60f, oc));
	}

	public static InfoPopup InfoPopupPrefab()
	{
		return Build.Popup<InfoPopup>("InfoPopup", InfoFields);
	}

	static HeroItemsPopupAttribute ItemAttributePrefab()
	{
		// Each call builds a new attribute prototype: one icon and one value text on a root with
		// its own opacity controller. The item info popup and the hero item each get their own
		// copy.
		return Build.Prefab("ItemAttribute", t =>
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
		return Build.Popup<ItemInfoPopup>("ItemInfoPopup", (p, t, oc) =>
		{
			InfoFields(p, t, oc);
			Build.Set(p, "_attributePrototype", ItemAttributePrefab());
			Build.Set(p, "_attributes", Build.Obj("Attributes", t, 0f, -100f).transform);
			// Attributes stack 80 apart here, against 60 in the hero item list.
			Build.Set(p, "_attributeSpacing", 80f);
		});
	}

	public static UnitInfoShortPopup UnitInfoShortPopupPrefab()
	{
		return Build.Popup<UnitInfoShortPopup>("UnitInfoShortPopup", UnitInfoFields);
	}

	/// <summary>The unit info's parts (the full popup adds the creature's numbers).</summary>
	public static void UnitInfoFields(UnitInfoShortPopup p, Transform t, PPOpacityController oc)
	{
		// OK sits at the bottom and the title on top, the icon and stars on the left, and the
		// texts to the right at x 100.
		Build.Set(p, "_okButton", Build.SpriteButton("Ok", t, 0f, -300f, 160f, 60f, oc));
		Build.Set(p, "_creatureIcon", Build.Sprite("Icon", t, "", oc, null, -250f, 150f));
		Build.Set(p, "_titleText", Build.TextMesh("Title", t, "", oc, 0f, 300f));
		Build.Set(p, "_descriptionText", Build.TextMesh("Description", t, "", oc, 100f, 200f));
		Build.Set(p, "_specialText", Build.Text("Special", t, "", oc, 100f, 120f));
		Build.Set(p, "_stars", Build.Obj("Stars", t, -250f, 250f).transform);
		Build.Set(p, "_starsSpacing", 30f);
		// The star prototype is a WorldMarker prefab named "Star", and the Stars container sits at
		// (-250, 250) with a spacing of 30.
		Build.Set(p, "_starPrototype", WorldMarker("Star"));
		// The ability group has its own opacity controller, inside the popup's, at (-250, -200).
		// Its background starts as "ability_locked", and "ability_unlocked" is given by name as
		// the other background.
		var ability = Build.Opacity("Ability", t, 0f, oc, -250f, -200f);
		Build.Set(p, "_ablilityOpacity", ability);
		Build.Set(p, "_abilityBackground", Build.Sprite("AbilityBackground", ability.transform, "ability_locked", ability));
		Build.Set(p, "_abilityIcon", Build.Sprite("AbilityIcon", ability.transform, "", ability));
		Build.Set(p, "_abilityButton", Build.SpriteButton("AbilityHint", ability.transform, 0f, 0f, 80f, 80f, ability));
		Build.Set(p, "_unlockedAbilityBackground", "ability_unlocked");
		// Each unit info popup gets its own nested InfoPopup prototype.
		Build.Set(p, "_infoPopupPrototype", InfoPopupPrefab());
	}

	public static T ChatMessagePrefab<T>(string name) where T : ChatMessageBase
	{
		return Build.Prefab(name, t =>
		{
			// The script, its opacity controller and the fast-forward sprite are common to both
			// message kinds, and the text sits at x 60.
			var m = t.gameObject.AddComponent<T>();
			var oc = m.opacityController = t.gameObject.AddComponent<PPOpacityController>();
			m.text = Build.TextMesh("Text", t, "", oc, 60f, 0f);
			m.fastForward = Build.Sprite("FastForward", t, "fast_forward", oc, null, 380f, -60f);
			// A ChatMessage, or any type derived from it, gets a bubble, a portrait at x -380 and
			// a wrap length of 60. Every other T is cast to ChatMessageEmpty and gets a wrap
			// length of 70, so T must be one of these two kinds.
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
		return Build.Prefab("Chat", t =>
		{
			// The world map chat has a full-screen touch layer area and types at 60. It carries a
			// cropped background, a roll sprite at x -460 and at 460, and one prototype for each
			// message kind.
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
		return Build.Prefab("ShopSlot", t =>
		{
			var s = t.gameObject.AddComponent<ShopPopupItemSlot>();
			var oc = s.opacityController = t.gameObject.AddComponent<PPOpacityController>();
			// The slot's image and its done sprite share the spot (0, 40); the coin and price form
			// a row below at y -110, with the buy button under them.
			s.image = Build.Sprite("Image", t, "", oc, null, 0f, 40f);
			s.doneSprite = Build.Sprite("Done", t, "done", oc, null, 0f, 40f);
			s.coinSprite = Build.Sprite("Coin", t, "coin", oc, null, -40f, -110f);
			s.priceText = Build.TextMesh("Price", t, "", oc, 20f, -110f);
			s.buyButton = Build.SpriteButton("Buy", t, 0f, -180f, 150f, 60f, oc);
			// The amount and unit texts each sit under their own opacity controller inside the
			// slot's, which the script reaches as amountLabels and unitLabels.
			s.amountLabels = Build.Opacity("Amount", t, 0f, oc);
			s.amountText = Build.TextMesh("AmountText", s.amountLabels.transform, "", s.amountLabels, 60f, 140f);
			s.unitLabels = Build.Opacity("Units", t, 0f, oc);
			s.unitText = Build.TextMesh("UnitText", s.unitLabels.transform, "", s.unitLabels, 0f, -60f);
			s.hintSprite = Build.Sprite("HintIcon", t, "hint", oc, null, -60f, 140f);
			// The hint button lies over the hint sprite at (-60, 140).
			s.hintButton = Build.SpriteButton("Hint", t, -60f, 140f, 50f, 50f, oc);
			return s;
		});
	}

	public static ShopPopup ShopPopupPrefab()
	{
		return Build.Popup<ShopPopup>("ShopPopup", (p, t, oc) =>
		{
			p.slots = Build.Obj("Slots", t).transform;
			// Slots are placed from the Slots container at the popup's origin with a spacing of
			// 200, and the shop has its own tutorial message prototype.
			p.slotPrototype = ShopSlotPrefab();
			p.slotsSpacing = 200f;
			p.closeButton = Build.SpriteButton("Close", t, 440f, 280f, 60f, 60f, oc);
			p.goldText = Build.TextMesh("Gold", t, "", oc, 0f, 280f);
			p.tutorialMessagePrototype = TutorialMessagePrefab();
		});
	}

	/// <summary>A tooltip prototype (the battle's and the hero screen's differ only in name).</summary>
	public static Tooltip TooltipPrefab(string name)
	{
		// The tooltip's only field is its text, and "tooltip" is passed as the sprite.
		return Build.Popup<Tooltip>(name, (tip, t, oc) => Build.Set(tip, "textMesh", Build.Text("Text", t, "", oc)), sprite: "tooltip");
	}

	static HeroPopupSlot HeroSlotPrefab()
	{
		return Build.Prefab("HeroSlot", t =>
		{
			var s = t.gameObject.AddComponent<HeroPopupSlot>();
			var oc = s.opacityController = t.gameObject.AddComponent<PPOpacityController>();
			// The sprite, the button and the slot script all sit on the root. The button's 100×100
			// touch area is centred on it, and the "New" marker shares the slot's opacity
			// controller.
			s.buttonImage = Build.SpriteOn<PPSprite>(t.gameObject, "button_glass", oc);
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
		return Build.Prefab("HeroItem", t =>
		{
			var i = t.gameObject.AddComponent<HeroItemsPopupItem>();
			var oc = i.opacityController = t.gameObject.AddComponent<PPOpacityController>();
			i.isNewImage = Build.Add<ParticleReference>("New", t, r => r.opacityController = oc);
			i.isAcceptedImage = Build.Sprite("Accepted", t, "accepted", oc, null, -200f);
			// The accepted mark starts invisible, at opacity 0.
			i.isAcceptedImage.opacity = 0f;
			i.overlay = Build.Sprite("Overlay", t, "item_overlay", oc);
			i.selectedOverlaySprite = "item_overlay_selected";
			i.itemImage = Build.Sprite("Image", t, "", oc, null, -250f);
			i.title = Build.Text("Title", t, "", oc, 0f, 25f);
			i.description = Build.Text("Description", t, "", oc, 0f, -15f);
			i.attributePrototype = ItemAttributePrefab();
			i.attributeContainer = Build.Obj("Attributes", t, 120f, 25f).transform;
			i.attributeSpacing = 60f;
			// The Equip and Sell buttons both reference the HeroItemsPopupItem, so a tap can be
			// traced back to its item; the sell cost text is a child of the sell button but uses
			// the item's opacity controller.
			i.itemButton = Build.SpriteButton("Equip", t, 0f, 0f, 400f, 80f, oc, b => b.ComponentReference = i);
			i.iconButton = Build.SpriteButton("Icon", t, -250f, 0f, 80f, 80f, oc);
			i.sellButton = Build.SpriteButton("Sell", t, 260f, 0f, 100f, 60f, oc, b => b.ComponentReference = i);
			i.sellCostText = Build.TextMesh("SellCost", i.sellButton.transform, "", oc, 0f, 0f);
			return i;
		});
	}

	static HeroItemsPopup HeroItemsPopupPrefab()
	{
		return Build.Popup<HeroItemsPopup>("HeroItemsPopup", (p, t, oc) =>
		{
			p.itemPrototype = HeroItemPrefab();
			// Four item places, at y 180, 80, -20 and -120 (180 - 100i).
			p.itemContainers = Build.Places("Item", t, 4, i => new Vector2(0f, 180f - 100f * i));
			p.okButton = Build.SpriteButton("Ok", t, 0f, -260f, 160f, 60f, oc);
		});
	}

	/// <summary>The hero and army screens (each opens the other).</summary>
	public static HeroPopup HeroPopupPrefab()
	{
		return Build.Popup<HeroPopup>("HeroPopup", (p, t, oc) =>
		{
			p.level = Build.TextMesh("Level", t, "", oc, -250f, 280f);
			p.xp = Build.TextMesh("XP", t, "", oc, -250f, 240f);
			p.xpFill = Build.Sprite<PPCroppedSprite>("XPFill", t, "xp_fill", oc, null, -250f, 210f);
			p.attributesContainer = Build.Obj("Attributes", t, -300f, 0f).transform;
			// Adds one attribute row for each PlayerAttribute value, named after it and placed at
			// y 140 - 70i, which gives rows at 140, 70, 0 and so on.
			var attributes = (PlayerAttribute[])Enum.GetValues(typeof(PlayerAttribute));
			for (var i = 0; i < attributes.Length; i++)
			{
				var a = Build.Add<HeroPopupAttribute>(attributes[i].ToString(), p.attributesContainer, null, 0f, 140f - 70f * i);
				a.attribute = attributes[i];
				a.icon = Build.Sprite("Icon", a.transform, "", oc);
				// The value text starts as a format string with three placeholders rather than a
				// number.
				a.value = Build.Text("Value", a.transform, "{0}: {1} {2}", oc, 120f, 0f);
				a.hintButton = Build.SpriteButton("Hint", a.transform, 0f, 0f, 60f, 60f, oc);
			}
			p.slotPrototype = HeroSlotPrefab();
			p.slotContainers = new Transform[GameData.Player.ItemSlotCount];
			for (var i = 0; i < p.slotContainers.Length; i++)
			{
				// Slot containers go in two columns at x 100 and 250, in rows 150 apart starting
				// from y 100, so i = 3 gives (250, -50). Each is named by casting i to
				// PlayerItemSlot, which yields the bare number for a value that enum does not
				// name.
				p.slotContainers[i] = Build.Obj(((PlayerItemSlot)i).ToString(), t, 100f + 150f * (i % 2), 100f - 150f * (i / 2)).transform;
			}
			p.itemsPopupPrototype = HeroItemsPopupPrefab();
			p.tooltipPrototype = TooltipPrefab("Tooltip");
			p.okButton = Build.SpriteButton("Ok", t, 0f, -280f, 160f, 60f, oc);
			p.armyButton = Build.SpriteButton("Army", t, 300f, -280f, 160f, 60f, oc);
			// The army popup is built last and receives this hero popup, so each prototype refers
			// to the other.
			p.armyPopupPrototype = ArmyPopupPrefab(p);
		});
	}

	static ArmyPopup ArmyPopupPrefab(HeroPopup hero)
	{
		return Build.Popup<ArmyPopup>("ArmyPopup", (p, t, oc) =>
		{
			p.heroPopupPrototype = hero;
			p.tutorialMessagePrototype = TutorialMessagePrefab();
			// The small slot prototype shows a unit icon, with a remove icon at its top right (40,
			// 40) and a 120×120 button.
			p.smallSlotPrototype = Build.Prefab("ArmySlot", s =>
			{
				var u = s.gameObject.AddComponent<ArmyPopupUnitSmall>();
				var uoc = u.opacityController = s.gameObject.AddComponent<PPOpacityController>();
				u.icon = Build.Sprite("Icon", s, "", uoc);
				u.removeIcon = Build.Sprite("RemoveIcon", s, "remove", uoc, null, 40f, 40f);
				u.button = Build.SpriteButton("Remove", s, 0f, 0f, 120f, 120f, uoc);
				return u;
			});
			p.bigSlotPrototype = Build.Prefab("ArmyUnit", s =>
			{
				var u = s.gameObject.AddComponent<ArmyPopupUnitBig>();
				var uoc = u.opacityController = s.gameObject.AddComponent<PPOpacityController>();
				u.icon = Build.Sprite("Icon", s, "", uoc);
				u.star = Build.Sprite("Star", s, "star_1", uoc, null, -50f, 50f);
				u.count = Build.TextMesh("Count", s, "", uoc, 0f, -60f);
				u.button = Build.SpriteButton("Select", s, 0f, -20f, 150f, 120f, uoc);
				u.helpButton = Build.SpriteButton("Help", s, 0f, 70f, 40f, 40f, uoc);
				return u;
			});
			// A locked big slot is only a "slot_locked" sprite.
			p.bigSlotLockedPrototype = Build.Prefab("ArmyLocked", s => Build.SpriteOn<PPSprite>(s.gameObject, "slot_locked"));
			// GameData.Player.SlotCount small slots form one row at y 220, spaced 150 apart
			// starting from x -300.
			p.smallSlots = Build.Places("Slot", t, GameData.Player.SlotCount, i => new Vector2(-300f + 150f * i, 220f));
			// Eight big slots in two rows of four, at x -300, -100, 100 and 300 and at y 20 and
			// -180, so i = 5 gives (-100, -180).
			p.bigSlots = Build.Places("Unit", t, 8, i => new Vector2(-300f + 200f * (i % 4), 20f - 200f * (i / 4)));
			p.starCount = Build.TextMesh("Stars", t, "", oc, 420f, 220f);
			p.starSprite = "star";
			p.okButton = Build.SpriteButton("Ok", t, 0f, -320f, 160f, 60f, oc);
			p.heroButton = Build.SpriteButton("Hero", t, -400f, -320f, 160f, 60f, oc);
		});
	}
}
