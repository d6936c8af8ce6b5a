/*
 * Drives the main menu scene. Start plays the title music, fits the background to the screen,
 * wires every button, decides whether the cross-promo and VK controls appear, and hides the loader
 * once textures and sounds finish loading. Panels switch by setting opacity and adding or removing
 * fades: start panel, save slots, difficulty picker. The start button goes to the slot list if any
 * slot holds a saved game, otherwise straight to difficulty on slot 0. Choosing a difficulty
 * starts a new game, asking first about the tutorial when other saves exist. Slot deletion and the
 * tutorial question each wait on a PromptPopup in a coroutine.
 */
using System;
using System.Collections;
using GameData;
using RalteNex;
using UnityEngine;

public class MainMenuScreen : MonoBehaviour
{
	public const string sceneName = "mainmenu";
	
	public PPBackgroundArea background;
	public MainMenuSlots slots;
	public MainMenuDifficulties difficulties;
	public MainMenuLanguages languages;
	public MainMenuPanel startSmall;
	public MainMenuPanel startBig;
	public PPButtonBase settingsButton;
	public PPButtonBase facebookButton;
	public PPButtonBase twitterButton;
	public PPOpacityController vkButtonOpacity;
	public PPButtonBase vkButton;
	public PPSprite languageIcon;
	public PPButtonBase languageButton;
	public TextMesh languageText;
	public PPButtonBase crossPromoButton;
	public Transform crossPromoTransform;
	public OpacityPulse crossPromoNewsNormal;
	public OpacityPulse crossPromoNewsMail;
	public SettingsVolumePopup volumePopup;
	public CrossPromoPopup crossPromoPopup;
	
	private IEnumerator Start()
	{
		GlobalSingletonBehaviour<PPSoundManager>.current.PlayMusic("Music/Title", true);
		
		var cam = AutoSingletonBehaviour<PPGraphicsCore>.current.camera;
		// Crops the background image horizontally to fit the screen. At aspect 4/3, u = 1.333 ×
		// 768 / 1364 ≈ 0.751 and the x offset is ≈ 0.125. From an aspect of about 1.776 upward, u
		// is 1 and the whole width shows.
		var u = Mathf.Min(cam.aspect * 768f / 1364f, 1f);
		background.uvArea = new Rect(0.5f * (1f - u), 0f, u, 1f);
		background.size = new Vector2(2f * cam.orthographicSize * cam.aspect, 2f * cam.orthographicSize);
		background.enabled = true;
		
		difficulties.gameObject.SetActive(true);
		slots.gameObject.SetActive(true);
		
		// The loader is taken here and hidden only at the end of Start, after loading settles.
		var loader = Loader.FinishLoading();
		
		slots.backButton.Tap = OnSlotBackTap;
		foreach (var slot in slots.slots)
		{
			slot.button.Tap = OnSlotTap;
			slot.deleteButton.Tap = OnSlotDeleteTap;
		}
		
		foreach (var difficultyButton in difficulties.buttons)
		{
			difficultyButton.Tap = OnDifficultyTap;
		}
		
		var mainCamera = Camera.main;
		var originalSize = AutoSingletonBehaviour<PPGraphicsCore>.current.originalCameraSize;
		// The scale is the camera's orthographic size over the original size; for example, 6 / 5 =
		// 1.2. It stays 1 when the two are approximately equal.
		var scale = !Mathf.Approximately(mainCamera.orthographicSize, originalSize)
			? mainCamera.orthographicSize / originalSize
			: 1f;
		
		startBig.startButton.Tap = OnStartTap;
		startBig.creditsButton.Tap = OnCreditsTap;
		startBig.exitButton.Tap = b => Application.Quit();
		startBig.logo.scale *= scale;
		startBig.gameObject.SetActive(true);
		
		Destroy(languageButton.gameObject);
		
		settingsButton.Tap = OnSettingsTap;
		facebookButton.Tap = OnFacebookTap;
		twitterButton.Tap = OnTwitterTap;
		
		// Outside the Russian locale, the VK button gets no tap handler and is hidden through its
		// opacity.
		if (Localization.currentLocale == SystemLanguage.Russian)
		{
			vkButton.Tap = OnVKTap;
		}
		else
		{
			vkButtonOpacity.opacity = 0f;
		}
		
		if (GlobalSingletonBehaviour<CrossPromoManager>.current.isConfigured)
		{
			var factor = cam.orthographicSize / AutoSingletonBehaviour<PPGraphicsCore>.current.originalCameraSize;
			// The cross-promo button shrinks on smaller camera sizes but never grows above 1.
			if (factor < 1f)
			{
				crossPromoTransform.localScale = new Vector3(factor, factor, 1f);
			}
			crossPromoButton.Tap = OnCrossPromoTap;
			StartCoroutine(CheckPromo());
		}
		else
		{
			Destroy(crossPromoButton.gameObject);
		}
		
		// After one frame, unused textures are unloaded, and the loader hides only when no texture
		// or sound loading remains.
		yield return null;
		
		GlobalSingletonBehaviour<PPTextureManager>.current.UnloadUnusedTextures();
		
		while (GlobalSingletonBehaviour<PPTextureManager>.current.isLoading ||
				GlobalSingletonBehaviour<PPSoundManager>.current.isLoading)
		{
			yield return null;
		}
		
		yield return loader.Hide();
	}
	
