/*
 * Drives the world map scene. Start indexes the scene's nodes by name, links each road into both
 * endpoint nodes, applies saved per-node data and places the hero. After textures and sounds
 * finish loading it shows pending level-ups and notifications and fires the hero's node. Tapping a
 * node sets a walking target; MoveHero finds a path with a breadth-first search in the shared
 * _marks/_queue fields, walks the hero along each road's baked points and records its node names
 * in the save data. A counter in EnableMapControls keeps the menu buttons and node taps off while
 * events or moves run. The Show* methods return coroutines that finish when their popup is
 * destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalteNex;
using GameData;
using UnityEngine;

public class WorldMap : SingletonBehaviour<WorldMap>
{
	[HideInInspector] public WorldMapSceneBuilder builder;
	public WorldMapScript script { get; set; }

	public const string sceneName = "worldmap";
	/// <summary>
	/// Static, so it survives scene reloads; DoAwake resets it to false and Start sets it true only
	/// after the loader is hidden.
	/// </summary>
	public static bool animateOpacity = false;

	public PPSpriteBundle objsBundle;
	public WorldMapView view;
	public WorldMapHero hero;
	public PPSpriteButton heroMenuButton;
	public PPSpriteButton settingsMenuButton;
	public GameObject roadDotPrototype;
	public RewardPopup rewardPopupPrototype;
	public ShopPopup shopPopupPrototype;
	public HeroPopup heroPopupPrototype;
	public ArmyPopup armyPopupPrototype;
	public Chat chatPrototype;
	public InfoPopup infoPopupPrototype;
	public ItemInfoPopup itemInfoPopupPrototype;
	public UnitInfoShortPopup unitInfoShortPopupPrototype;
	public LevelUpPopup levelUpPopupPrototype;
	public BattleTutorialMessageArrow tutorialMessagePrototype;
	public UnityEngine.GameObject moveTargetPrototype;
	public Transform nodesContainer { get; set; }
		
	/// <summary>
	/// Upper bound for the move time factor: MoveHero applies Mathf.Min(timeFactor, moveSpeedup).
	/// </summary>
	public float moveSpeedup = 0;
	/// <summary>
	/// Route length in nodes at which the speed factor starts rising by 0.2 for each extra node.
	/// </summary>
	public int moveSpeedupNodeCount;

	public PPSpriteBundle[] preloadSpriteBundles;

	private Node _startNode;
	private Node[] _nodes;
	/// <summary>
	/// Keyed by GameObject name; if two nodes share a name, the one enumerated later wins.
	/// </summary>
	private Dictionary<string, Node> _nodeIndex;
	private List<Road> _roads;

	/// <summary>
	/// Saved world map state; holds the "nodes" subtree plus "heroNode" and "heroNodePrev" names.
	/// </summary>
	private ElementaryDictionary _data;

	private bool _mapControlsEnabled = false;
	/// <summary>
	/// Controls are on only while this is above zero; it starts at 0, so the final
	/// EnableMapControls(true) in Start turns them on.
	/// </summary>
	private int _mapControlsEnabledCounter = 0;

	/// <summary>
	/// Set by taps and consumed by MoveHero, which also re-reads it after each node so a tap
	/// mid-walk redirects the hero.
	/// </summary>
	private Node _walkingTarget = null;
	private GameObject _walkingTargetIndicator = null;

	public Node FindNode(string nodeName)
	{
		Node node;
		// Unknown names give null; a null name makes Dictionary.TryGetValue throw.
		return _nodeIndex.TryGetValue(nodeName, out node) ? node : null;
	}

	public NodeEvent FindEvent(string nodeName, string eventName)
	{
		Node node;
		NodeEvent ev;
		// Returns null unless both the node and its named event exist.
		return _nodeIndex.TryGetValue(nodeName, out node) && node.events.TryGetValue(eventName, out ev) ? ev : null;
	}

	public NodeScript FindScript(string nodeName, string scriptName)
	{
		Node node;
		NodeScript script;
		return _nodeIndex.TryGetValue(nodeName, out node) && node.scripts.TryGetValue(scriptName, out script) ? script : null;
	}

	public InfoPopup MakeInfo(string title, string description, PPSpriteBundle iconSpriteBundle, string iconSprite)
	{
		// Every info popup is placed at the origin on the Popup layer depth and activated before
		// it is returned.
		var popup = (InfoPopup)Instantiate(infoPopupPrototype, new Vector3(0, 0, WorldMapLayers.Popup), Quaternion.identity);
		popup.title = title;
		popup.description = description;
		popup.iconSpriteBundle = iconSpriteBundle;
		popup.iconSprite = iconSprite;
		popup.gameObject.SetActive(true);
		return popup;
	}

	public ItemInfoPopup MakeItemInfo(Item item)
	{
		var popup = (ItemInfoPopup)Instantiate(itemInfoPopupPrototype, new Vector3(0, 0, WorldMapLayers.Popup), Quaternion.identity);
		popup.item = item;
		popup.gameObject.SetActive(true);
		return popup;
	}

	public UnitInfoShortPopup MakeUnitShortInfo(CreatureMetadata creatureMetadata)
	{
		var popup = (UnitInfoShortPopup)Instantiate(unitInfoShortPopupPrototype, new Vector3(0, 0, WorldMapLayers.Popup), Quaternion.identity);
		popup.creature = creatureMetadata;
		popup.gameObject.SetActive(true);
		return popup;
	}

	public Chat OpenChat()
	{
		return (Chat)Instantiate(chatPrototype, new Vector3(0, 0, WorldMapLayers.Chat), Quaternion.identity);
	}

	public YieldInstruction ShowReward(string text, PPSpriteBundle spriteBundle, string sprite, string comment = null)
	{
		var popup = (RewardPopup)Instantiate(rewardPopupPrototype);
		popup.SetText(text);
		popup.SetImage(spriteBundle, sprite);
		popup.OffsetImageToCenter();
		if (!string.IsNullOrEmpty(comment)) popup.SetImageText(comment);
		popup.gameObject.SetActive(true);
		// The coroutine ends once the popup object is destroyed, so callers can yield on it to
		// wait for dismissal.
		return StartCoroutine(CheckObject(popup));
	}

	public YieldInstruction ShowItemReward(string text, Item item, PPSpriteBundle customBundle, string customIcon)
	{
		var popup = (RewardPopup)Instantiate(rewardPopupPrototype);
		popup.SetText(text);
		if (!string.IsNullOrEmpty(customIcon)) popup.SetImage(customBundle, customIcon);
		else popup.SetImage(item.iconBundle, item.iconSprite);
		popup.OffsetImageToCenter();
		popup.SetHint(p =>
		              {
						  var ip = MakeItemInfo(item);
						  // Moved 5 units further toward negative z, so the info popup sits at a
						  // different depth than the reward popup.
						  ip.transform.Translate(0, 0, -5);
		              }
		             );
		popup.gameObject.SetActive(true);
		return StartCoroutine(CheckObject(popup));
	}

	public YieldInstruction ShowCreatureReward(string text, CreatureMetadata creature, int count)
	{
		var popup = (RewardPopup)Instantiate(rewardPopupPrototype);
		popup.SetText(text);
		popup.SetImage(creature.iconSpriteBundle, creature.iconSprite);
		popup.SetImageText(count.ToString());
		popup.SetHint(p =>
		{
			var ip = MakeUnitShortInfo(creature);
			ip.transform.Translate(0, 0, -5);
		}
		);
		popup.gameObject.SetActive(true);
		return StartCoroutine(CheckObject(popup));
	}

	public YieldInstruction ShowSpellInfo(string spell)
	{
		Spell data;
		// A null or unknown spell name logs an error and returns null; yielding null in a
		// coroutine waits only one frame.
		if (spell == null || (data = Spell.Find(spell)) == null)
		{
			Debug.LogError("No spell provided!");
			return null;
		}
		return ShowSpellInfo(data);
	}

	public YieldInstruction ShowSpellInfo(Spell spell)
	{
		if (spell == null)
		{
			Debug.LogError("No spell provided!");
			return null;
		}
		return  ShowInfo(spell.title, spell.description, spell.iconSpriteBundle, spell.iconSprite);
	}

	public YieldInstruction ShowInfo(string title, string description, PPSpriteBundle iconSpriteBundle, string iconSprite)
	{
		var popup = MakeInfo(title, description, iconSpriteBundle, iconSprite);
		return StartCoroutine(CheckObject(popup));
	}

	public YieldInstruction ShowSpellReward(string text, Spell spell)
	{
		if (spell == null)
		{
			Debug.LogError("No spell provided!");
			return null;
		}
		var popup = (RewardPopup)Instantiate(rewardPopupPrototype);
		popup.SetText(text);
		popup.SetImage(spell.iconSpriteBundle, spell.iconSprite);
		popup.OffsetImageToCenter();
		popup.SetHint(p =>
		{
			var ip = MakeInfo(spell.title, spell.description, spell.iconSpriteBundle, spell.iconSprite);
			ip.transform.Translate(0, 0, -5);
		}
		);
		popup.gameObject.SetActive(true);
		return StartCoroutine(CheckObject(popup));
	}

	public YieldInstruction ShowMessage(string text)
	{
		return StartCoroutine(CheckObject(AlertPopup.Create(WorldMapLayers.Popup, text)));
	}

	public YieldInstruction StepBack()
	{
		// If the previous node equals the current one, there is nothing recorded to go back to.
		// The hero instead walks to the first active neighbour, in dictionary order, whose current
		// event is absent or not blocking; it returns null if none qualifies.
		if (hero.prevNode == hero.node)
		{
			foreach (var road in hero.node.roads)
			{
				if (road.Key.isActive)
				{
					var curEvent = road.Key.currentEvent;
					if (curEvent == null || !curEvent.isBlocking)
					{
						// show is false, so no target marker appears.
						SetWalkingTarget(road.Key, false);
						return StartCoroutine(MoveHero(false, false));
					}
				}
			}
			return null;
		}
		SetWalkingTarget(hero.prevNode, false);
		return StartCoroutine(MoveHero(false, false));
	}

	public void LoadBattle(string levelName)
	{
		BattleScene.StartBattle(levelName);
	}

	public override void DoAwake()
	{
		base.DoAwake();
		// Resets the static, which would otherwise keep its value from a previous scene.
		animateOpacity = false;
	}

	public override void DoDestroy()
	{
		base.DoDestroy();
		PPTextureManager.current.IncrementBatch();
	}

	private IEnumerator Start()
	{
		var loader = Loader.FinishLoading();
		PPSoundManager.current.PlayMusic("Music/Theme", true);
		// script must already be assigned before Start runs.
		script.map = this;
		heroMenuButton.Tap = OnHeroMenu;
		settingsMenuButton.Tap = OnSettingsMenu;

		view.Start();
		_data = Save.Current.WorldMap.data;

		_nodeIndex = new Dictionary<string, Node>();
		_roads = new List<Road>();

		// The order matters. LoadNodes fills _nodes, _nodeIndex and _startNode; ConfigureRoads
		// fills each node's roads used for pathfinding; ConfigureHero needs both the index and the
		// start node. At least one node must be marked isStartNode, or the next line throws.
		LoadNodes();
		_startNode.startEnabled = true;
		ConfigureRoads();
		ConfigureNodes();
		ConfigureHero();

		Activate();

		if (preloadSpriteBundles != null && preloadSpriteBundles.Length > 0)
		{
			// Walks the array from last to first, skipping null entries.
			for(int i = preloadSpriteBundles.Length - 1; i >= 0; --i)
			{
				if (preloadSpriteBundles[i] == null)
					continue;
				preloadSpriteBundles[i].Preload();
			}
		}

		yield return null; // wait till all managers initialized
		// kill unneeded textures
		PPTextureManager.current.UnloadUnusedTextures();
		// wait till all textures and sounds are loaded
		while (PPTextureManager.current.isLoading || PPSoundManager.current.isLoading) yield return null;
		// hide loader
		yield return loader.Hide();
		animateOpacity = true;

		// Shows one LevelUpPopup for each pending level and waits until each is destroyed before
		// opening the next.
		int levelUp = Save.Current.Player.ShouldLevelUp();
		for(int i = 0; i < levelUp; ++i)
		{
			var popup = (LevelUpPopup)Instantiate(levelUpPopupPrototype, new Vector3(0, 0, WorldMapLayers.Popup), Quaternion.identity);
			popup.gameObject.SetActive(true);
			while (popup) yield return null;
		}

		yield return StartCoroutine(ProcessNodeNotifications());
		// Ghost mode skips events. openPassable is false, so a passable auto-activated event does
		// not fire on load.
		if (!Save.Current.Player.GhostMode) StartCoroutine(FireNode(hero.node, false));

		EnableMapControls(true);
	}

	/// <summary>
	/// Enables every node, switches on ghost mode and saves. Refresh then makes roads between the
	/// newly enabled nodes visible and extends the camera limit.
	/// </summary>
	public void UnlockMap()
	{
		foreach (var node in _nodes)
		{
			if (!node.isEnabled)
				node.isEnabled = true;
		}
		Save.Current.Player.GhostMode = true;
		Save.Current.Store();
		Refresh();
	}

	/// <summary>
	/// Uses Unity's overloaded bool conversion: a destroyed object tests false, so this waits until
	/// the popup is gone.
	/// </summary>
	private IEnumerator CheckObject(UnityEngine.Object obj)
	{
		while(obj) yield return null;
	}

	private void ConfigureRoads()
	{
		// Drops roads with a missing endpoint, loopbacks, and any second road between the same
		// pair of nodes in either direction. The surviving road goes into both endpoints'
		// dictionaries, so it can be walked both ways. The first/second flags stop an already
		// registered instance from being re-added.
		foreach(var road in nodesContainer.GetComponentsInChildren<Road>())
		{
			if (road.from == null || road.to == null)
			{
				Debug.LogWarning("Empty road " + road.name);
				Destroy(road.gameObject);
				continue;
			}
			if (road.to == road.from)
			{
				Debug.LogWarning("Loopback road " + road.name + "(" + road.from.name + ")");
				Destroy(road.gameObject);
				continue;
			}
			Road r;
			var first = false;
			var second = false;
			if (road.from.roads.TryGetValue(road.to, out r))
			{
				if (r != road)
				{
					Debug.LogWarning("Duplicate road " + road.name + " from " + road.from.name + " to " + road.to.name);
					Destroy(road.gameObject);
					continue;
				}
			}
			else first = true;
			if (road.to.roads.TryGetValue(road.from, out r))
			{
				if (r != road)
				{
					Debug.LogWarning("Duplicate road " + road.name + " from " + road.to.name + " to " + road.from.name);
					Destroy(road.gameObject);
					continue;
				}
			}
			else second = true;

			if (first) road.from.roads[road.to] = road;
			if (second) road.to.roads[road.from] = road;

			var tr = road.transform;
			var pos = tr.position;
			pos.z = WorldMapLayers.Roads;
			tr.position = pos;

			road.scene = this;
			_roads.Add(road);
		}
	}

	private void LoadNodes()
	{
		// GetComponentsInChildren skips inactive objects by default, so nodes on inactive
		// GameObjects never enter the map.
		_nodes = nodesContainer.GetComponentsInChildren<Node>();

		foreach(var node in _nodes)
		{
			_nodeIndex[node.name] = node;
			var tr = node.transform;
			var pos = tr.position;
			pos.z = WorldMapLayers.Nodes;
			tr.position = pos;
			// With several start nodes, the last one found is kept.
			if (node.isStartNode)
				_startNode = node;
		}
	}

	private void ConfigureNodes()
	{
		var nodes = _data.Dictionary("nodes");
		foreach(var node in _nodes)
		{
			node.map = this;
			node.button.Tap = OnNodeTap;
			var data = nodes.Dictionary(node.name);
			// Nodes with no saved entry keep their scene-configured state.
			if (data != null)
			{
				node.Configure(data);
			}
		}
	}

	private void ConfigureHero()
	{
		Node heroNode = null, heroNodePrev = null;
		var tmp = _data.String("heroNode");
		// An empty or unknown saved name falls back to the start node. The saved previous node is
		// read only when the saved hero node resolved.
		if (!string.IsNullOrEmpty(tmp)) heroNode = FindNode(tmp);
		if (heroNode == null) heroNode = _startNode;
		else 
		{
			tmp = _data.String("heroNodePrev");
			if (!string.IsNullOrEmpty(tmp)) heroNodePrev = FindNode(tmp);
		}

		hero.SetNode(heroNode, heroNodePrev, true);
		hero.position = heroNode.transform.position;
		hero.SetIdle();
		view.Focus(hero.position);
	}

	/// <summary>
	/// Each event's queued notifications are processed oldest first. Each one is removed only after
	/// its iterator finishes, then the list key is deleted. If any were processed, the save is
	/// stored and the map refreshed once.
	/// </summary>
	private IEnumerator ProcessNodeNotifications()
	{
		var hasUpdate = false;
		foreach(var node in _nodes)
		{
			foreach(var ev in node.events)
			{
				var eventData = _data.Dictionary("nodes").Dictionary(node.name).Dictionary("events").Dictionary(ev.Key);
				var notifications = eventData.List("notifications");
				if (notifications != null)
				{
					while(notifications.Count > 0)
					{
						hasUpdate = true;
						var i = ev.Value.ProcessNotification(notifications[0]);
						// Steps the nested iterator inline and re-yields its values, so its waits
						// pause this coroutine too.
						if (i != null) while(i.MoveNext()) yield return i.Current;
						notifications.RemoveAt(0);
					}
				}
				if (eventData != null) eventData.Remove("notifications");
			}
		}
		if (hasUpdate)
		{
			Save.Current.Store();
			Refresh();
		}
	}

	private void Activate()
	{
		foreach(var road in _roads)
		{
			// Roads are only ever switched visible here and in Refresh, never hidden.
			if (road.from.isEnabled && road.to.isEnabled) road.isVisible = true;
		}
		ProcessNodes(true);
	}

	private void ProcessNodes(bool initial)
	{
		// Finds the rightmost enabled node to limit camera scrolling. Nodes at x ≤ 0 never raise
		// the limit above 0.
		float xlim = 0;
		Node xnode = null;
		for(int i = 0; i < _nodes.Length; ++i)
		{
			var node = _nodes[i];
			if (node.isEnabled)
			{
				var x = node.transform.position.x;
				if (x > xlim)
				{
					xlim = x;
					xnode = node;
				}
			}
			if (initial) node.Activate();
			else node.Refresh();
		}
		view.SetLimit(xlim);
		// The camera jumps only when the limit grows past a previous non-zero value. For example,
		// a limit of 10 rising to 14 moves the view to the node at 14; on the first call
		// _mapXLimit is 0, so nothing moves.
		if (_mapXLimit != 0 && xlim > _mapXLimit && xnode != null)
		{
			view.MoveTo(xnode.transform.position);
		}
		_mapXLimit = xlim;
	}

	public void Refresh()
	{
		foreach(var road in _roads)
		{
			if (road.from.isEnabled && road.to.isEnabled) road.isVisible = true;
		}
		ProcessNodes(false);
	}

	private float _mapXLimit = 0;

	private void EnableMapControls(bool enable)
	{
		// Calls must be balanced. For example, FireEvent disables (1→0), ShopTutorialCoroutine
		// disables (0→−1) and re-enables (→0), then FireEvent re-enables (→1). The buttons change
		// only when the count crosses zero.
		_mapControlsEnabledCounter += enable ? 1 : -1;
		var ne = _mapControlsEnabledCounter > 0;
		if (_mapControlsEnabled != ne)
		{
			_mapControlsEnabled = ne;
			heroMenuButton.ShouldReceiveInput = ne;
			settingsMenuButton.ShouldReceiveInput = ne;
		}
	}

	private void OnHeroMenu(PPButtonBase button)
	{
		if (!_mapControlsEnabled) return;
		var popup = (HeroPopup)UnityEngine.Object.Instantiate(heroPopupPrototype, new Vector3(0, 0, WorldMapLayers.Popup), Quaternion.identity);
		popup.gameObject.SetActive(true);
	}

	private void OnSettingsMenu(PPButtonBase obj)
	{
		if (!_mapControlsEnabled) return;
		var popup = SettingsPopup.Create(WorldMapLayers.Popup);
		popup.gameObject.SetActive(true);
	}

	private void OnNodeTap(PPButtonBase button)
	{
		TapNode(button.GetComponent<Node>());
	}

	public void TapNode(Node node)
	{
		// The target is recorded even while controls are disabled, so a tap during a walk
		// redirects the hero at its next node. Tapping the hero's own node instead clears the
		// marker and fires that node's current event.
		if (!node.isEnabled) return;
		SetWalkingTarget(node, true);
		if (!_mapControlsEnabled) return;
		if (node != hero.node) StartCoroutine(MoveHero(true, true));
		else
		{
			if (_walkingTargetIndicator)
			{
				Destroy(_walkingTargetIndicator);
				_walkingTargetIndicator = null;
			}
			if (node != null && node.currentEvent != null) StartCoroutine(FireEvent(node.currentEvent));
		}
	}

	private IEnumerator FireNode(Node node, bool openPassable)
	{
		if (node == null) yield break;
		var ev = node.currentEvent;
		var count = 0;
		while(ev != null && ev.isAutoActivated && (count > 0 || (openPassable || !ev.isPassable)))
		{
			++count;
			yield return StartCoroutine(FireEvent(ev));

			var newEv = node.currentEvent;
			if (newEv == ev) break;
			ev = newEv;
		}
	}

	private IEnumerator FireEvent(NodeEvent nodeEvent)
	{
		// Controls stay off while the event runs, the save is stored, the map refreshes and any
		// shop tutorial plays.
		EnableMapControls(false);
		var i = nodeEvent.Fire();
		if (i != null) while(i.MoveNext()) yield return i.Current;
		Save.Current.Store();
		Refresh();
		if (ShopPopup.isTutorialActive)
		{
			// Started by name, so the private method is resolved by its string name.
			yield return StartCoroutine("ShopTutorialCoroutine");
		}
		EnableMapControls(true);
	}

	private IEnumerator ShopTutorialCoroutine()
	{
		EnableMapControls(false);
		var pos = heroMenuButton.transform.position;
		pos.z -= 5;
		var msg = (BattleTutorialMessageArrow)Instantiate(tutorialMessagePrototype, pos, Quaternion.identity);
		msg.text = Localization.GetMessage("Tutorial.Shop.2");
		// Turns the hero button on directly, bypassing the counter, so it is the only input, then
		// waits for it to fire.
		heroMenuButton.ShouldReceiveInput = true;
		while(!heroMenuButton.fireAction) yield return null;
		heroMenuButton.ShouldReceiveInput = false;
		msg.Close();
		var popup = (HeroPopup)Instantiate(heroPopupPrototype, new Vector3(0, 0, WorldMapLayers.Popup), Quaternion.identity);
		popup.gameObject.SetActive(true);
		while (popup) yield return null;
		ShopPopup.isTutorialActive = false;
		ShopPopup.tutorialItem = null;
		EnableMapControls(true);
	}

	/// <summary>
	/// Shared search state. _marks maps each reached node to its predecessor, with the hero's node
	/// mapped to null as the root. It is cleared on failure; on success it is left for MoveHero to
	/// read and clear.
	/// </summary>
	private Dictionary<Node, Node> _marks = new Dictionary<Node, Node>();
	private Queue<Node> _queue = new Queue<Node>();
	private Stack<Node> _route = new Stack<Node>();

	private bool ConstructPath(Node target)
	{
		var result = false;
		_marks[hero.node] = null;
		var curEvent = hero.node.currentEvent;
		// Outside ghost mode, a hero on a blocking event reached from another node can only go
		// back: the search starts from prevNode alone and fails if that node is disabled.
		if (curEvent != null && !Save.Current.Player.GhostMode && curEvent.isBlocking && hero.node != hero.prevNode)
		{
			if (!hero.prevNode.isEnabled) return false;
			_marks[hero.prevNode] = hero.node;
			if (target == hero.prevNode) result = true;
			else _queue.Enqueue(hero.prevNode);
		}
		else _queue.Enqueue(hero.node);

		while (_queue.Count > 0)
		{
			var node = _queue.Dequeue();
			// An unweighted search finds the fewest roads, not the shortest distance. For example,
			// with roads A–B and B–C and the hero on A, B is marked from A, then C is found from
			// B. The target matches before the isEnabled check, so intermediate nodes must be
			// enabled but the target itself need not be.
			foreach (var road in node.roads)
			{
				if (road.Key == target)
				{
					_marks[target] = node;
					result = true;
					break;
				}
				if (!road.Key.isEnabled) continue;
				if (_marks.ContainsKey(road.Key)) continue;
				_marks[road.Key] = node;
				_queue.Enqueue(road.Key);
			}
			if (result) break;
		}
		_queue.Clear();

		if (!result)
		{
			_marks.Clear();
			return false;
		}

		return true;
	}

	private void SetWalkingTarget(Node target, bool show)
	{
		// The same target only adds a marker if one is requested and missing. A new target
		// replaces any existing marker.
		if (_walkingTarget == target)
		{
			if (show && !_walkingTargetIndicator)
			{
				var pos = target.transform.position;
				// The marker sits 0.1 in front of the node on z.
				pos.z -= 0.1f;
				_walkingTargetIndicator = (GameObject)Instantiate(moveTargetPrototype, pos, Quaternion.identity);
				_walkingTargetIndicator.SetActive(true);
			}
			return;
		}
		if (_walkingTargetIndicator)
		{
			Destroy(_walkingTargetIndicator);
			_walkingTargetIndicator = null;
		}
		_walkingTarget = target;
		if (show && target)
		{
			var pos = target.transform.position;
			pos.z -= 0.1f;
			_walkingTargetIndicator = (GameObject)Instantiate(moveTargetPrototype, pos, Quaternion.identity);
			_walkingTargetIndicator.SetActive(true);
		}
	}

	private IEnumerator MoveHero(bool setPrevNode, bool activateEvents)
	{
		var target = _walkingTarget;
		_walkingTarget = null;
		if (!ConstructPath(target))
		{
			if (_walkingTargetIndicator)
			{
				Destroy(_walkingTargetIndicator);
				_walkingTargetIndicator = null;
			}
			yield break;
		}

		_route.Clear();
		// Follows predecessors from the target back to the hero's node. Pushing onto the stack
		// makes Pop return the nearest node first, so for A→B→C, B pops before C.
		for(var node = target; node != hero.node; node = _marks[node]) _route.Push(node);
		_marks.Clear();
		float distance = 0;

		EnableMapControls(false);
		if (hero.node != null) hero.node.SetHasHero(false);
		
		// For example, with moveSpeedupNodeCount 3 and a 5-node route, 1 + 0.2 × 2 = 1.4, which is
		// then capped by moveSpeedup.
		float timeFactor = _route.Count < moveSpeedupNodeCount ? 1 : 1 + 0.2f * (_route.Count - moveSpeedupNodeCount);
		timeFactor = Mathf.Min(timeFactor, moveSpeedup);
		hero.SetWalking(timeFactor);
		while(_route.Count > 0)
		{
			var from = hero.node;
			var to = _route.Pop();
			var road = from.roads[to];
			var fromPos = (Vector2)road.from.transform.position;
			// bakedPath points are offsets from road.from's position, which is added back when
			// positioning the hero. When the hero starts at road.to, the indices run from the last
			// point down to 0.
			var start = road.from == from ? 0 : road.bakedPath.Length - 1;
			var end = road.from == from ? road.bakedPath.Length : -1;
			var inc = road.from == from ? 1 : -1;
			var i = start;
			float roadDistance = 0, segmentLength = 0;
			for(;;)
			{
				// distance keeps any leftover from the previous road, because the road's length is
				// subtracted on completion; this keeps the speed continuous across nodes.
				distance += hero.speed * Time.deltaTime * timeFactor;
				var done = false;
				var newSegment = false;
				// Advances segments until the summed road length covers the distance travelled;
				// reaching end means the road is finished.
				while(distance > roadDistance)
				{
					newSegment = true;
					i += inc;
					if (i == end) { done = true; break; }
					segmentLength = (road.bakedPath[i] - road.bakedPath[i - inc]).magnitude;
					roadDistance += segmentLength;
				}
				if (done) { distance -= roadDistance; break; }
				// No segment is entered yet when distance is still 0, for example on a zero
				// deltaTime, so it waits a frame.
				if (i == start) { yield return null; continue; }
				if (newSegment) hero.SetDirection(road.bakedPath[i] - road.bakedPath[i - inc]);
				// (roadDistance − distance)/segmentLength is the fraction of the current segment
				// still ahead. For example, a segment from (0,0) to (4,0) with roadDistance 4 and
				// distance 3 gives 0.25, placing the hero at (3,0).
				hero.position = fromPos + Vector2.Lerp(road.bakedPath[i], road.bakedPath[i - inc], (roadDistance - distance) / segmentLength);
				yield return null;
			}
			hero.position = to.transform.position;
			hero.SetNode(to, setPrevNode ? hero.node : null, false);
			yield return null;

			// Outside ghost mode, the walk stops early at a node holding a blocking event or a
			// non-passable auto-activated event, and the rest of the route is dropped.
			if (!Save.Current.Player.GhostMode && to.currentEvent != null && (!to.currentEvent.isPassable && to.currentEvent.isAutoActivated || to.currentEvent.isBlocking)) break;
			target = _walkingTarget;
			_walkingTarget = null;
			// A tap made during the walk replans from the current node. If that search fails, the
			// old route continues.
			if (target != null && ConstructPath(target))
			{
				_route.Clear();
				for(var node = target; node != hero.node; node = _marks[node]) _route.Push(node);
				_marks.Clear();
				distance = 0;
				
				timeFactor = _route.Count < moveSpeedupNodeCount ? 1 : 1 + 0.2f * (_route.Count - moveSpeedupNodeCount);
				timeFactor = Mathf.Min(timeFactor, moveSpeedup);
				hero.SetWalking(timeFactor);
			}
		}
		hero.node.SetHasHero(true);
		// Updates the in-memory save data only; Save.Current.Store is not called here.
		_data["heroNodePrev"] = hero.prevNode.name;
		_data["heroNode"] = hero.node.name;
		hero.SetIdle();
		_walkingTarget = null;
		if (_walkingTargetIndicator)
		{
			Destroy(_walkingTargetIndicator);
			_walkingTargetIndicator = null;
		}
		// openPassable is true, so arriving at a node can fire even a passable auto-activated
		// event.
		if (activateEvents && !Save.Current.Player.GhostMode) StartCoroutine(FireNode(hero.node, true));
		EnableMapControls(true);
	}
}

/// <summary>
/// Property attribute carrying a Type; the parameterless constructor uses typeof(object).
/// </summary>
public class WorldMapEventAttribute : UnityEngine.PropertyAttribute
{
	public WorldMapEventAttribute(Type argument)
	{
		this.Argument = argument;
	}

	public WorldMapEventAttribute()
	{
		this.Argument = typeof(object);
	}

	public Type Argument { get; private set; }
}
