// Scene builders for the start, main menu, comics, demo end and test screens (the engine's part: objects and
// the fields the scripts look up, blank art).
using System.Linq;
using RalteNex;
using UnityEngine;

public partial class GameHost
{
	/// <summary>The scenes the start lists (the test screens' names are the host's own).</summary>
	public static readonly string[] StartLevels =
	{
		"mainmenu", "comics_start", "worldmap", "comics_end", "demo_end", "mainmenu_sound",
		"mouse_test", "png_load_test", "prefab_active_test", "test_displays", "test_texture_loading",
	};

	static void RegisterMenuScenes()
	{
		// The start scene lays out one button for each StartLevels entry and sets SendMessageOnTap
		// on each.
		EngineHost.RegisterScene("start", () =>
		{
			Build.MainCamera();
			var screen = Build.Add<StartScreen>("StartScreen");
			for (var i = 0; i < StartLevels.Length; i++)
			{
				// With 11 entries at four to a row, the rows hold 4, 4 and 3, so entry 10 lands at
				// x 125 and y 50 (250 - 100·2).
				LevelButton(screen.transform, i, 250f, 100f, 60f, StartLevels[i]).SendMessageOnTap = true;
			}
		});
		// The main menu is built by BuildMainMenu, under the scene name that MainMenuScreen
		// declares.
		EngineHost.RegisterScene(MainMenuScreen.sceneName, BuildMainMenu);
		EngineHost.RegisterScene("comics_start", () =>
		{
			Build.MainCamera();
			Build.Add<ComicsScreen1>("ComicsScreen", null, c =>
			{
				// The opening comics use only the narrator chat; the closing comics below also get
				// the world map chat with portraits, and use the narrator chat as their big chat.
				c.chatPrototype = ChatComicsPrototype();
				c.frame1 = Build.Texture("Comics/start_1");
				c.frame2 = Build.Texture("Comics/start_2");
				c.frame3 = Build.Texture("Comics/start_3");
			});
		});
		EngineHost.RegisterScene("comics_end", () =>
		{
			Build.MainCamera();
			Build.Add<ComicsScreen2>("ComicsScreen", null, c =>
			{
				c.chatPrototype = WorldMapPrefabs.ChatPrefab();
				c.bigChatPrototype = ChatComicsPrototype();
				c.frame1 = Build.Texture("Comics/end_1");
				c.frame2 = Build.Texture("Comics/end_2");
			});
		});
		EngineHost.RegisterScene("demo_end", () =>
		{
			var cam = Build.MainCamera();
			// The demo texture is registered when this scene is built, under a name ending in the
			// current locale code, so it matches whichever locale is active at that moment.
			var code = Localization.GetLocaleCode(Localization.currentLocale);
			EngineHost.RegisterResource("DemoData/full_" + code, () => new Texture2D(1364, 768) { name = "DemoData/full_" + code });
			var background = Build.Add<PPBackgroundArea>("Background", null, b => b.enabled = false, 0f, 0f, 50f);
			Build.Add<DemoEndScreen>("DemoEndScreen", null, d =>
			{
				d.background = background;
				d.camera = cam;
			});
		});
		EngineHost.RegisterScene("mainmenu_sound", () =>
		{
			Build.MainCamera();
			var screen = Build.Add<MainMenuSoundScreen>("MainMenuSoundScreen");
			screen.background = Build.Add<PPBackground>("Background", screen.transform, b => b.size = new Vector2(1024f, 768f), 0f, 0f, 50f);
			screen.levels = Build.Obj("Levels", screen.transform).transform;
			// Scenes by name (Index -1), then the battles the world map names (Index 0 and up).
			var levels = StartLevels.Where(l => l != "mainmenu_sound").Select(l => (l, -1)).Concat(BattleMissions().Select((m, i) => (m, i))).ToArray();
			// Removing this scene from StartLevels leaves ten names, so the first battle takes
			// grid position 10, which is the third row's third column.
			for (var i = 0; i < levels.Length; i++)
			{
				// LevelButton sets Tag to the name, and Index is then overwritten with the paired
				// value.
				LevelButton(screen.levels, i, 300f, 70f, 50f, levels[i].Item1).Index = levels[i].Item2;
			}
		});
		RegisterScreen<MouseTest>("mouse_test");
		RegisterScreen<PngLoadTest>("png_load_test");
		EngineHost.RegisterScene("prefab_active_test", () =>
		{
			Build.MainCamera();
			var prefab = Build.Add<PrefabActiveTest>("Prefab");
			// The PrefabActiveTest object is deactivated before PrefabActiveTest2 receives it in
			// its start field.
			prefab.gameObject.SetActive(false);
			Build.Add<PrefabActiveTest2>("PrefabActiveTest2", null, t => t.start = prefab.gameObject);
		});
		RegisterScreen<TestDisplays>("test_displays");
		EngineHost.RegisterScene("test_texture_loading", () =>
		{
			Build.MainCamera();
			var bg = Build.Add<PPBackground>("Background", null, b => b.size = new Vector2(512f, 512f), 0f, 0f, 50f);
			Build.Add<TestTextureLoading>("TestTextureLoading", null, t => t.bg = bg);
		});
	}