	private IEnumerator CheckPromo()
	{
		var promo = GlobalSingletonBehaviour<CrossPromoManager>.current;
		while (promo.isLoading)
		{
			yield return null;
		}
		
		// Once the promo data has loaded, either the popup opens at once or the news indicator
		// switches to its mail variant.
		if (promo.shouldShow)
		{
			var popup = (CrossPromoPopup)Instantiate(crossPromoPopup, new Vector3(0f, 0f, 10f), Quaternion.identity);
			popup.gameObject.SetActive(true);
		}
		else if (promo.hasNewBanners)
		{
			crossPromoNewsNormal.enabled = false;
			crossPromoNewsMail.enabled = true;
		}
	}
	
	private void OnStartTap(PPButtonBase button)
	{
		// A slot counts as saved only when it has a player whose DateSaved is not
		// DateTime.MinValue.
		var hasSavedGame = false;
		for (var slotIndex = 0; slotIndex < SaveManager.SlotCount; slotIndex++)
		{
			var player = Save.PeekPlayerAtSlot(slotIndex);
			if (player != null && player.DateSaved != DateTime.MinValue)
			{
				hasSavedGame = true;
				break;
			}
		}
		
		if (!hasSavedGame)
		{
			GlobalSingletonBehaviour<SaveManager>.current.currentSlot = 0;
			GlobalSingletonBehaviour<SaveManager>.current.ReloadSlotData();
			difficulties.opacityController.opacity = 1f;
			Popup.AddFade(difficulties.transform);
		}
		else
		{
			slots.opacityController.opacity = 1f;
			Popup.AddFade(slots.transform);
		}
		
		// Whichever panel opens, the start panel is hidden.
		startBig.opacityController.opacity = 0f;
	}
	
	private void OnCreditsTap(PPButtonBase button)
	{
		CreditsPopup.Create(10f);
	}
	
	private void OnSettingsTap(PPButtonBase button)
	{
		var popup = (SettingsVolumePopup)Instantiate(volumePopup, new Vector3(0f, 0f, 10f), Quaternion.identity);
		popup.gameObject.SetActive(true);
	}
	
	private void OnFacebookTap(PPButtonBase button)
	{
		// The achievement is reported before the page is opened. Two addresses are tried in turn,
		// and if both fail nothing else happens.
		AchievementManager.ReportAchievement("social");
		if (PlatformUtilities.OpenUrl("https://facebook.example/pages/studio-page"))
		{
			return;
		}
		if (PlatformUtilities.OpenUrl("http://facebook.example/pages/studio-page"))
		{
			return;
		}
	}
	
	private void OnTwitterTap(PPButtonBase button)
	{
		AchievementManager.ReportAchievement("social");
		if (PlatformUtilities.OpenUrl("https://twitter.example/StudioPage"))
		{
			return;
		}
		if (PlatformUtilities.OpenUrl("http://twitter.example/StudioPage"))
		{
			return;
		}
	}
	
	private void OnVKTap(PPButtonBase button)
	{
		AchievementManager.ReportAchievement("social");
		if (PlatformUtilities.OpenUrl("http://vk.example/studiopage"))
		{
			return;
		}
	}
	
