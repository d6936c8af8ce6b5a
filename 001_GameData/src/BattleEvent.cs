/*
 * A map-node event that starts a battle and reacts to its result. Fire runs the optional onFire
 * script, stores the save, records the node, event and checkpoint in BattleScene's statics and
 * loads the level. ProcessNotification handles the outcome. On a loss it counts consecutive
 * losses, may offer a lower difficulty, shows at most one advice or compensation popup and steps
 * the hero back. On a win it resets the loss count, unlocks linked nodes and events and runs
 * onComplete. While the node is visible, its danger icon follows changes to the player's equipped
 * army.
 */
using UnityEngine;
using System.Collections;
using RalteNex;

public class BattleEvent : NodeEvent
{
	public string					levelName;
	[WorldMapEvent(typeof(BattleEvent))]
	public string					onFire;
	[WorldMapEvent(typeof(BattleEvent))]
	public string					onComplete;
	public bool						stayEnabled;
	public Node[]					enableNodes;
	public NodeEvent[]				enableEvents;
	/// <summary>
	/// RefreshIcon compares this with the player's ArmyPower to pick the danger icon.
	/// </summary>
	public float					battlePower;
	public bool						isBoss;
	public bool						isCheckpoint;

	private PPSprite				_battleIcon;
	/// <summary>
	/// The player that was subscribed to, kept so the handler is removed from the same object it
	/// was added to.
	/// </summary>
	private GameData.Player			_eventHolder;

	public override void Configure(ElementaryDictionary config)
	{
		base.Configure(config);
	}

	public override IEnumerator Fire()
	{
		if (!string.IsNullOrEmpty(onFire))
			yield return SingletonBehaviour<WorldMap>.current.script.StartCoroutine(onFire, this);

		GameData.Save.Current.Store();

		BattleScene.missionNode = node.name;
		BattleScene.missionEvent = name;
		// Set only for checkpoint battles; otherwise it is cleared to null.
		BattleScene.checkpoint = isCheckpoint ? levelName : null;
		node.map.LoadBattle(levelName);
	}

	public override IEnumerator ProcessNotification (ElementaryType notification)
	{
		// A bare bool result is wrapped into a dictionary whose win key is true when its string
		// form is "+", so the rest of the method reads one shape.
		if (notification.ValueType == ElementaryValueType.Bool)
		{
			ElementaryDictionary d = new ElementaryDictionary();
			d.Add("win", notification.String() == "+");
			notification = d;
		}

		if (!notification.Bool("win"))
		{
			bool skipToCompensation = false;

			int losses = 0;
			// Losses are counted only above the lowest difficulty and while fewer than 3 fallback
			// offers have been declined; otherwise losses stays 0 and no offer follows.
			if (GameData.Save.Current.Progress.difficulty > 0 && GameData.Save.Current.Progress.difficultyFallbackSkipped < 3)
			{
				losses = ++GameData.Save.Current.Progress.consecutiveLosses;
				GameData.Save.Current.Store();
			}
			// The fallback is offered on every second consecutive loss (2, 4, 6...). The prompt is
			// polled each frame, and a "yes" event seen on any frame before it finishes counts.
			if (GameData.Save.Current.Progress.difficulty > 0 && losses > 0 && losses % 2 == 0)
			{
				PromptPopup prompt = PromptPopup.Create(WorldMapLayers.Popup, Localization.GetMessage("Popups.DifficultyFallback"));
				bool yes = false;
				while (true)
				{
					if (prompt.currentEvent == "yes")
						yes = true;
					if (prompt.isFinished)
						break;
					yield return null;
				}
				// Accepting lowers the difficulty and skips the two advice popups; declining
				// counts toward the limit of 3.
				if (yes)
				{
					skipToCompensation = true;
					GameData.Save.Current.Progress.difficulty--;
				}
				else
				{
					GameData.Save.Current.Progress.difficultyFallbackSkipped++;
				}
				GameData.Save.Current.Store();
			}

			// Ensures at most one of the following popups appears.
			bool shown = false;

			if (!shown && !skipToCompensation)
			{
				GameData.Player player = GameData.Save.Current.Player;
				bool full = true;
				// Checks up to the first five armies; full stays true only when each one is at
				// maxCreatures, and also when the list is empty.
				for (int i = Mathf.Min(5, player.AvailableArmy.Count) - 1; i >= 0; i--)
				{
					GameData.PlayerArmy army = player.AvailableArmy[i];
					if (army.Count < army.Creature.maxCreatures)
					{
						full = false;
						break;
					}
				}
				if (full)
				{
					shown = true;
					AlertPopup popup = AlertPopup.Create(WorldMapLayers.Popup, Localization.GetMessage("Popups.ReorganizeArmy"));
					while (popup)
						yield return null;
				}
			}

			// Suggests spending gold only when the player holds at least 1000.
			if (!shown && !skipToCompensation && GameData.Save.Current.Player.Gold >= 1000)
			{
				shown = true;
				AlertPopup popup = AlertPopup.Create(WorldMapLayers.Popup, Localization.GetMessage("Popups.SpendGold"));
				while (popup)
					yield return null;
			}

			// Shown when the battle paid no gold, or lasted fewer than 2 rounds and difficulty was
			// not just lowered.
			if (!shown && (notification.Int("gold") == 0 || (!skipToCompensation && (notification.Int("round") < 2))))
			{
				shown = true;
				AlertPopup popup = AlertPopup.Create(WorldMapLayers.Popup, Localization.GetMessage("Popups.RunTooSoon"));
				while (popup)
					yield return null;
			}

			// Otherwise pays out the battle's gold as compensation and stores it before telling
			// the player.
			if (!shown && notification.Int("gold") > 0)
			{
				GameData.Save.Current.Player.AddGold(notification.Int("gold"));
				GameData.Save.Current.Store();
				AlertPopup popup = AlertPopup.Create(WorldMapLayers.Popup, string.Format(Localization.GetMessage("Popups.GoldCompensation"), (notification.Int("gold").ToString())));
				while (popup)
					yield return null;
			}

			// The hero is moved back only if it is still standing on this event's node.
			if (node.map.hero.node == node)
			{
				yield return node.map.StepBack();
			}
		}
		else
		{
			GameData.Save.Current.Progress.consecutiveLosses = 0;
			GameData.Save.Current.Store();

			if (!stayEnabled)
				isEnabled = false;
			if (enableNodes != null)
			{
				foreach (Node node in enableNodes)
				{
					if (node == null)
						continue;
					node.isEnabled = true;
				}
			}
			if (enableEvents != null)
			{
				foreach (NodeEvent evt in enableEvents)
				{
					if (evt == null)
						continue;
					evt.isEnabled = true;
				}
			}

			if (!string.IsNullOrEmpty(onComplete))
				yield return SingletonBehaviour<WorldMap>.current.script.StartCoroutine(onComplete, this);
		}
	}