	/// <summary>A scene of the main camera and one script (on an object named as its class).</summary>
	static void RegisterScreen<T>(string scene) where T : MonoBehaviour
	{
		// The object is named after the script's class, for example "MouseTest".
		EngineHost.RegisterScene(scene, () =>
		{
			Build.MainCamera();
			Build.Add<T>(typeof(T).Name);
		});
	}

	/// <summary>The i-th "Level" button of a scene list (four a row) that carries the scene's name and shows it.</summary>
	static PPSpriteButton LevelButton(Transform parent, int i, float top, float step, float height, string scene)
	{
		// The column comes from i % 4 and the row from the integer division i / 4, so i = 5 gives
		// x -375 + 250 = -125 and y top - step; Tag holds the scene name and a child text shows
		// it.
		var button = Build.SpriteButton("Level", parent, -375f + 250f * (i % 4), top - step * (i / 4), 200f, height, null, b => b.Tag = scene);
		Build.Text("Name", button.transform, scene);
		return button;
	}

	/// <summary>The battle scenes (the others registered), for the sound menu's list.</summary>
	static string[] BattleMissions()
	{
		// Takes every registered scene name that is neither in StartLevels nor "start". Except
		// also drops duplicates and keeps the order of SceneNames, and the list is read when
		// called, so it holds the scenes registered by that time.
		return EngineHost.SceneNames.Except(StartLevels).Where(n => n != "start").ToArray();
	}

