/*
 * Lets the player choose which creature armies fill the fixed set of equipped slots (the small
 * slots), drawn against a grid of big slots that lists every available army. OnConfigure builds
 * both rows from prefabs and runs CheckTutorial to decide whether a two-step guided tutorial
 * should start. OnOpen places the first arrow. Tapping the marked small slot moves the arrow to a
 * big slot, and tapping that big slot completes the tutorial. Equipping and unequipping write
 * straight into the current save's player and set a dirty flag, and OnDestroy stores the save
 * once. Opening the hero popup locks input until that popup is visible, then closes this one.
 */
using UnityEngine;
using System.Collections;
using RalteNex;

public class ArmyPopup : Popup
{
	/// <summary>
	/// Added to Progress.completedTutorials when the tutorial finishes; while it is present,
	/// CheckTutorial never starts the tutorial again.
	/// </summary>
	private const string			TutorialId = "organizeArmy";

	public HeroPopup				heroPopupPrototype;
	public ArmyPopupUnitSmall		smallSlotPrototype;
	public BattleTutorialMessageArrow tutorialMessagePrototype;
	/// <summary>
	/// Anchors for the small slots; OnConfigure indexes this array up to SlotCount, so it needs at
	/// least that many entries.
	/// </summary>
	public Transform[]				smallSlots;
	public ArmyPopupUnitBig			bigSlotPrototype;
	public PPSprite					bigSlotLockedPrototype;
	/// <summary>
	/// Anchors for the big slots; an anchor whose index is at or past AvailableArmy.Count gets a
	/// locked placeholder sprite instead of a slot.
	/// </summary>
	public Transform[]				bigSlots;
	public TextMesh					starCount;
	[PPSpriteProperty]
	public string					starSprite;
	public PPButtonBase				okButton;
	public PPButtonBase				heroButton;

	/// <summary>
	/// The creature level is clamped to 1..5 and shifted to a zero-based index, so level 0 shows
	/// star_1 and level 7 shows star_5.
	/// </summary>
	private static readonly string[] starLevels = new string[] { "star_1", "star_2", "star_3", "star_4", "star_5" };

	/// <summary>
	/// Set by WaitForPopup while the hero popup opens; every tap handler returns early while it is
	/// true.
	/// </summary>
	private bool					_locked;
	/// <summary>
	/// Set on every equip or unequip; OnDestroy stores the save only when this is true.
	/// </summary>
	private bool					_isSaveDirty;
	private ArmyPopupUnitSmall[]	_smallSlots;
	private ArmyPopupUnitBig[]		_bigSlots;
	private bool					_tutorial;
	/// <summary>
	/// Small-slot index the player must tap first; it becomes -1 once that step is done, which
	/// switches the tutorial to the placing step.
	/// </summary>
	private int						_tutorialRemove;
	/// <summary>
	/// Big-slot index (an AvailableArmy index) the player must tap in the second step.
	/// </summary>
	private int						_tutorialPlace;
	private BattleTutorialMessageArrow _tutorialMsg;

