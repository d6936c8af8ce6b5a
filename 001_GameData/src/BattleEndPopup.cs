/*
 * Shows the end-of-battle summary and animates it. OnPreConfigure builds the casualty slots for
 * both armies and picks the 5- or 7-slot layout. OnConfigure fills the texts and sets the XP bar
 * to its pre-battle fill. OnAppear starts AnimateCoroutine, which counts up the gold reward, then
 * counts the recovery cost while healing the user's slots, then fills the XP bar and shows any
 * level-up. _userSlots and the XP crop values carry state from configuration into that animation,
 * and the sound requested here is released in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RalteNex;

public class BattleEndPopup : Popup
{
	public PPSpriteBundle bundleFor5;
	public PPSpriteBundle bundleFor7;

	public PPButtonBase okButton;

	public TextMesh titleText;

	public PPTextMesh levelText;
	public PPTextMesh newLevelText;
	public PPTextMesh xpText;
	public PPCroppedSprite xpFill;
	public TextMesh goldText;

	public Transform[] leftSlots5;
	public Transform[] rightSlots5;
	public Transform[] leftSlots7;
	public Transform[] rightSlots7;

	public BattleEndPopupSlot slotPrototype;

	public PPTextMesh recoveryText;
	public PPOpacityController recoveryOpacity;

	public PPTextMesh rewardText;
	public PPOpacityController rewardOpacity;

	[PPSoundAlias]
	public string victorySound;

	public GameObject healParticleReference;

	public System.Action OK;

	private PPSound _victorySound;
	private List<BattleEndPopupSlot> _userSlots;

	private int _xpDiff;
	private int _startXPCrop;
	private int _endXPCrop;

	protected override void OnPreConfigure()
	{
		BattleScene scene = SingletonBehaviour<BattleScene>.current;

		_userSlots = ConfigureSlots(scene.userPlayer, healParticleReference);
		List<BattleEndPopupSlot> enemySlots = ConfigureSlots(scene.cpuPlayer, null);

		// The larger army decides the layout, and both sides use it.
		int totalAmountOfSlots = Mathf.Max(_userSlots.Count, enemySlots.Count);

		PlaceSlots(_userSlots, 	totalAmountOfSlots <= 5 ? leftSlots5 : leftSlots7);
		PlaceSlots(enemySlots, 	totalAmountOfSlots <= 5 ? rightSlots5 : rightSlots7);

		// Only the list is emptied; the placed slot objects stay parented under their locations.
		enemySlots.Clear();

		// In the 7-slot layout, every child sprite still on the 5-slot bundle is switched over,
		// and xpFill is set explicitly as well.
		if (totalAmountOfSlots > 5)
		{
			PPSprite[] sprites = GetComponentsInChildren<PPSprite>();
			foreach (var sprite in sprites)
			{
				if (sprite.spriteBundle == bundleFor5)
				{
					sprite.spriteBundle = bundleFor7;
				}
			}

			xpFill.spriteBundle = bundleFor7;
		}

		_victorySound = GlobalSingletonBehaviour<PPSoundManager>.current.RequestSound(victorySound);
	}

	protected override void OnConfigure()
	{
		GameData.Player playerData = GameData.Save.Current.Player;

		titleText.text = Localization.GetMessage(BattleResult.win ? "BattleEnd.Victory" : "BattleEnd.Defeat");

		goldText.text = "0";

		levelText.text = string.Format(Localization.GetMessage("BattleEnd.Level"), playerData.Level.ToString());
		xpText   .text = string.Format(Localization.GetMessage("BattleEnd.XP"),    BattleResult.xp.ToString());

		Rect sourceRect = xpFill.GetSpriteArea();

		// _xpDiff is the XP span of the current level: the table value at Level minus the value at
		// Level - 1.
		_xpDiff = GameData.Tables.Levels[playerData.Level].XP - GameData.Tables.Levels[playerData.Level - 1].XP;

		// Progress within the level before the battle, clamped to [0, _xpDiff], becomes pixels
		// cropped from the right. With width 100 and a span of 200, progress 50 gives floor(100 *
		// 150 / 200) = 75.
		_startXPCrop = Mathf.Clamp(playerData.XP - BattleResult.xp - GameData.Tables.Levels[playerData.Level - 1].XP, 0 , _xpDiff);
		_startXPCrop = Mathf.FloorToInt(sourceRect.width * (_xpDiff - _startXPCrop) / (_xpDiff));

		// The same conversion after the battle: with progress 150 the end crop is 25, so the bar
		// later grows from 75 to 25 cropped pixels.
		_endXPCrop = Mathf.Clamp(playerData.XP - GameData.Tables.Levels[playerData.Level - 1].XP, 0, _xpDiff);
		_endXPCrop = Mathf.FloorToInt(sourceRect.width * (_xpDiff - _endXPCrop) / (_xpDiff));

		xpFill.crop.right = _startXPCrop;
		xpFill.UpdateCrop();

		recoveryText.text = "0";
		recoveryOpacity.opacity = 0f;

		rewardText.textMesh.text = BattleResult.goldPlus.ToString();
		rewardOpacity.opacity = 0f;
	}

	protected override void OnOpen()
	{
		okButton.Tap = OnButtonOKTap;

		GlobalSingletonBehaviour<PPSoundManager>.current.StopMusic();
		GlobalSingletonBehaviour<PPSoundManager>.current.PlaySound(_victorySound);
	}

	protected override void OnAppear()
	{
		StartCoroutine("AnimateCoroutine");
	}
	
	protected override void OnClose()
	{
		// Unhooks the button and drops the OK callback so neither fires after closing.
		okButton.Tap = null;

		OK = null;
	}

	protected override void OnDestroy()
	{
		GlobalSingletonBehaviour<PPSoundManager>.current.ReleaseSound(_victorySound);

		base.OnDestroy();
	}

	/// <summary>
	/// Slots beyond the number of locations are destroyed; the rest are moved onto their anchor,
	/// parented to it and activated.
	/// </summary>
	private void PlaceSlots(List<BattleEndPopupSlot> slots, Transform[] location)
	{
		for (int i = 0; i < slots.Count; i++)
		{
			if (i >= location.Length)
			{
				Destroy(slots[i].gameObject);
				continue;
			}

			Transform tr = slots[i].transform;
			tr.position = location[i].position;
	 
			tr.parent = location[i];
			tr.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Builds one slot per creature class lost. A dead stack counts its whole startCount, and a
	/// surviving stack counts startCount - count, floored at 0. Stacks with no losses and summoned
	/// stacks are skipped.
	/// </summary>
	private List<BattleEndPopupSlot> ConfigureSlots(Player player, GameObject particle)
	{
		List<BattleEndPopupSlot> slots = new List<BattleEndPopupSlot>(player.totalArmy.Count);

		foreach (CreatureStack stack in player.totalArmy)
		{
			int count = stack.isDead ? stack.startCount : Mathf.Max(0, stack.startCount - stack.count);
			if (count == 0 || stack.isSummoned)
				continue;

			// Losses are merged by class name: two stacks of one class that lost 3 and 2 give a
			// single slot with count 5.
			int index = slots.FindIndex(x => x.creature.className == stack.creature.metadata.className);
			if (index < 0)
			{ 
				BattleEndPopupSlot slot = Instantiate(slotPrototype) as BattleEndPopupSlot;

				slot.particlePrototype = particle;
				slot.creature = stack.creature.metadata;
				slot.count = count;

				// The slots are tied to the popup's opacity controller so they fade along with it.
				slot.opacityController.opacityController = opacityController;

				slots.Add(slot);
			}
			else
			{
				slots[index].count += count;
			}
		}

		return slots;
	}

	/// <summary>
	/// Each phase snaps its values to their final state after its timed loop, because the last
	/// frame may stop short of t = 1.
	/// </summary>
	private IEnumerator AnimateCoroutine()
	{
		int coins = 0;

		float time = 0f;
		Transform tr = rewardOpacity.transform;

		while (time < 0.5f)
		{
			float t = time / 0.5f;
			float scale = Mathf.Lerp(2.5f, 1f, t);

			rewardOpacity.opacity = Mathf.Lerp(0f, 1f, t);
			tr.localScale = new Vector3(scale, scale, 1f);

			yield return null;
			time += Time.deltaTime;
		} 

		tr.localScale = Vector3.one;
		rewardOpacity.opacity = 1f;


		// The reward counts at 500 gold per second, capped at 3 s, so 750 gold takes 1.5 s. A
		// reward of 0 gives a zero duration and skips the loop.
		float totalTime = Mathf.Min(3f, BattleResult.goldPlus / 500f);

		time = 0f;
		int startCoins = coins;
		while (time < totalTime)
		{
			float t = time / totalTime;

			int newCoins = PPUtilities.LerpInt(startCoins, BattleResult.goldPlus, t);

			if (newCoins != coins)
			{
				coins = newCoins;
				goldText.text = coins.ToString();
			}

			yield return null;
			time += Time.deltaTime;
		}

		// Sets the exact final gold amount in case the last frame stopped short of it.
		if (coins != BattleResult.goldPlus)
		{
			coins = BattleResult.goldPlus;
			goldText.text = coins.ToString();
		}

		time = 0f;
		tr = recoveryOpacity.transform;
		while (time < 0.5f)
		{
			float t = time / 0.5f;
			float scale = Mathf.Lerp(2.5f, 1f, t);

			recoveryOpacity.opacity = Mathf.Lerp(0f, 1f, t);
			tr.localScale = new Vector3(scale, scale, 1f);
		
			yield return null;
			time += Time.deltaTime;
		} 

		tr.localScale = Vector3.one;
		recoveryOpacity.opacity = 1f;

		// healPosition becomes each slot's cumulative share of leadership * count. Weights 10 and
		// 30 give positions 0.25 and 1.0, so heals are spread by weight across the recovery count.
		int totalLeadership = 0;
		for (int i = 0; i < _userSlots.Count; i++)
		{
			totalLeadership += _userSlots[i].creature.leadership * _userSlots[i].count;
			_userSlots[i].healPosition = totalLeadership;
		}

		for (int i = 0; i < _userSlots.Count; i++)
		{
			_userSlots[i].healPosition /= totalLeadership;
		}

		totalTime = Mathf.Min(3f, BattleResult.goldMinus / 500f);

		time = 0f;
		startCoins = coins;
		int recoveryCoins = 0;
		int startCheckSlot = 0;

		while (time < totalTime)
		{
			float t = time / totalTime;

			// The gold shown moves from the reward total to BattleResult.gold while the recovery
			// cost counts up to goldMinus.
			int newCoins = PPUtilities.LerpInt(startCoins, BattleResult.gold, t);

			if (newCoins != coins)
			{
				coins = newCoins;
				goldText.text = coins.ToString();
			}

			newCoins = PPUtilities.LerpInt(0, BattleResult.goldMinus, t);

			if (newCoins != recoveryCoins)
			{
				recoveryCoins = newCoins;
				recoveryText.text = (-recoveryCoins).ToString();
			}

			// Heals every slot whose position the animation's progress has passed, keeping
			// startCheckSlot as the next unhealed slot.
			while (startCheckSlot < _userSlots.Count)
			{
				if (_userSlots[startCheckSlot].healPosition > t) break;

				_userSlots[startCheckSlot].Heal();
				startCheckSlot++;
			}

			yield return null;
			time += Time.deltaTime;
		}

		if (coins != BattleResult.gold)
		{
			goldText.text = BattleResult.gold.ToString();
		}

		if (recoveryCoins != BattleResult.goldMinus)
		{
			recoveryText.text = (-BattleResult.goldMinus).ToString();
		}

		// Heals any slots not reached in the loop, for example when a zero duration skipped it.
		while (startCheckSlot < _userSlots.Count)
		{
			_userSlots[startCheckSlot].Heal();
			startCheckSlot++;
		}

		_userSlots.Clear();

		// The XP bar grows at 100 cropped pixels per second until it reaches the end crop.
		int crop = _startXPCrop;
		float cropDelta = 0f;
		while (crop > _endXPCrop)
		{
			yield return null;
			cropDelta += Time.deltaTime * 100f;
			
			crop = Mathf.Max(_endXPCrop, _startXPCrop - Mathf.FloorToInt(cropDelta));
			if (xpFill.crop.right != crop)
			{
				xpFill.crop.right  = crop;
				xpFill.UpdateCrop();
			}
		}

		GameData.Player player = GameData.Save.Current.Player;
		// ShouldLevelUp gives the number of levels gained. The new level text shrinks in from 2.5x
		// scale and shifts to the old label's color while the old label fades out.
		int levels = player.ShouldLevelUp();
		if (levels > 0)
		{
			newLevelText.text = string.Format(Localization.GetMessage("BattleEnd.Level"), (player.Level + levels).ToString());

			time = 0f;
			tr = newLevelText.transform;

			HSBColor startColor = HSBColor.FromColor(newLevelText.color);
			HSBColor endColor = HSBColor.FromColor(levelText.color);

			while (time < 0.5f)
			{
				yield return null;
				time += Time.deltaTime;

				float t = time / 0.5f;
				float scale = Mathf.Lerp(2.5f, 1f, t);

				tr.localScale = new Vector3(scale, scale, 1f);
				newLevelText.opacity = t;
				newLevelText.color = HSBColor.Lerp(startColor, endColor, t).ToColor();
				levelText.opacity = 1f - t;
			} 

			tr.localScale = Vector3.one;
			newLevelText.opacity = 1f;
			newLevelText.color = levelText.color;
			levelText.opacity = 0f;
		}

		xpText.opacity = 1f;
	}

	/// <summary>
	/// OK runs before Close, because OnClose clears it.
	/// </summary>
	private void OnButtonOKTap(PPButtonBase button)
	{
		if (OK != null) OK();

		Close(button);
	}
}