	public override void SetActive (bool active)
	{
		base.SetActive (active);

		// Subscribes only once while visible and unsubscribes as soon as the node is hidden.
		if (isVisible)
		{
			RefreshIcon();

			if (_eventHolder == null)
			{
				_eventHolder = GameData.Save.Current.Player;
				_eventHolder.EquippedArmyChanged += OnEquippedArmyChanged;
			}
		}
		else if (_eventHolder != null)
		{
			_eventHolder.EquippedArmyChanged -= OnEquippedArmyChanged;
			_eventHolder = null;
		}
	}

	public override string GetSpotSprite ()
	{
		return isBoss ? "spot_battle_boss" : "spot_battle";
	}

	protected override void Awake()
	{
		// The icon child is created before base.Awake, 90 units above the node and slightly
		// forward on z.
		GameObject obj = new GameObject("Icon");
		Transform tr = obj.transform;
		tr.parent = transform;
		tr.localPosition = new Vector3(0, 90, -0.01f);
		_battleIcon = obj.AddComponent<PPSprite>();
		_battleIcon.scale = new Vector2(0.8f, 0.8f);
		_battleIcon.spriteBundle = SingletonBehaviour<WorldMap>.current.objsBundle;

		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		RefreshIcon();
	}

	protected override void OnDestroy()
	{
		if (_eventHolder != null)
		{
			_eventHolder.EquippedArmyChanged -= OnEquippedArmyChanged;
			_eventHolder = null;
		}
		base.OnDestroy();
	}

	private void OnEquippedArmyChanged (object sender, System.EventArgs e)
	{
		RefreshIcon();
	}

	/// <summary>
	/// Uses f = battlePower / ArmyPower and picks the first table row whose factor is at least f.
	/// The last row is the fallback, also used when the player's power is near zero. Example: 150 /
	/// 100 = 1.5 picks the first row with factor ≥ 1.5.
	/// </summary>
	private void RefreshIcon()
	{
		float playerPower = GameData.Save.Current.Player.ArmyPower;
		if (playerPower > float.Epsilon)
		{
			float f = battlePower / playerPower;
			for (int i = 0; i < GameData.Tables.BattleDanger.Length - 1; i++)
			{
				if (f <= GameData.Tables.BattleDanger[i].factor)
				{
					_battleIcon.Play(GameData.Tables.BattleDanger[i].icon);
					return;
				}
			}
		}
		_battleIcon.Play(GameData.Tables.BattleDanger[GameData.Tables.BattleDanger.Length-1].icon);
	}
}
