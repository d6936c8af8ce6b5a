// Issue 6: the start, the main menu's jobs, the comics, the demo end and the test screens, driven through the host.
using System;
using System.Linq;
using GameData;
using RalteNex;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the menus, comics, demo end and test screens through GameHost commands, the way a player
/// types them, and checks the loaded scene, shown texts and buttons, opened URLs and stored saves.
/// Progress reads a slot's stored "progress" record from the SaveManager, so the checks see what
/// was written and not what is in memory. SavedGame leaves a save in the first slot and returns to
/// the main menu; several tests start there.
/// </summary>
public class MenuTests : GameTest
{
	static string Level => Application.loadedLevelName;

	static ElementaryType Progress(int slot)
	{
		// The slot's record is loaded from storage, and its "progress" dictionary is read.
		return GlobalSingletonBehaviour<SaveManager>.current.Load(SaveManager.MakeSlotName("Save", slot)).Dictionary("progress");
	}

	static bool Shown(string button)
	{
		return GameHost.Buttons().Any(b => b.name == button);
	}

	/// <summary>Starts a new game in the first slot (no save yet) and comes back to the main menu.</summary>
	void SavedGame()
	{
		Start("mainmenu");
		Run("tap Start", "wait 1", "tap Easy", "wait 1");
		Assert.Equal("comics_start", Level);
		Load("mainmenu");
	}

	void Load(string scene)
	{
		EngineHost.LoadScene(scene);
		Run("wait 1");
	}

	/// <summary>Taps through a comics until the next scene; returns what was shown.</summary>
	string TapThrough(string scene)
	{
		var shown = "";
		// After at most 30 taps the loop stops, even if the scene never changes; each pass adds
		// what was shown after the tap.
		for (var i = 0; i < 30 && Level == scene; i++)
		{
			shown += Run("wait 1", "tap 512 384", "show");
		}
		return shown;
	}

	[Fact]
	public void StartListsEveryScreenAndOpensTheMainMenu()
	{
		Start("start");
		Run("tap Level 1", "wait 1");
		Assert.Equal("mainmenu", Level);
		NoErrors();
	}

	[Fact]
	public void NewGameSavesTheDifficultyAndGoesThroughTheComicsToTheWorldMap()
	{
		Start("mainmenu");
		Run("tap Start", "wait 1", "tap Hard", "wait 1");
		Assert.Equal("comics_start", Level);
		var shown = TapThrough("comics_start");
		Assert.Contains("A young knight", shown);
		Assert.Equal("worldmap", Level);
		// Hard is stored as 2; the default of -1 makes a missing key fail.
		Assert.Equal(2, Progress(0).Int("difficulty", -1));
		// The default of true makes a missing value fail.
		Assert.False(Progress(0).Bool("disableTutorial", true));
		NoErrors();
	}

	[Theory]
	[InlineData("Yes", false)]
	[InlineData("No", true)]
	public void NewGameBesideASavedSlotAsksForTheTutorial(string answer, bool disabled)
	{
		SavedGame();
		// Slot2 is save slot 1, next to the slot 0 made by SavedGame.
		Run("tap Start", "wait 1", "tap Slot2", "wait 1", "tap Hard", "wait 1");
		Assert.Contains(GameHost.Texts(), t => t.Value == "Show the tutorial hints?");
		Run("tap " + answer, "wait 1");
		Assert.Equal("comics_start", Level);
		Assert.Equal(2, Progress(1).Int("difficulty", -1));
		// The default is the opposite of the expected value, so an absent key fails.
		Assert.Equal(disabled, Progress(1).Bool("disableTutorial", !disabled));
		// Slot 0 keeps the Easy difficulty, 0, from SavedGame.
		Assert.Equal(0, Progress(0).Int("difficulty", -1));
		NoErrors();
	}

	[Fact]
	public void ContinueASavedSlotOpensTheWorldMap()
	{
		SavedGame();
		Run("tap Start", "wait 1");
		Assert.Contains(GameHost.Texts(), t => t.Key.EndsWith("Slot1/Continue/Level") && t.Value == "1");
		Run("tap Slot1", "wait 2");
		Assert.Equal("worldmap", Level);
		// The Slot1 button is save slot 0.
		Assert.Equal(0, GlobalSingletonBehaviour<SaveManager>.current.currentSlot);
		NoErrors();
	}

	[Fact]
	public void DeleteASlotAsksFirst()
	{
		SavedGame();
		Run("tap Start", "wait 1", "tap Slot1/Delete", "wait 1", "tap No", "wait 1");
		Assert.NotNull(GameData.Save.PeekPlayerAtSlot(0));
		Run("tap Slot1/Delete", "wait 1", "tap Yes", "wait 1");
		Assert.Null(GameData.Save.PeekPlayerAtSlot(0));
		Assert.Contains(GameHost.Texts(), t => t.Key.EndsWith("Slot1/NewGame"));
		// Once the slot is empty, its Delete button is gone.
		Assert.False(Shown("Delete"));
		NoErrors();
	}

	[Fact]
	public void BackLeavesTheDifficultyAndSlotPanels()
	{
		Start("mainmenu");
		Run("tap Start", "wait 1");
		Assert.True(Shown("Easy") && !Shown("Start"));
		Run("tap Back", "wait 1");
		Assert.True(Shown("Slot1") && !Shown("Easy"));
		Run("tap Back", "wait 1");
		Assert.True(Shown("Start") && !Shown("Slot1"));
		NoErrors();
	}