	protected override void OnConfigure()
	{
		GameData.Player player = GameData.Save.Current.Player;

		// The button Index of each small slot is its equipped-slot index, which OnSmallSlotTap
		// passes to SetEquippedArmy.
		_smallSlots = new ArmyPopupUnitSmall[GameData.Player.SlotCount];
		for (int i = 0; i < GameData.Player.SlotCount; i++)
		{
			ArmyPopupUnitSmall unit = (ArmyPopupUnitSmall)Instantiate(smallSlotPrototype, smallSlots[i].position, Quaternion.identity);
			unit.opacityController.opacityController = opacityController;
			unit.transform.parent = smallSlots[i];
			unit.button.Index = i;
			unit.button.Tap = OnSmallSlotTap;
			unit.gameObject.SetActive(true);
			_smallSlots[i] = unit;
		}
		RefreshSmallSlots();

		// Entries line up with AvailableArmy indices; anchors beyond the army count get no entry
		// here.
		_bigSlots = new ArmyPopupUnitBig[player.AvailableArmy.Count];
		for (int i = 0; i < bigSlots.Length; i++)
		{
			if (i >= player.AvailableArmy.Count)
			{
				PPSprite lockedSlot = (PPSprite)Instantiate(bigSlotLockedPrototype, bigSlots[i].position, Quaternion.identity);
				lockedSlot.opacityController = opacityController;
				lockedSlot.transform.parent = bigSlots[i];
				lockedSlot.gameObject.SetActive(true);
				continue;
			}

			GameData.PlayerArmy army = player.AvailableArmy[i];
			ArmyPopupUnitBig slot = (ArmyPopupUnitBig)Instantiate(bigSlotPrototype, bigSlots[i].position, Quaternion.identity);
			slot.opacityController.opacityController = opacityController;
			slot.transform.parent = bigSlots[i];
			slot.button.Index = i;
			slot.button.Tap = OnBigSlotTap;
			slot.helpButton.Index = i;
			slot.helpButton.Tap = OnBigSlotHelpTap;

			slot.star.Play(starLevels[Mathf.Clamp(army.Creature.level, 1, starLevels.Length) - 1]);

			slot.icon.ChangeBundle(army.Creature.iconSpriteBundle);
			slot.icon.Play(army.Creature.iconSprite);

			int maxCount = army.Creature.maxCreatures;
			int effectiveCount = Mathf.Min(maxCount, army.Count);
			// The number is capped at maxCreatures, with a "+" when the real count is higher. Its
			// colour is red (f66) at zero, white below max and green (6f6) at max. Example: max
			// 10, count 12 gives "10+/10" in green; count 0 gives a red "0/10".
			slot.count.text = string.Format("<color=#{2}>{0}</color>/{1}", ((army.Count > effectiveCount ? (effectiveCount.ToString() + "+") : effectiveCount.ToString())), maxCount.ToString(), effectiveCount > 0 ? (effectiveCount < maxCount ? "fff" : "6f6") : "f66");

			slot.gameObject.SetActive(true);
			_bigSlots[i] = slot;
		}
		RefreshBigSlots();

		// Must run after _bigSlots is filled, because CheckTutorial loops over it.
		CheckTutorial();
	}

	/// <summary>
	/// Starts the tutorial only when all of these hold: every equipped slot is full, some
	/// unequipped army has usable creatures, and one equipped army can be removed so that the first
	/// such army fits under MaxStars.
	/// </summary>
	private void CheckTutorial()
	{
		if (GameData.Save.Current.Progress.disableTutorial)
			return;
		if (GameData.Save.Current.Progress.completedTutorials.Contains(TutorialId))
			return;

		GameData.Player player = GameData.Save.Current.Player;

		int equippedCount = 0;

		int firstUnlocked = -1;
		for (int i = 0; i < _bigSlots.Length; i++)
		{
			GameData.PlayerArmy army = player.AvailableArmy[i];
			if (player.IsArmyEquipped(army))
				equippedCount++;
			else if (firstUnlocked < 0 && Mathf.Min(army.Creature.maxCreatures, army.Count) > 0)
				firstUnlocked = i;
		}
		// equippedCount counts equipped armies among the available ones, so the tutorial needs all
		// SlotCount slots taken.
		if (firstUnlocked < 0 || equippedCount < GameData.Player.SlotCount)
			return;

		int totalActiveStars = 0;
		for (int i = 0; i < GameData.Player.SlotCount; i++)
		{
			GameData.PlayerArmy army = player.GetEquippedArmy(i);
			if (army != null)
				totalActiveStars += army.Creature.level;
		}
		// minStars is the lowest level an equipped army must have for its removal to make room.
		// Example: equipped total 12, new army level 3, MaxStars 13 gives 2, since removing a
		// level-2 army leaves 10 + 3 = 13.
		int minStars = totalActiveStars + player.AvailableArmy[firstUnlocked].Creature.level - GameData.Player.MaxStars;

		int firstActive = -1;
		int firstActiveLevel = 0;
		for (int i = 0; i < GameData.Player.SlotCount; i++)
		{
			GameData.PlayerArmy army = player.GetEquippedArmy(i);
			if (army != null && army.Creature.level >= minStars)
			{
				// Among the qualifying armies, the lowest level wins; the strict comparison keeps
				// the first slot when levels tie.
				if (firstActive < 0 || army.Creature.level < firstActiveLevel)
				{
					firstActive = i;
					firstActiveLevel = army.Creature.level;
				}
			}
		}
		if (firstActive < 0)
			return;

		_tutorial = true;
		_tutorialRemove = firstActive;
		_tutorialPlace = firstUnlocked;
	}