	static void BuildMainMenu()
	{
		Build.MainCamera();
		// The main menu keeps three panels (start, save slots and difficulties), each with its own
		// opacity controller and each left inactive; the icon buttons further down sit near the
		// screen's edges.
		var menu = Build.Add<MainMenuScreen>("MainMenuScreen");
		var root = menu.transform;
		menu.background = Build.Add<PPBackgroundArea>("Background", root, b =>
		{
			b.textureBundle = Build.Texture("MainMenu/background");
			b.enabled = false;
		}, 0f, 0f, 50f);

		var start = Build.Add<MainMenuPanel>("StartPanel", root);
		start.opacityController = Build.Opacity("Opacity", start.transform);
		start.logo = Build.Sprite("Logo", start.transform, null, start.opacityController, null, 0f, 200f);
		start.startButton = Build.SpriteButton("Start", start.transform, 0f, 50f, 240f, 60f, start.opacityController);
		start.creditsButton = Build.SpriteButton("Credits", start.transform, 0f, -30f, 240f, 60f, start.opacityController);
		start.exitButton = Build.SpriteButton("Exit", start.transform, 0f, -110f, 240f, 60f, start.opacityController);
		start.gameObject.SetActive(false);
		menu.startBig = start;

		// The slots panel's third position value is -1 and the difficulties panel's is -2, while
		// the background's is 50.
		var slots = Build.Add<MainMenuSlots>("Slots", root, null, 0f, 0f, -1f);
		slots.opacityController = Build.Opacity("Opacity", slots.transform, 0f);
		slots.slots = new MainMenuSlot[3];
		for (var i = 0; i < 3; i++)
		{
			// Buttons Slot1 to Slot3 sit at x -300, 0 and 300, and index i is stored on each
			// MainMenuSlot.
			var button = Build.SpriteButton("Slot" + (i + 1), slots.transform, -300f + 300f * i, 0f, 260f, 300f, slots.opacityController);
			var slot = slots.slots[i] = button.gameObject.AddComponent<MainMenuSlot>();
			slot.index = i;
			slot.button = button;
			slot.deleteButton = Build.SpriteButton("Delete", button.transform, 0f, -180f, 120f, 50f, slots.opacityController, b => b.IsEnabled = false);
			// The slot button and its delete button, which starts disabled, both reference the
			// same MainMenuSlot, so a tap on either leads back to that slot.
			button.ComponentReference = slot.deleteButton.ComponentReference = slot;
			slot.newGame = Build.Text("NewGame", button.transform, "New game", slots.opacityController);
			// The level and gold texts sit under the Continue opacity controller, so they fade as
			// one group, apart from the New game text.
			slot.continueGame = Build.Opacity("Continue", button.transform, 0f, slots.opacityController);
			slot.level = Build.Text("Level", slot.continueGame.transform, "", slot.continueGame, 0f, 40f);
			slot.gold = Build.Text("Gold", slot.continueGame.transform, "", slot.continueGame, 0f, -40f);
		}
		slots.backButton = Build.SpriteButton("Back", slots.transform, 0f, -300f, 200f, 60f, slots.opacityController);
		slots.gameObject.SetActive(false);
		menu.slots = slots;

		var difficulties = Build.Add<MainMenuDifficulties>("Difficulties", root, null, 0f, 0f, -2f);
		difficulties.opacityController = Build.Opacity("Opacity", difficulties.transform, 0f);
		var names = new[] { "Back", "Easy", "Normal", "Hard" };
		// Button 0 is Back at (0, -300) with Index -1; Easy, Normal and Hard follow at x -300, 0
		// and 300 with Index 0, 1 and 2, the same numbering the settings difficulty popup uses.
		difficulties.buttons = names.Select((n, i) => Build.SpriteButton(n, difficulties.transform, i == 0 ? 0f : -300f + 300f * (i - 1), i == 0 ? -300f : 0f, 240f, 200f, difficulties.opacityController, b => b.Index = i - 1)).ToArray();
		difficulties.gameObject.SetActive(false);
		menu.difficulties = difficulties;

		menu.settingsButton = Build.SpriteButton("Settings", root, 450f, 330f, 80f, 80f);
		menu.facebookButton = Build.SpriteButton("Facebook", root, -450f, -330f, 80f, 80f);
		menu.twitterButton = Build.SpriteButton("Twitter", root, -360f, -330f, 80f, 80f);
		menu.vkButtonOpacity = Build.Opacity("VKOpacity", root);
		// Unlike the other icon buttons, VK sits under its own opacity controller, which is kept
		// in vkButtonOpacity.
		menu.vkButton = Build.SpriteButton("VK", menu.vkButtonOpacity.transform, -270f, -330f, 80f, 80f, menu.vkButtonOpacity);
		menu.languageButton = Build.SpriteButton("Language", root, 450f, -330f, 80f, 80f);
		menu.crossPromoTransform = Build.Obj("CrossPromo", root, 450f, 230f).transform;
		menu.crossPromoButton = Build.SpriteButton("CrossPromo", menu.crossPromoTransform, 0f, 0f, 80f, 80f);
		menu.crossPromoNewsNormal = Build.Add<OpacityPulse>("NewsNormal", menu.crossPromoTransform, p => Pulse(p, Build.Sprite("NewsNormal", p.transform)));
		menu.crossPromoNewsMail = Build.Add<OpacityPulse>("NewsMail", menu.crossPromoTransform, p => Pulse(p, Build.Sprite("NewsMail", p.transform)));
		// Both news indicators pulse, but the mail indicator's pulse starts disabled.
		menu.crossPromoNewsMail.enabled = false;
		menu.volumePopup = VolumePopup();
		menu.crossPromoPopup = CrossPromoPopup();
	}

	/// <summary>
	/// Points the pulse at the sprite, with values from 1 to 0.5 and a period of 1.
	/// </summary>
	static void Pulse(OpacityPulse pulse, PPSprite sprite)
	{
		pulse.opaque = sprite;
		pulse.startValue = 1f;
		pulse.stopValue = 0.5f;
		pulse.period = 1f;
	}
}
