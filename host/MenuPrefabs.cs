// Prefab builders for the menus' popups, the cross-promo banners and the comics' chats (the engine's part:
// objects and the fields the scripts look up, blank art).
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public partial class GameHost
{
	static void RegisterMenuPrefabs()
	{
		EngineHost.RegisterResource("AlertPopup", () =>
		{
			var popup = Popup<AlertPopup>("AlertPopup", out var opacity);
			Build.Set(popup, "_okButton", Build.SpriteButton("OK", popup.transform, 0f, -100f, 160f, 60f, opacity));
			Build.Set(popup, "_messageLabel", Build.Text("Message", popup.transform, "", opacity, 0f, 50f).textMesh);
			return popup.gameObject;
		});
		EngineHost.RegisterResource("PromptPopup", () =>
		{
			var popup = Popup<PromptPopup>("PromptPopup", out var opacity);
			Build.Set(popup, "_yesButton", Build.SpriteButton("Yes", popup.transform, -120f, -100f, 160f, 60f, opacity));
			Build.Set(popup, "_noButton", Build.SpriteButton("No", popup.transform, 120f, -100f, 160f, 60f, opacity));
			Build.Set(popup, "_messageLabel", Build.Text("Message", popup.transform, "", opacity, 0f, 50f).textMesh);
			return popup.gameObject;
		});
		EngineHost.RegisterResource("CreditsPopup", () =>
		{
			var popup = Popup<CreditsPopup>("CreditsPopup", out var opacity);
			Build.Text("Title", popup.transform, "Credits", opacity, 0f, 200f);
			Build.Set(popup, "_closeButton", Build.SpriteButton("Close", popup.transform, 350f, 250f, 60f, 60f, opacity));
			return popup.gameObject;
		});
		EngineHost.RegisterResource("SettingsPopup", () =>
		{
			var popup = Popup<SettingsPopup>("SettingsPopup", out var opacity);
			Build.Set(popup, "_closeButton", Build.SpriteButton("Close", popup.transform, 250f, 200f, 60f, 60f, opacity));
			Build.Set(popup, "_volumeButton", Build.SpriteButton("Volume", popup.transform, 0f, 80f, 240f, 60f, opacity));
			Build.Set(popup, "_difficultyButton", Build.SpriteButton("Difficulty", popup.transform, 0f, 0f, 240f, 60f, opacity));
			Build.Set(popup, "_mainMenuButton", Build.SpriteButton("MainMenu", popup.transform, 0f, -80f, 240f, 60f, opacity));
			Build.Set(popup, "_volumePopup", VolumePopup().GetComponent<SettingsVolumePopup>());
			Build.Set(popup, "_difficultyPopup", DifficultyPopup());
			return popup.gameObject;
		});
		// The cross-promo banners' images (served as the game's image cache would): blank, one per name the
		// local manifest gives.
		var manifest = new Uri(CrossPromoUrl());
		if (manifest.IsFile && File.Exists(manifest.LocalPath))
		{
			foreach (Match m in Regex.Matches(File.ReadAllText(manifest.LocalPath), "\"image(?:Retina)?\"\\s*:\\s*\"([^\"]+)\""))
			{
				var path = m.Groups[1].Value;
				EngineHost.RegisterResource(path, () => new Texture2D(600, 300) { name = path });
			}
		}
	}

	/// <summary>A popup prefab's root: the popup script and the opacity controller its parts fade with.</summary>
	static T Popup<T>(string name, out PPOpacityController opacity) where T : Popup
	{
		var popup = Build.Add<T>(name);
		opacity = Build.Opacity("Opacity", popup.transform);
		Build.Set(popup, "opacityController", opacity);
		return popup;
	}

	static GameObject VolumePopup()
	{
		var popup = Popup<SettingsVolumePopup>("SettingsVolumePopup", out var opacity);
		Build.Set(popup, "_closeButton", Build.SpriteButton("Close", popup.transform, 300f, 150f, 60f, 60f, opacity));
		Build.Set(popup, "_musicControl", VolumeControl("Music", popup.transform, opacity, 50f));
		Build.Set(popup, "_soundControl", VolumeControl("Sound", popup.transform, opacity, -50f));
		popup.gameObject.SetActive(false);
		return popup.gameObject;
	}

	static SettingsVolumeControl VolumeControl(string name, Transform parent, PPOpacityController opacity, float y)
	{
		var control = Build.Add<SettingsVolumeControl>(name, parent, null, 0f, y);
		Build.Text("Name", control.transform, name, opacity, -330f);
		Build.Set(control, "_leftButton", Build.SpriteButton("Less", control.transform, -250f, 0f, 60f, 60f, opacity, b => b.Index = -1));
		Build.Set(control, "_rightButton", Build.SpriteButton("More", control.transform, 250f, 0f, 60f, 60f, opacity, b => b.Index = 1));
		Build.Set(control, "_indicators", Enumerable.Range(0, 10).Select(i => Build.Sprite("Indicator", control.transform, "indicator", opacity, null, -180f + 40f * i)).ToArray());
		Build.Set(control, "_indicatorOnSprite", "indicator_on");
		Build.Set(control, "_clickSoundName", "Sounds/Click");
		return control;
	}

	static SettingsDifficultyPopup DifficultyPopup()
	{
		var popup = Popup<SettingsDifficultyPopup>("SettingsDifficultyPopup", out var opacity);
		Build.Set(popup, "_closeButton", Build.SpriteButton("Close", popup.transform, 300f, 150f, 60f, 60f, opacity));
		var names = new[] { "Easy", "Normal", "Hard" };
		Build.Set(popup, "_difficultyButtons", names.Select((n, i) => (PPButtonBase)Build.SpriteButton(n, popup.transform, -250f + 250f * i, 0f, 200f, 100f, opacity, b => b.Index = i)).ToArray());
		var ticks = names.Select((n, i) => Build.Sprite("Tick", popup.transform.GetChild(i + 2), "tick", opacity)).ToArray();
		foreach (var tick in ticks)
		{
			tick.opacity = 0f;
		}
		Build.Set(popup, "_difficultyTicks", ticks);
		popup.gameObject.SetActive(false);
		return popup;
	}

	static GameObject CrossPromoPopup()
	{
		var popup = Popup<CrossPromoPopup>("CrossPromoPopup", out var opacity);
		Build.Set(popup, "_closeButton", Build.SpriteButton("Close", popup.transform, 420f, 300f, 60f, 60f, opacity));
		Build.Set(popup, "_bigBannerContainer", Build.Obj("BigBanners", popup.transform, 0f, 60f).transform);
		Build.Set(popup, "_bigBannerPrototype", Banner("BigBanner", popup.transform));
		Build.Set(popup, "_bigBannerSize", new Vector2(600f, 300f));
		Build.Set(popup, "_bigBannerSpacing", 700f);
		Build.Set(popup, "_bigBannerSwitchOffset", 100f);
		var slider = popup.gameObject.AddComponent<PanelSlider>();
		slider.touchArea = new Rect(-300f, -90f, 600f, 300f);
		slider.enabled = false;
		Build.Set(popup, "_bigBannerSlider", slider);
		var dot = Build.Sprite("Dot", popup.transform, "dot", opacity);
		dot.gameObject.SetActive(false);
		Build.Set(popup, "_bigBannerDotPrototype", dot);
		Build.Set(popup, "_bigBannerDotSpacing", 24f);
		Build.Set(popup, "_bigBannerDotContainer", Build.Obj("Dots", popup.transform, 0f, -110f).transform);
		Build.Set(popup, "_bigBannerDotCurrentSprite", "dot_current");
		Build.Set(popup, "_smallBannerMaxCount", 3);
		Build.Set(popup, "_smallBannerPrototype", Banner("SmallBanner", popup.transform));
		Build.Set(popup, "_smallBannerSize", new Vector2(200f, 100f));
		Build.Set(popup, "_smallBannerSpacing", 240f);
		Build.Set(popup, "_smallBannerContainer", Build.Obj("SmallBanners", popup.transform, 0f, -220f).transform);
		popup.gameObject.SetActive(false);
		return popup.gameObject;
	}

	/// <summary>A banner display prototype (inactive): the banner image, its loading sprite and its button.</summary>
	static CrossPromoBannerDisplay Banner(string name, Transform parent)
	{
		var banner = Build.Add<CrossPromoBannerDisplay>(name, parent);
		var opacity = Build.Opacity("Opacity", banner.transform);
		Build.Set(banner, "_opacityController", opacity);
		Build.Set(banner, "_bannerDisplay", Build.Add<PPBackground>("Image", banner.transform, b => b.enabled = false));
		Build.Set(banner, "_loader", Build.Sprite("Loading", banner.transform, null, opacity));
		Build.Set(banner, "_button", Build.Button("Banner", banner.transform, 0f, 0f, 100f, 100f, opacity, b => b.IsEnabled = false));
		banner.gameObject.SetActive(false);
		return banner;
	}

	/// <summary>The comics' narrator chat (no portraits) as a prefab.</summary>
	static ChatComics ChatComicsPrototype()
	{
		return EngineHost.BuildAsset(() =>
		{
			var chat = Build.Add<ChatComics>("ChatComics");
			chat.gameObject.AddComponent<TouchLayerArea>().FullScreen = true;
			chat.opacityController = Build.Opacity("Opacity", chat.transform);
			chat.background = Build.Sprite("Background", chat.transform, null, chat.opacityController);
			chat.chatMessagePrototype = MessageEmpty();
			chat.typeSpeed = 40f;
			chat.startOffset = -250f;
			return chat;
		});
	}

	/// <summary>The speakers' chat (portraits left and right, unrolling background) as a prefab.</summary>
	static Chat ChatPrototype()
	{
		return EngineHost.BuildAsset(() =>
		{
			var chat = Build.Add<Chat>("Chat");
			chat.gameObject.AddComponent<TouchLayerArea>().FullScreen = true;
			chat.opacityController = Build.Opacity("Opacity", chat.transform);
			chat.background = Build.Sprite<PPCroppedSprite>("Background", chat.transform, null, chat.opacityController);
			chat.leftRoll = Build.Sprite("LeftRoll", chat.transform, null, chat.opacityController, null, -400f).transform;
			chat.rightRoll = Build.Sprite("RightRoll", chat.transform, null, chat.opacityController, null, 400f).transform;
			chat.rollStartOffset = 40f;
			chat.typeSpeed = 40f;
			chat.startOffset = -250f;
			chat.chatMessageEmptyPrototype = MessageEmpty();
			var message = Build.Add<ChatMessage>("ChatMessage");
			Message(message);
			message.bubble = Build.Sprite("Bubble", message.transform, null, message.opacityController);
			message.portrait = Build.Sprite("Portrait", message.transform, null, message.opacityController, null, -330f);
			message.portraitTransform = message.portrait.transform;
			message.invertTransforms = new[] { message.portraitTransform };
			chat.chatMessagePrototype = message;
			return chat;
		});
	}

	static ChatMessageEmpty MessageEmpty()
	{
		var message = Build.Add<ChatMessageEmpty>("ChatMessageEmpty");
		Message(message);
		return message;
	}

	static void Message(ChatMessageBase message)
	{
		message.opacityController = Build.Opacity("Opacity", message.transform, 0f);
		message.text = Build.Text("Text", message.transform, "", message.opacityController).textMesh;
		message.fastForward = Build.Sprite("FastForward", message.transform, null, message.opacityController, null, 350f, -40f);
		Build.Set(message, "wrapLength", 50);
	}
}