	/// <summary>
	/// Removing is allowed only while more than one army is equipped, so the last army cannot be
	/// taken out.
	/// </summary>
	private void RefreshSmallSlots()
	{
		GameData.Player player = GameData.Save.Current.Player;
		int equippedCount = 0;
		for (int i = 0; i < GameData.Player.SlotCount; i++)
		{
			if (player.GetEquippedArmy(i) != null)
				equippedCount += 1;
		}
		for (int i = 0; i < _smallSlots.Length; i++)
		{
			RefreshSmallSlot(_smallSlots[i], player.GetEquippedArmy(i), equippedCount > 1);
		}
	}

	private void RefreshSmallSlot(ArmyPopupUnitSmall slot, GameData.PlayerArmy army, bool allowRemove)
	{
		// An empty or creature-less slot is made invisible and untappable.
		if (army == null || army.Creature == null)
		{
			slot.opacityController.opacity = 0;
			slot.button.IsEnabled = false;
			return;
		}

		slot.icon.ChangeBundle(army.Creature.iconSpriteBundle);
		slot.icon.Play(army.Creature.iconSprite);
		slot.opacityController.opacity = 1;
		slot.removeIcon.opacity = allowRemove ? 1 : 0;
		slot.button.IsEnabled = allowRemove;
	}

	private void RefreshBigSlots()
	{
		GameData.Player player = GameData.Save.Current.Player;
		int totalStars = 0;
		for (int i = 0; i < GameData.Player.SlotCount; i++)
		{
			GameData.PlayerArmy army = player.GetEquippedArmy(i);
			if (army != null && army.Creature != null)
				totalStars += army.Creature.level;
		}
		starCount.text = totalStars.ToString() + "/" + GameData.Player.MaxStars.ToString();
		
		for (int i = 0; i < _bigSlots.Length; i++)
		{
			GameData.PlayerArmy army = player.AvailableArmy[i];
			RefreshBigSlot(_bigSlots[i], army, player.IsArmyEquipped(army));
		}
	}

	/// <summary>
	/// A big slot is tappable only while its army is not equipped.
	/// </summary>
	private void RefreshBigSlot(ArmyPopupUnitBig slot, GameData.PlayerArmy army, bool equipped)
	{
		if (equipped)
			slot.button.IsEnabled = false;
		else
			slot.button.IsEnabled = true;
	}

	private void OnBigSlotTap(PPButtonBase button)
	{
		if (_locked)
			return;
		
		// During the removal step every big tap is ignored; during the placing step only
		// _tutorialPlace passes. The tutorial is marked completed before the equip checks below
		// run.
		if (_tutorial)
		{
			if (_tutorialRemove != -1)
				return;
			if (button.Index != _tutorialPlace)
				return;
			if (_tutorialMsg)
			{
				_tutorialMsg.Close();
				_tutorialMsg = null;
			}
			_tutorial = false;
			GameData.Save.Current.Progress.completedTutorials.Add(TutorialId);
		}

		GameData.Player player = GameData.Save.Current.Player;

		GameData.PlayerArmy army = button.Index < player.AvailableArmy.Count ? player.AvailableArmy[button.Index] : null;
		if (army == null || army.Creature == null)
			return;
		if (player.IsArmyEquipped(army))
			return;
		// Armies with no usable creatures cannot be equipped.
		if (Mathf.Min(army.Count, army.Creature.maxCreatures) <= 0)
			return;

		// Finds the first empty equipped slot and sums the stars of the current armies plus the
		// tapped one.
		int emptySlot = -1;
		int totalStars = 0;
		for (int i = 0; i < GameData.Player.SlotCount; i++)
		{
			GameData.PlayerArmy oldArmy = player.GetEquippedArmy(i);
			if (oldArmy == null && emptySlot < 0)
				emptySlot = i;
			if (oldArmy != null)
				totalStars += oldArmy.Creature.level;
		}
		totalStars += army.Creature.level;

		// With no empty slot nothing happens; the player must first remove an army through a small
		// slot.
		if (emptySlot < 0)
			return;
		if (totalStars > GameData.Player.MaxStars)
		{
			InfoPopup info = SingletonBehaviour<WorldMap>.current.MakeInfo(Localization.GetMessage("Popups.TooManyStars.Title"), string.Format(Localization.GetMessage("Popups.TooManyStars.Text"), totalStars.ToString(), GameData.Player.MaxStars.ToString()), GetComponent<PPSprite>().spriteBundle, starSprite);
			Vector3 pos = transform.position;
			// The info popup sits at this popup's position shifted by -7 on z.
			pos.z -= 7;
			info.transform.position = pos;
			return;
		}
		// Both rows are refreshed because the star total, the remove permission and the big-slot
		// enabling all depend on the equipped set.
		player.SetEquippedArmy(emptySlot, army);
		_isSaveDirty = true;
		RefreshSmallSlots();
		RefreshBigSlots();
	}

