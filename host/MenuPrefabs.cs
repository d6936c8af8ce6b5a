// Prefab builders for the menus' popups, the cross-promo banners and the comics' narrator chat (the engine's part:
// objects and the fields the scripts look up, blank art).
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public partial class GameHost
{
	/// <summary>
	/// Registers a builder under each resource name: first the menus' popups, then one blank
	/// texture for each banner image the cross-promo manifest lists. Build.Popup passes each
	/// builder lambda the new script, its transform and an opacity controller. Build.Set then fills
	/// the script field whose name is given as a string.
	/// </summary>
	static void RegisterMenuPrefabs()
	{
		EngineHost.RegisterResource("AlertPopup", () => Build.Popup<AlertPopup>("AlertPopup", (p, t, oc) =>
		{
			Build.Set(p, "_okButton", Build.SpriteButton("OK", t, 0f, -100f, 160f, 60f, oc));
			Build.Set(p, "_messageLabel", Build.TextMesh("Message", t, "", oc, 0f, 50f));
		}).gameObject);
		// Yes and No sit at x -120 and 120, one on each side of the centre, on the row y -100 that
		// the alert popup's OK button also uses.
		EngineHost.RegisterResource("PromptPopup", () => Build.Popup<PromptPopup>("PromptPopup", (p, t, oc) =>
		{
			Build.Set(p, "_yesButton", Build.SpriteButton("Yes", t, -120f, -100f, 160f, 60f, oc));
			Build.Set(p, "_noButton", Build.SpriteButton("No", t, 120f, -100f, 160f, 60f, oc));
			Build.Set(p, "_messageLabel", Build.TextMesh("Message", t, "", oc, 0f, 50f));
		}).gameObject);
		EngineHost.RegisterResource("CreditsPopup", () => Build.Popup<CreditsPopup>("CreditsPopup", (p, t, oc) =>
		{
			// The title is plain text that no field receives, so the close button is the only part
			// the script is given.
			Build.Text("Title", t, "Credits", oc, 0f, 200f);
			Build.Set(p, "_closeButton", Build.SpriteButton("Close", t, 350f, 250f, 60f, 60f, oc));
		}).gameObject);
		EngineHost.RegisterResource("SettingsPopup", () => Build.Popup<SettingsPopup>("SettingsPopup", (p, t, oc) =>
		{
			Build.Set(p, "_closeButton", Build.SpriteButton("Close", t, 250f, 200f, 60f, 60f, oc));
			Build.Set(p, "_volumeButton", Build.SpriteButton("Volume", t, 0f, 80f, 240f, 60f, oc));
			Build.Set(p, "_difficultyButton", Build.SpriteButton("Difficulty", t, 0f, 0f, 240f, 60f, oc));
			Build.Set(p, "_mainMenuButton", Build.SpriteButton("MainMenu", t, 0f, -80f, 240f, 60f, oc));
			// The settings popup carries its own volume and difficulty popup prototypes, and both
			// builders deactivate them before returning.
			Build.Set(p, "_volumePopup", VolumePopup());
			Build.Set(p, "_difficultyPopup", DifficultyPopup());
		}).gameObject);
		// The cross-promo banners' images (served as the game's image cache would): blank, one per name the
		// local manifest gives.
		var manifest = new Uri(CrossPromoUrl());
		// Only a manifest that is a local file and exists is read; any other address, or a missing
		// file, registers no banner textures.
		if (manifest.IsFile && File.Exists(manifest.LocalPath))
		{
			// Picks every "image" or "imageRetina" key that has a string value and captures that
			// value, so "imageRetina": "promo/big.png" registers "promo/big.png".
			foreach (Match m in Regex.Matches(File.ReadAllText(manifest.LocalPath), "\"image(?:Retina)?\"\\s*:\\s*\"([^\"]+)\""))
			{
				var path = m.Groups[1].Value;
				// The texture takes the registered path as its name, and its 600×300 size is the
				// big banner size that CrossPromoPopup sets.
				EngineHost.RegisterResource(path, () => new Texture2D(600, 300) { name = path });
			}
		}
	}

	/// <summary>The volume popup's prototype (inactive), opened from the settings popup and the main menu.</summary>
	static SettingsVolumePopup VolumePopup()
	{
		return Build.Popup<SettingsVolumePopup>("SettingsVolumePopup", (p, t, oc) =>
		{
			Build.Set(p, "_closeButton", Build.SpriteButton("Close", t, 300f, 150f, 60f, 60f, oc));
			Build.Set(p, "_musicControl", VolumeControl("Music", t, oc, 50f));
			Build.Set(p, "_soundControl", VolumeControl("Sound", t, oc, -50f));
			t.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// Builds one volume row at height y: its name at x -330, Less and More buttons at x -250 and
	/// 250 carrying Index -1 and 1, and ten indicators between them.
	/// </summary>
	static SettingsVolumeControl VolumeControl(string name, Transform parent, PPOpacityController opacity, float y)
	{
		var control = Build.Add<SettingsVolumeControl>(name, parent, null, 0f, y);
		Build.Text("Name", control.transform, name, opacity, -330f);
		Build.Set(control, "_leftButton", Build.SpriteButton("Less", control.transform, -250f, 0f, 60f, 60f, opacity, b => b.Index = -1));
		Build.Set(control, "_rightButton", Build.SpriteButton("More", control.transform, 250f, 0f, 60f, 60f, opacity, b => b.Index = 1));
		// Indicator i sits at x -180 + 40i, which runs from -180 for i = 0 to 180 for i = 9,
		// inside the two buttons.
		Build.Set(control, "_indicators", Enumerable.Range(0, 10).Select(i => Build.Sprite("Indicator", control.transform, "indicator", opacity, null, -180f + 40f * i)).ToArray());
		// The lit indicator's sprite is given by name, beside the "indicator" sprite the ten start
		// with, and the click sound is given as a resource path.
		Build.Set(control, "_indicatorOnSprite", "indicator_on");
		Build.Set(control, "_clickSoundName", "Sounds/Click");
		return control;
	}

	static SettingsDifficultyPopup DifficultyPopup()
	{
		return Build.Popup<SettingsDifficultyPopup>("SettingsDifficultyPopup", (p, t, oc) =>
		{
			Build.Set(p, "_closeButton", Build.SpriteButton("Close", t, 300f, 150f, 60f, 60f, oc));
			// Easy, Normal and Hard sit at x -250, 0 and 250, and each Index (0, 1 and 2) is its
			// array position; the cast types the array as PPButtonBase[].
			var buttons = new[] { "Easy", "Normal", "Hard" }.Select((n, i) => (PPButtonBase)Build.SpriteButton(n, t, -250f + 250f * i, 0f, 200f, 100f, oc, b => b.Index = i)).ToArray();
			Build.Set(p, "_difficultyButtons", buttons);
			// Each tick is made a child of its button, so ticks and buttons share indices, and
			// every tick starts invisible at opacity 0.
			var ticks = buttons.Select(b => Build.Sprite("Tick", b.transform, "tick", oc)).ToArray();
			foreach (var tick in ticks)
			{
				tick.opacity = 0f;
			}
			Build.Set(p, "_difficultyTicks", ticks);
			t.gameObject.SetActive(false);
		});
	}

	static CrossPromoPopup CrossPromoPopup()
	{
		return Build.Popup<CrossPromoPopup>("CrossPromoPopup", (p, t, oc) =>
		{
			Build.Set(p, "_closeButton", Build.SpriteButton("Close", t, 420f, 300f, 60f, 60f, oc));
			Build.Set(p, "_bigBannerContainer", Build.Obj("BigBanners", t, 0f, 60f).transform);
			Build.Set(p, "_bigBannerPrototype", Banner("BigBanner", t));
			Build.Set(p, "_bigBannerSize", new Vector2(600f, 300f));
			Build.Set(p, "_bigBannerSpacing", 700f);
			Build.Set(p, "_bigBannerSwitchOffset", 100f);
			var slider = t.gameObject.AddComponent<PanelSlider>();
			// The touch rectangle spans x -300 to 300 and y -90 to 210, which is the 600×300 big
			// banner area centred on the container's y of 60.
			slider.touchArea = new Rect(-300f, -90f, 600f, 300f);
			slider.enabled = false;
			Build.Set(p, "_bigBannerSlider", slider);
			var dot = Build.Sprite("Dot", t, "dot", oc);
			dot.gameObject.SetActive(false);
			Build.Set(p, "_bigBannerDotPrototype", dot);
			Build.Set(p, "_bigBannerDotSpacing", 24f);
			Build.Set(p, "_bigBannerDotContainer", Build.Obj("Dots", t, 0f, -110f).transform);
			Build.Set(p, "_bigBannerDotCurrentSprite", "dot_current");
			// At most three small banners, each 200 wide at a spacing of 240, which leaves 40
			// between them, in a row at y -220.
			Build.Set(p, "_smallBannerMaxCount", 3);
			Build.Set(p, "_smallBannerPrototype", Banner("SmallBanner", t));
			Build.Set(p, "_smallBannerSize", new Vector2(200f, 100f));
			Build.Set(p, "_smallBannerSpacing", 240f);
			Build.Set(p, "_smallBannerContainer", Build.Obj("SmallBanners", t, 0f, -220f).transform);
			t.gameObject.SetActive(false);
		}, 0);
	}

	/// <summary>A banner display prototype (inactive): the banner image, its loading sprite and its button.</summary>
	static CrossPromoBannerDisplay Banner(string name, Transform parent)
	{
		// The banner has its own opacity controller for its image, loader and button; the image
		// background starts disabled, the button starts with IsEnabled false, and the loader has
		// no sprite name.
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
			// The narrator chat gets only the portrait-less message prototype, which
			// ChatMessagePrefab builds with a wrap length of 70, and its typing speed of 40 is
			// below the world map chat's 60.
			chat.chatMessagePrototype = WorldMapPrefabs.ChatMessagePrefab<ChatMessageEmpty>("ChatMessageEmpty");
			chat.typeSpeed = 40f;
			chat.startOffset = -250f;
			return chat;
		});
	}
}