	private void OnCrossPromoTap(PPButtonBase button)
	{
		StatisticsManager.current.LogCrossPromoTap();
		// Tapping resets the news indicator back to normal.
		crossPromoNewsNormal.enabled = true;
		crossPromoNewsMail.enabled = false;
		var popup = (CrossPromoPopup)Instantiate(crossPromoPopup, new Vector3(0f, 0f, 10f), Quaternion.identity);
		popup.gameObject.SetActive(true);
	}
	
	private void OnSlotTap(PPButtonBase button)
	{
		var slot = (MainMenuSlot)button.ComponentReference;
		GlobalSingletonBehaviour<SaveManager>.current.currentSlot = slot.index;
		GlobalSingletonBehaviour<SaveManager>.current.ReloadSlotData();
		
		// Here only a null player counts as empty, unlike the DateSaved test in OnStartTap. A
		// non-null player loads the world map.
		if (Save.PeekPlayerAtSlot(slot.index) == null)
		{
			difficulties.opacityController.opacity = 1f;
			slots.opacityController.opacity = 0f;
			Popup.AddFade(difficulties.transform);
			Popup.RemoveFade(slots.transform);
			return;
		}
		
		Loader.LoadLevel("worldmap");
	}
	
	private void OnSlotBackTap(PPButtonBase button)
	{
		startBig.opacityController.opacity = 1f;
		Popup.RemoveFade(slots.transform);
		slots.opacityController.opacity = 0f;
	}
	
	private void OnSlotDeleteTap(PPButtonBase button)
	{
		StartCoroutine(DeleteCoroutine(button));
	}
	
	private IEnumerator DeleteCoroutine(PPButtonBase button)
	{
		var popup = PromptPopup.Create(10f, Localization.GetMessage("MainMenu.SlotDeletePrompt"));
		var yes = false;
		// Polls until the popup object is destroyed. A "yes" seen on any frame is kept.
		while (popup)
		{
			if (popup.currentEvent == "yes")
			{
				yes = true;
			}
			yield return null;
		}
		
		if (yes)
		{
			var slot = (MainMenuSlot)button.ComponentReference;
			// Saving null under the slot's name clears the slot, and the slot view is reset to
			// show a new game.
			GlobalSingletonBehaviour<SaveManager>.current.Save(SaveManager.MakeSlotName("Save", slot.index), null);
			GlobalSingletonBehaviour<SaveManager>.current.ReloadSlotData();
			slot.ClearSlot();
		}
	}
	
	private void OnDifficultyTap(PPButtonBase button)
	{
		// Index -1 is the back button, which returns to the slot list.
		if (button.Index == -1)
		{
			slots.opacityController.opacity = 1f;
			difficulties.opacityController.opacity = 0f;
			Popup.AddFade(slots.transform);
			Popup.RemoveFade(difficulties.transform);
			return;
		}
		
		var hasSavedGame = false;
		for (var slotIndex = 0; slotIndex < SaveManager.SlotCount; slotIndex++)
		{
			var player = Save.PeekPlayerAtSlot(slotIndex);
			if (player != null && player.DateSaved != DateTime.MinValue)
			{
				hasSavedGame = true;
				break;
			}
		}
		
		// When any slot already has a save, the tutorial question decides disableTutorial.
		// Otherwise a new game starts with the default setting.
		if (hasSavedGame)
		{
			StartCoroutine(PromptTutorialCoroutine(button));
			return;
		}
		
		Save.Current.Progress.InitializeDifficulty(button.Index);
		Save.Current.Store();
		StatisticsManager.current.LogNewGame(button.Index);
		Loader.LoadLevel("comics_start");
	}
	
	private IEnumerator PromptTutorialCoroutine(PPButtonBase button)
	{
		var popup = PromptPopup.Create(10f, Localization.GetMessage("MainMenu.TutorialPrompt"));
		var yes = false;
		while (popup)
		{
			if (popup.currentEvent == "yes")
			{
				yes = true;
			}
			yield return null;
		}
		
		Save.Current.Progress.InitializeDifficulty(button.Index);
		// Any answer other than "yes", including closing the popup, disables the tutorial.
		Save.Current.Progress.disableTutorial = !yes;
		Save.Current.Store();
		StatisticsManager.current.LogNewGame(button.Index);
		Loader.LoadLevel("comics_start");
	}
	
	private void OnLanguageTap(PPButtonBase button)
	{
		languages.opacityController.opacity = 1f;
	}
	
	private void OnDestroy()
	{
		GlobalSingletonBehaviour<PPTextureManager>.current.IncrementBatch();
	}
}