	private void OnBigSlotHelpTap(PPButtonBase button)
	{
		if (_locked || _tutorial)
			return;
		GameData.PlayerArmy army = button.Index < GameData.Save.Current.Player.AvailableArmy.Count ? GameData.Save.Current.Player.AvailableArmy[button.Index] : null;
		if (army == null || army.Creature == null)
			return;
			
		Vector3 pos = transform.position;
		pos.z -= 7;
			
		UnitInfoShortPopup popup = SingletonBehaviour<WorldMap>.current.MakeUnitShortInfo(army.Creature);
		popup.transform.position = pos;
	}

	private void OnSmallSlotTap(PPButtonBase button)
	{
		if (_locked)
			return;
		
		// In the removal step only the marked slot works: it swaps the arrow onto the target big
		// slot and clears _tutorialRemove, and then the normal removal below proceeds.
		if (_tutorial)
		{
			if (_tutorialRemove == -1)
				return;
			if (button.Index != _tutorialRemove)
				return;
			if (_tutorialMsg)
				_tutorialMsg.Close();
			Vector3 pos = _bigSlots[_tutorialPlace].transform.position;
			pos.y += 30;
			pos.z -= 5;
			_tutorialMsg = (BattleTutorialMessageArrow)Instantiate(tutorialMessagePrototype, pos, Quaternion.identity);
			_tutorialMsg.text = Localization.GetMessage("Tutorial.OrganizeArmy.2");
			_tutorialMsg.down = true;
			// Sets right for columns 2 and 3 of a four-wide row; for example, index 6 gives 6 % 4
			// = 2, so right is true.
			_tutorialMsg.right = _tutorialPlace % 4 >= 2;
			_tutorialMsg.gameObject.SetActive(true);
			_tutorialRemove = -1;
		}

		GameData.Save.Current.Player.SetEquippedArmy(button.Index, null);
		_isSaveDirty = true;
		RefreshSmallSlots();
		RefreshBigSlots();
	}

	protected override void OnOpen()
	{
		okButton.Tap = OnCloseTap;
		heroButton.Tap = OnHeroTap;

		if (_tutorial)
		{
			if (_tutorialRemove != -1)
			{
				if (_tutorialMsg)
					_tutorialMsg.Close();
				Vector3 pos = _smallSlots[_tutorialRemove].transform.position;
				pos.z -= 5;
				_tutorialMsg = (BattleTutorialMessageArrow)Instantiate(tutorialMessagePrototype, pos, Quaternion.identity);
				_tutorialMsg.text = Localization.GetMessage("Tutorial.OrganizeArmy.1");
				_tutorialMsg.down = true;
				// Sets right for even slot indices other than 0.
				_tutorialMsg.right = _tutorialRemove != 0 && _tutorialRemove % 2 == 0;
				_tutorialMsg.gameObject.SetActive(true);
			}
			else
				_tutorial = false;
		}
	}

	private void OnHeroTap(PPButtonBase button)
	{
		if (_locked || _tutorial)
			return;
		HeroPopup popup = (HeroPopup)Instantiate(heroPopupPrototype, transform.position, Quaternion.identity);
				
		popup.gameObject.SetActive(true);
		StartCoroutine(WaitForPopup(popup, true));		
	}

	private void OnCloseTap(PPButtonBase button)
	{
		if (_locked || _tutorial)
			return;
		Close(button);
	}

	/// <summary>
	/// All equip changes are stored here in one Store call; a tutorial arrow that is still open is
	/// closed with the popup.
	/// </summary>
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		if (_isSaveDirty)
			GameData.Save.Current.Store();
		if (_tutorialMsg)
		{
			_tutorialMsg.Close();
			_tutorialMsg = null;
		}
	}

	/// <summary>
	/// Locks taps, moves this popup 5 units along +z, waits each frame until the other popup
	/// reports isVisible, then closes this one.
	/// </summary>
	private IEnumerator WaitForPopup(Popup popup, bool wait)
	{
		_locked = true;
		
		transform.Translate(0, 0, 5);
		
		if (wait)
		{
			do
			{
				yield return null;
			} while (!popup.isVisible);
		}
		Close(null);
	}
}