	[Fact]
	public void CreditsOpenAndClose()
	{
		Start("mainmenu");
		Run("tap Credits", "wait 1");
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<CreditsPopup>());
		Run("tap Close", "wait 1");
		Assert.Null(UnityEngine.Object.FindObjectOfType<CreditsPopup>());
		NoErrors();
	}

	[Fact]
	public void VolumesAreSetAndKept()
	{
		Start("mainmenu");
		Run("tap Settings", "wait 1", "tap Music/Less", "tap Music/Less", "tap Sound/Less", "tap Close", "wait 1");
		Assert.Null(UnityEngine.Object.FindObjectOfType<SettingsVolumePopup>());
		EngineHost.Shutdown();
		// A new host reloads the settings from the same data folder. Two Less taps leave music at
		// 0.8 and one leaves sound at 0.9, so the volumes were kept.
		new GameHost(DataFolder);
		Assert.Equal(0.8f, PPSoundManager.current.musicVolume, 3);
		Assert.Equal(0.9f, PPSoundManager.current.soundVolume, 3);
	}

	[Fact]
	public void SocialButtonsOpenTheirPagesAndReportTheAchievement()
	{
		Start("mainmenu");
		Run("tap Facebook", "tap Twitter", "wait 1");
		// Each social button opens its page, in tap order.
		Assert.Equal(new[] { "https://facebook.example/pages/studio-page", "https://twitter.example/StudioPage" }, EngineHost.OpenedUrls);
		// Tapping a social button stores the Social achievement as achieved.
		Assert.Contains(new System.Collections.Generic.KeyValuePair<string, bool>(Achievement.Social, true), SteamStandIn.StoredAchievements);
		NoErrors();
	}

	[Fact]
	public void CrossPromoShowsTheManifestsBannersAndOpensATappedOne()
	{
		Start("mainmenu");
		Run("tap CrossPromo", "wait 2");
		var banners = UnityEngine.Object.FindObjectsOfType<CrossPromoBannerDisplay>().Select(b => b.banner.id).OrderBy(id => id);
		// The three banners are sorted by id so their order does not matter.
		Assert.Equal(new[] { "cards", "castle", "islands" }, banners);
		Run("tap Banner", "wait 1");
		Assert.Equal(new[] { "https://games.example/castle" }, EngineHost.OpenedUrls);
		// a sideways drag over the big banner brings the next one
		Run("drag 712 444 412 444", "wait 2");
		Assert.Equal("islands", UnityEngine.Object.FindObjectsOfType<CrossPromoBannerDisplay>().Single(b => b.current).banner.id);
		Run("tap Close", "wait 1");
		Assert.Null(UnityEngine.Object.FindObjectOfType<CrossPromoPopup>());
		NoErrors();
	}

	[Fact]
	public void ExitQuits()
	{
		Start("mainmenu");
		// The host's output for the tap mentions quit, and the engine records the quit request.
		Assert.Contains("quit", Run("tap Exit"));
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void ComicsEndTellsItsStoryAndReturnsToTheMainMenu()
	{
		Start("comics_end");
		var shown = TapThrough("comics_end");
		Assert.Equal("mainmenu", Level);
		Assert.Contains("We follow you, my lord!", shown);
		Assert.Contains("The story will be continued.", shown);
		// No unresolved "Comics." message keys appear in the shown text.
		Assert.DoesNotContain("Comics.", shown);
		NoErrors();
	}

	[Fact]
	public void DemoEndClearsItsSlotAndATapOpensItsPageAndTheMainMenu()
	{
		SavedGame();
		Load("demo_end");
		// Loading demo_end alone deletes slot 0's save.
		Assert.Null(GameData.Save.PeekPlayerAtSlot(0));
		Run("tap 512 384", "wait 1");
		Assert.Equal(new[] { "http://www.studio.example/" }, EngineHost.OpenedUrls);
		Assert.Equal("mainmenu", Level);
		NoErrors();
	}

	void FromStart(string scene)
	{
		Load("start");
		// The start buttons count from 1, so the scene's index in GameHost.StartLevels gets 1
		// added.
		Run("tap Level " + (Array.IndexOf(GameHost.StartLevels, scene) + 1), "wait 3");
		Assert.Equal(scene, Level);
	}

	[Fact]
	public void TestScreensDoWhatTheirScriptsSay()
	{
		Start("start");
		FromStart("mainmenu_sound");
		Run("tap Level 1", "wait 1");
		Assert.Equal("mainmenu", Level);
		FromStart("mainmenu_sound");
		// The sprite button with Index 0 is found. It is then tapped by its 1-based position among
		// all buttons, and its Tag names the scene it loads.
		var battle = GameHost.Buttons().OfType<PPSpriteButton>().First(b => b.Index == 0);
		Host.Tap("Level", GameHost.Buttons().ToList().IndexOf(battle) + 1);
		Run("wait 1");
		Assert.Equal(battle.Tag, Level);

		FromStart("png_load_test");
		var sprites = UnityEngine.Object.FindObjectsOfType<MeshRenderer>().Where(r => r.name == "Sprite").ToList();
		// The PNG test screen shows 9 sprites, each with a 64-pixel-wide texture.
		Assert.Equal(9, sprites.Count);
		Assert.All(sprites, r => Assert.Equal(64, r.sharedMaterial.mainTexture.width));

		FromStart("test_texture_loading");
		Assert.Equal(64, UnityEngine.Object.FindObjectOfType<TestTextureLoading>().bg.GetComponent<MeshRenderer>().sharedMaterial.mainTexture.width);
		NoErrors();
	}
}
