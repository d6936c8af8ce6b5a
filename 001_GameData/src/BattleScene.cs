/*
 * Runs a turn-based battle on a tile field. Start finds the cameras, preloads assets, loads each
 * player's army, builds the creature lists and shows info popups for enemy creatures not yet
 * encountered, then launches the Logic coroutine. Logic repeats rounds: it rebuilds
 * initiativeLine, gives each actor its turn in order, ticks effect cookies before and after a
 * creature acts, and asks the player or AI state for a decision, which ProcessDecision then
 * carries out over several frames. Breadth-first searches over the shared map and pooled
 * UtilityMaps supply move costs and distances. Once CheckWinConditions reports a winner, Win
 * writes gold, XP and the mission event to the save and opens the result popup that loads the next
 * scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalteNex;
using UnityEngine;

public class BattleScene : SingletonBehaviour<BattleScene>
{
    /// <summary>
    /// Set by StartBattle to the scene that was active before the battle loaded. Win,
    /// WaitAndExitCoroutine and Exit load it again on leaving, and use "worldmap" when it is null
    /// or empty.
    /// </summary>
    public static string previousScene = null;
    /// <summary>
    /// Win and Exit report the outcome to the world map only when both this and missionEvent are
    /// non-empty. Otherwise the result is stored without any mission event.
    /// </summary>
    public static string missionNode = null;
    public static string missionEvent = null;

    public const int HelpSpecialAction = 0;
    public const int HelpWait = 1;
    public const int HelpDefense = 2;
    public const int HelpRage = 3;

    public static string checkpoint;

    #region Inspector's fields

    /// <summary>
    /// Spell that's used when the `Defend` button is pressed
    /// </summary>
    public Spell defenseSpell;
    /// <summary>
    /// Cloned once per indicator. For the damage, critical and healing prototypes, the number is
    /// written into a PPTextLabel on child 0, and each root must carry a FieldTileIndicator, which
    /// is handed to the tile.
    /// </summary>
    public GameObject damageIndicatorPrototype;
    public GameObject criticalDamageIndicatorPrototype;
    public GameObject healingIndicatorPrototype;
    public GameObject missIndicatorPrototype;
    public GameObject creatureStackIndicationPrototype;
    /// <summary>
    /// Animation that's used when according button was pressed
    /// </summary>
    public AnimationBase waitAnimation;
    /// <summary>
    /// Prototype animation that's used to change creature count
    /// </summary>
    public CreatureCountAnimation creatureCountAnimationPrototype;
    /// <summary>
    /// Prototype animation that's used when a creature was hit
    /// </summary>
    public CreatureHitAnimation creatureHitAnimationPrototype;
    /// <summary>
    /// Battle result popup prototype
    /// </summary>
    public BattleEndPopup winPopup;
    /// <summary>
    /// Unit info popup prototype
    /// </summary>
    public UnitInfoShortPopup unitInfoPopupPrototype;
    /// <summary>
    /// Unit info popup prototype
    /// </summary>
    public UnitInfoFullPopup unitInfoFullPopupPrototype;

    public InfoPopup infoPopupPrototype;
    public RagePopup ragePopupPrototype;
    public Chat chatPrototype;
    
    public BattleTutorialMessage tutorialMessagePrototype;
    public BattleTutorialMessage tutorialMessageArrowPrototype;

    /// <summary>
    /// UI sprite bundle prototype
    /// </summary>
    public PPSpriteBundle uiSpriteBundle;
    /// <summary>
    /// Abilities sprite bundle prototype
    /// </summary>
    public PPSpriteBundle abilitiesSpriteBundle;

    /// <summary>
    /// Special button
    /// </summary>
    public ActionButton specialButton;
    /// <summary>
    /// Wait button
    /// </summary>
    public PPButtonBase waitButton;
    /// <summary>
    /// Defend button
    /// </summary>
    public PPButtonBase defenseButton;
    /// <summary>
    /// Rage button
    /// </summary>
    public RageButton rageButton;
    public HelpButton helpButton;
    /// <summary>
    /// Exit button
    /// </summary>
    public PPButtonBase exitButton;
    public PPButtonBase[] helpIconButtons;

    #endregion

    #region Assignable fields

    /// <summary>
    /// All players with armies
    /// </summary>
    internal readonly List<Player> players = new List<Player>(3);
    /// <summary>
    /// Field where all things happen
    /// </summary>
    internal Field field;
    internal BattleTutorial tutorial;
    /// <summary>
    /// Player owned by user
    /// </summary>
    internal Player userPlayer;
    /// <summary>
    /// Player owned by game cpu
    /// </summary>
    internal Player cpuPlayer;
    /// <summary>
    /// Root object to place static placeables, tiles will be found automatically by name
    /// </summary>
    internal Transform placeables;
    /// <summary>
    /// Behaviour script. It's executed if any mission is loaded or played, and skipped otherwise
    /// </summary>
    internal BattleSceneScript script;

    /// <summary>
    /// Each non-null bundle is preloaded in Start. Each non-empty sound name is requested in Start
    /// and released in DoDestroy.
    /// </summary>
    public PPSpriteBundle[] preloadSpriteBundles;
    public String[] preloadSounds;

    #endregion

    #region State fields

    /// <summary>
    /// Current total battle map
    /// </summary>
    internal BattleTile[,] map;
    /// <summary>
    /// Copied from the field's tile counts in Start. They size the map grid and every UtilityMap
    /// the pool creates. In the map, value is the walking cost from the current stack (-1 where
    /// unreached) and type is what the tile offers. CalculateActionMap refills the map before each
    /// decision, and the Move action, TrimPath and DebugMap read it.
    /// </summary>
    internal int mapWidth;
    internal int mapHeight;
    /// <summary>
    /// Touch layer object, mainly to provide static method to unregister all callbacks
    /// </summary>
    internal PPTouchLayer touchLayer;

    /// <summary>
    /// Stack, which will make turn
    /// </summary>
    internal CreatureStack currentStack = null;
    /// <summary>
    /// Action, which will be used in the turn
    /// </summary>
    internal ActionBase currentAction = null;
    /// <summary>
    /// Player, which owns the `currentStack` and makes the action
    /// </summary>
    internal Player currentPlayer = null;
    /// <summary>
    /// Tile, which was selected as a target for the action
    /// </summary>
    internal FieldTile targetTile = null;
    /// <summary>
    /// Current state of playet action. E.g. when `Decide` state is active, then player action is `None`.
    /// After player has decided to wait, it becomes `Wait`.
    /// </summary>
    internal BattleScenePlayerAction playerAction;
    /// <summary>
    /// All current battle creatures
    /// </summary>
    internal List<CreatureStack> totalCreatures;
    /// <summary>
    /// All creatures, which are alive
    /// </summary>
    internal List<CreatureStack> aliveCreatures;
    /// <summary>
    /// Current battle creatures, that are not killed and going in initiative order. Current creature is first
    /// </summary>
    internal List<IBattleSceneActor> initiativeLine;

    /// <summary>
    /// Used to disable hover state (showing move ranges etc) after turn was completed 
    /// </summary>
    internal bool disableHover = false;

    /// <summary>
    /// Reset to false before the TurnStart and Decide tutorial phases and checked right after them.
    /// If a phase set it, the turn is consumed (TurnStart) or the decision state is not run
    /// (Decide).
    /// </summary>
    internal bool skipPhase = false;

    /// <summary>
    /// only for tutorial
    /// </summary>
    internal RagePopup ragePopup;

    /// <summary>
    /// World camera
    /// </summary>
    internal Camera worldCamera;
    /// <summary>
    /// User interface camera
    /// </summary>
    internal Camera uiCamera;

    internal bool killAll;

    /// <summary>
    /// Becomes true in Logic half a second after the battle logic starts, and is never reset here.
    /// </summary>
    public bool zoomIn { get; private set; }
    /// <summary>
    /// Incremented by ProcessDecision each time a wait, defend, move, activation, action or
    /// retaliation has run. It only ever grows.
    /// </summary>
    public int configurationChange { get; private set; }

    /// <summary>
    /// Incremented at the top of each round in Logic, so the first round is 1. Cookies copy it into
    /// roundProcessed so each cookie ticks at most once per round, and a defeat reports it under
    /// "round".
    /// </summary>
    public int currentRound { get; private set; }

    #endregion

    BattleStateBase currentBattleState;

    /// <summary>
    /// Pool of UtilityMaps shared by AcquireUtilityMap and ReleaseUtilityMap. All pooled maps were
    /// created with the mapWidth and mapHeight that were current at creation time.
    /// </summary>
    Stack<UtilityMap> _utilityMaps = new Stack<UtilityMap>();

    int _extraCounter;

    /// <summary>
    /// determines should or not be indication-related visual elements (bars, ordering etc.) visible
    /// </summary>
    bool _indicationVisible = true;

    /// <summary>
    /// Sounds requested in Start, held here so DoDestroy can hand each one back to the sound
    /// manager.
    /// </summary>
    List<PPSound> _preloadedSounds;

    /// <summary>
    /// Filled through AddReward. Win adds only the positive gold amounts to goldPlus.
    /// </summary>
    List<BattleReward> _rewards = new List<BattleReward>(3);

    /// <summary>
    /// Cookie holders that MakeInitiativeLine puts into the initiative line each round. An expired
    /// holder is released and dropped there, and a holder whose cookie is over is released in
    /// Logic.
    /// </summary>
    private List<CreatureStackEffectCookieHolder> _cookieHolders = new List<CreatureStackEffectCookieHolder>();

    /// <summary>
    /// Scratch buffers for Logic's effect ticks. The stack's effects are copied into them, so
    /// ticking can remove effects from the stack's own list without disturbing the loop. Each is
    /// cleared after use.
    /// </summary>
    private List<CreatureStackEffect> _utilityEffectList = new List<CreatureStackEffect>(3);
    private List<CreatureStackEffectCookie> _utilityEffectCookieList = new List<CreatureStackEffectCookie>(3);

    #region Public methods

    public static void StartBattle(String missionName)
    {
        // The current scene name must be captured before the load, because the return trip after
        // the battle depends on it.
        previousScene = Application.loadedLevelName;
        Loader.LoadLevel(missionName);
    }

    /// <summary>
    /// Creates player's chat
    /// </summary>
    /// <returns>Chat object</returns>
    public Chat OpenChat()
    {
        // The chat is created at the origin with z 20 and returned to the caller, which owns it
        // from then on.
        return (Chat)Instantiate(chatPrototype, new Vector3(0, 0, 20), Quaternion.identity);
    }

    /// <summary>
    /// Acquires a utility map
    /// </summary>
    /// <returns>A utility map</returns>
    public UtilityMap AcquireUtilityMap()
    {
        // A pooled map is reused as it was left by ReleaseUtilityMap. Only an empty pool costs an
        // allocation.
        if (_utilityMaps.Count > 0) {
            return _utilityMaps.Pop();
        }
        return new UtilityMap(mapWidth, mapHeight);
    }

    /// <summary>
    /// Releases utility map
    /// </summary>
    /// <param name="map">Utility map to release</param>
    public void ReleaseUtilityMap(UtilityMap map)
    {
        // Clearing before pooling is what lets GetDistance skip its own reset. A map must not be
        // used after it is released, because the next AcquireUtilityMap may hand it out again.
        map.Clear();
        _utilityMaps.Push(map);
    }

    /// <summary>
    /// Distances are calculated from (0, 0) to (max, max), on the way through tiles the distance increases by 1
    /// </summary>
    public void MarkDistance(UtilityMap utilityMap, int x0, int y0, bool countImpassable)
    {
        // Unlike GetDistance, this resets marked and value over the whole grid first, so it works
        // on any map, pooled or not. Afterwards value holds the step count from (x0, y0), or -1
        // where no path was found.
        var map = utilityMap.map;
        for (var i = 0; i < mapWidth; i++) {
            for (var j = 0; j < mapHeight; j++) {
                map[i,j].marked = false;
                map[i,j].value = -1;
            }
        }
        // Breadth-first search: a tile is marked when it is first queued, so the first value it
        // gets is its shortest step count. For example, a start at (2,3) gives its in-field
        // neighbours 1 and their unmarked neighbours 2.
        map[x0, y0].marked = true;
        map[x0, y0].value = 0;
        utilityMap.queue.Clear();
        utilityMap.queue.Enqueue(new IntVector2(x0, y0));
        while (utilityMap.queue.Count > 0) {
            var next = utilityMap.queue.Dequeue();
            var nextValue = map[next.x,next.y].value + 1;
            foreach (var dir in Utilities.Directions) {
                var node = next + dir;
                var nextTile = field.GetTileAtIndex(node);
                // GetTileAtIndex returning null covers both positions outside the field and holes
                // in it. Neither gets a value.
                if (nextTile == null || map[node.x,node.y].marked) {
                    continue;
                }
                // With countImpassable false, blocked tiles stay at -1 and the search does not go
                // through them. With true, every existing tile is reached.
                if (!countImpassable && !nextTile.isPassableThrough) {
                    continue;
                }
                map[node.x, node.y].marked = true;
                map[node.x, node.y].value = nextValue;
                utilityMap.queue.Enqueue(node);
            }
        }
    }

    /// <summary>
    /// Calculates shortest distance between two field points
    /// </summary>
    /// <param name="a">First point</param>
    /// <param name="b">Second point</param>
    /// <param name="countImpassable">Should count impassable things as a way</param>
    public int GetDistance(IntVector2 a, IntVector2 b, bool countImpassable = false)
    {
        return GetDistance(a.x, a.y, b.x, b.y, countImpassable);
    }

    /// <summary>
    /// Calculates shortest distance between two field points
    /// </summary>
    /// <param name="a">First point</param>
    /// <param name="b">Second point</param>
    /// <param name="prev">The previous position of the shortest way</param>
    /// <param name="countImpassable">Should count impassable things as a way</param>
    public int GetDistance(IntVector2 a, IntVector2 b, out IntVector2 prev, bool countImpassable)
    {
        // The out parameters write straight into the fields of prev, so the caller gets the tile
        // from which the target was reached.
        return GetDistance(a.x, a.y, b.x, b.y, out prev.x, out prev.y, countImpassable);
    }

    /// <summary>
    /// Calculates shortest distance between two field points
    /// </summary>
    /// <param name="x0">First point X</param>
    /// <param name="y0">First point Y</param>
    /// <param name="x1">Second point X</param>
    /// <param name="y1">Second point Y</param>
    /// <param name="countImpassable">Should count impassable things as a way</param>
    /// <returns>Calculated distance</returns>
    public int GetDistance(int x0, int y0, int x1, int y1, bool countImpassable)
    {
        return GetDistance(x0, y0, x1, y1, out _, out _, countImpassable);
    }

    /// <summary>
    /// Breadth-first search from (x0, y0) that stops at the first step onto (x1, y1). It returns
    /// Int32.MaxValue when the target cannot be reached. xBefore and yBefore hold the tile the path
    /// came from, or the start when nothing was found. This relies on the acquired map being
    /// unmarked, which ReleaseUtilityMap's Clear and a fresh construction provide.
    /// </summary>
    public int GetDistance(int x0, int y0, int x1, int y1, out int xBefore, out int yBefore, bool countImpassable)
    {
        xBefore = x0;
        yBefore = y0;
        // Equal points return 0 with the start as the previous tile, without touching the pool.
        if (x0 == x1 && y0 == y1) {
            return 0;
        }
        var utilityMap = AcquireUtilityMap();
        var map = utilityMap.map;
        map[x0, y0].marked = true;
        map[x0, y0].value = 0;
        utilityMap.queue.Clear();
        utilityMap.queue.Enqueue(new IntVector2(x0, y0));
        // Int32.MaxValue marks "not found" and is also what callers get for an unreachable target.
        var found = Int32.MaxValue;
        while (utilityMap.queue.Count > 0) {
            var next = utilityMap.queue.Dequeue();
            var nextValue = map[next.x,next.y].value + 1;
            foreach (var dir in Utilities.Directions) {
                var node = next + dir;
                var tile = field.GetTileAtIndex(node);
                if (tile == null) {
                    continue;
                }
                // The target is tested before the marked and passability checks, so an occupied or
                // impassable target can still end the search. For example, from (0,0) to (0,2)
                // with (0,1) free: (0,1) gets 1, and dequeuing it gives nextValue 2, so the result
                // is 2 with (0,1) as the previous tile.
                if (node.x == x1 && node.y == y1) {
                    // The last step is accepted only if the tile stepped from is free, if it is
                    // the start (nextValue 1), or if impassable tiles count. A path that would end
                    // by stepping off an occupied tile is rejected here, and the search goes on
                    // looking for another approach.
                    if (countImpassable || field.GetTileAtIndex(next).IsFreeFor(null) || nextValue == 1) {
                        found = nextValue;
                        xBefore = next.x;
                        yBefore = next.y;
                        break;
                    }
                }
                if (map[node.x,node.y].marked) {
                    continue;
                }
                if (!countImpassable && !tile.isPassableThrough) {
                    continue;
                }
                map[node.x, node.y].marked = true;
                map[node.x, node.y].value = nextValue;
                utilityMap.queue.Enqueue(node);
            }
            // The break above only leaves the direction loop, so this check is needed to stop the
            // queue loop as well.
            if (found != Int32.MaxValue) {
                break;
            }
        }
        // Every path after the acquire, including the not-found case, comes through here, so the
        // map always goes back to the pool.
        ReleaseUtilityMap(utilityMap);
        return found;
    }

    public void DebugMap()
    {
        // Labels the scene's map values (from the last CalculateActionMap) on each existing tile,
        // not any UtilityMap.
        for (var i = 0; i < mapWidth; i++) {
            for (var j = 0; j < mapHeight; j++) {
                var tile = field.GetTileAtIndex(i, j);
                if (tile != null) {
                    PPDebug.AppendLabel(map[i, j].value.ToString(), tile.transform, Color.yellow);
                }
            }
        }
    }

    /// <summary>
    /// returns false if path became longer than allowed speed
    /// </summary>
    public bool TrimPath(ref int x, ref int y, int pointsLeft)
    {
        // Walks back from (x, y) over the map filled by CalculateActionMap, each step moving to a
        // neighbour whose value is one lower, until it finds a tile that is free and costs no more
        // than pointsLeft. That tile is written back through x and y.
        var tile = map[x, y];
        var sx = x;
        var sy = y;
        while (true) {
            // Reaching the stack's own tile (value 0) means no earlier tile qualified. x and y are
            // then set to that start tile and false is returned.
            if (tile.value == 0) {
                x = sx;
                y = sy;
                return false;
            }
            // try to find free tile to trim the unnessesary part of the way
            if (field.GetTileAtIndex(sx, sy).IsFreeFor(null) && tile.value <= pointsLeft) {
                x = sx;
                y = sy;
                return true;
            }
            // For example, with pointsLeft 3 and an occupied target of value 5, the walk goes to a
            // neighbour valued 4 and then 3. If that tile is free, it is returned with true.
            var found = false;
            foreach (var dir in Utilities.Directions) {
                var nx = sx + dir.x;
                var ny = sy + dir.y;
                var tileT = field.GetTileAtIndex(nx, ny);
                if (tileT == null) {
                    continue;
                }
                if (map[nx, ny].value == tile.value - 1) {
                    sx = nx;
                    sy = ny;
                    tile = map[nx, ny];
                    found = true;
                    break;
                }
            }
            // No neighbour with value one lower means the chain is broken, for example when the
            // start tile had -1. The method then returns false, with x and y left as they were
            // passed in.
            if (!found) {
                return false;
            }
        }
    }

    /// <summary>
    /// Shows healing animation
    /// </summary>
    /// <param name="stack">Stack, which is healed</param>
    /// <param name="value">Amount of hit points have been healed</param>
    /// <param name="animations">Animation sequence, which is used to track when animations are finished</param>
    public void ShowHealing(CreatureStack stack, int from, int value,
                            AnimationSequence animations)
    {
        // from and to are clamped to 0..maxHitPoints, and value is recomputed as the actual gain.
        // For example, with a maximum of 50, from 45 and value 10, to becomes 50 and the indicator
        // shows 5.
        var maxHitPoints = stack.GetEffectiveAttributes().maxHitPoints;
        from = Mathf.Clamp(from, 0, maxHitPoints);
        var to = Mathf.Clamp(from + value, 0, maxHitPoints);
        value = to - from;
        // The bar animation is added only for a real gain. The healing number is still shown after
        // it, even when it reads 0.
        if (value > 0) {
            var animation = (CreatureHitAnimation)Instantiate(creatureHitAnimationPrototype);
            animation.Configure(stack,
                                (float) from / maxHitPoints,
                                (float) to / maxHitPoints, false);
            animations.Monitor(animation);
            animation.Play();
        }
        var heal = (GameObject)Instantiate(healingIndicatorPrototype);
        heal.transform.GetChild(0).GetComponent<PPTextLabel>().text = value.ToString();
        stack.tile.AddIndicator(heal.GetComponent<FieldTileIndicator>(), stack.creature.visualHeight);
    }

    public void ShowHealingStack(CreatureStack stack, int from, int to, int value, AnimationSequence animations)
    {
        // Healing that raises the creature count plays the count animation. The raw value is shown
        // as is, without clamping.
        ShowStackCountChange(stack, from, to, animations);
        var heal = (GameObject)Instantiate(healingIndicatorPrototype);
        heal.transform.GetChild(0).GetComponent<PPTextLabel>().text = value.ToString();
        stack.tile.AddIndicator(heal.GetComponent<FieldTileIndicator>(), stack.creature.visualHeight);
    }

    public void ShowDamageNumber(CreatureStack stack, int value, bool critical)
    {
        // Fire-and-forget: the indicator is handed to the tile and is not monitored by any
        // AnimationSequence.
        var damageIndicator = (GameObject)Instantiate(critical ? criticalDamageIndicatorPrototype : damageIndicatorPrototype);
        damageIndicator.transform.GetChild(0).GetComponent<PPTextLabel>().text = value.ToString();
        stack.tile.AddIndicator(damageIndicator.GetComponent<FieldTileIndicator>(), stack.creature.visualHeight);
    }

    /// <summary>
    /// Shows damage animation
    /// </summary>
    /// <param name="stack">Stack to show damage on</param>
    /// <param name="animations">Animation sequence, which is used to track when animations are finished</param>
    public void ShowDamage(CreatureStack stack, int from, int to, bool critical, AnimationSequence animations)
    {
        // Both ends are clamped to 0..maxHitPoints. A hit animation plays only if the bar actually
        // drops, so equal values or a gain show nothing. For example, with a maximum of 40, from
        // 30 and to 10, the bar goes from 0.75 to 0.25.
        var maxHitPoints = stack.GetEffectiveAttributes().maxHitPoints;
        from = Mathf.Clamp(from, 0, maxHitPoints);
        to = Mathf.Clamp(to, 0, maxHitPoints);
        if (from <= to) {
            return;
        }
        var animation = (CreatureHitAnimation)Instantiate(creatureHitAnimationPrototype);
        animation.Configure(stack,
                            (float) from / maxHitPoints,
                            (float) to / maxHitPoints, false);
        animations.Monitor(animation);
        animation.Play();
    }

    /// <summary>
    /// Shows miss animation
    /// </summary>
    /// <param name="stack">Stack to show animation on</param>
    /// <param name="animations">Animation sequence, which is used to track when animations are finished</param>
    public void ShowMiss(CreatureStack stack, AnimationSequence animations)
    {
        // The miss indicator is attached to the tile at the creature's visual height. No animation
        // is added to the sequence.
        var missIndicator = (GameObject)Instantiate(missIndicatorPrototype);
        stack.tile.AddIndicator(missIndicator.GetComponent<FieldTileIndicator>(), stack.creature.visualHeight);
    }

    /// <summary>
    /// Shows damage animation for non-damage actions
    /// </summary>
    /// <param name="stack">Stack to show animation on</param>
    /// <param name="animations">Animation sequence, which is used to track when animations are finished</param>
    [Obsolete("Use CreatureStack.TakeActionDamage instead")]
    public void ShowDamageAndDead(CreatureStack stack, int from, int to, int deadFrom, int deadTo, bool critical,
                                  AnimationSequence animations)
    {
        // Only the dead counts drive the animation here, as a creature count change from deadFrom
        // to deadTo.
        ShowStackCountChange(stack, deadFrom, deadTo, animations);
    }

    /// <summary>
    /// Shows animation on change of creature count
    /// </summary>
    /// <param name="stack">Stack to show animation on</param>
    /// <param name="animations">Animation sequence, which is used to track when animations are finished</param>
    public void ShowStackCountChange(CreatureStack stack, int from, int to, AnimationSequence animations)
    {
        // Monitor comes before Play, so the sequence learns of the animation before it can finish.
        // Callers wait on the sequence rather than on the animation.
        var animation = (CreatureCountAnimation)Instantiate(creatureCountAnimationPrototype);
        animation.Configure(stack, from, to);
        animations.Monitor(animation);
        animation.Play();
    }

    /// <summary>
    /// Shows stack count 
    /// </summary>
    public void ShowIndication()
    {
        // The flag is kept so that ShowBars and InitializeCreature respect the current choice for
        // stacks handled later.
        _indicationVisible = true;
        foreach (var totalCreature in totalCreatures) {
            totalCreature.ShowIndication();
        }
    }

    /// <summary>
    /// Hides stack count 
    /// </summary>
    public void HideIndication()
    {
        // HideIndication runs at the start of Logic, so indication begins hidden once the battle
        // logic starts.
        _indicationVisible = false;
        foreach (var totalCreature in totalCreatures) {
            totalCreature.HideIndication();
        }
    }

    public void ShowBars()
    {
        // Bars are not shown while indication is hidden. Order labels are refreshed first so the
        // bars appear with current positions.
        if (!_indicationVisible) {
            return;
        }
        SetOrderIndication();
        foreach (var totalCreature in totalCreatures) {
            totalCreature.ShowBar();
        }
    }

    public void HideBars()
    {
        foreach (var totalCreature in totalCreatures) {
            totalCreature.HideBar();
        }
    }

    public void SetOrderIndication()
    {
        // Each stack gets its 1-based position in initiativeLine, or "-" if absent. For example, a
        // stack at index 2 shows "3", and one that has finished its turn shows "-". IndexOf is
        // linear, so this costs stacks times line length.
        for (var i = 0; i < totalCreatures.Count; i++) {
            var stack = totalCreatures[i];
            var index = initiativeLine.IndexOf(stack);
            if (index < 0) {
                totalCreatures[i].SetOrder("-");
            } else {
                totalCreatures[i].SetOrder((index + 1).ToString());
            }
        }
    }

    /// <summary>
    /// Removes stack from alive creatures list
    /// </summary>
    /// <param name="creatureStack">Killed creature stack</param>
    public void SetCreatureDead(CreatureStack creatureStack)
    {
        // The stack stays in totalCreatures, and initiativeLine drops it only when Logic or
        // UpdateInitiativeLine reaches it. Each effect is cleaned before the list is emptied, and
        // the indication is refreshed after.
        aliveCreatures.Remove(creatureStack);
        if (creatureStack.effects != null) {
            foreach (var effect in creatureStack.effects) {
                effect.Clean();
            }
            creatureStack.effects.Clear();
            creatureStack.RefreshEffectIndication();
        }
    }

    /// <summary>
    /// Adds the specified effect to the target, using the current turn owner
    /// </summary>
    /// <param name="builder">Effect builder</param>
    /// <param name="target">Target to attach the effect to</param>
    /// <param name="count">Creature count to affect</param>
    /// <returns>Newly created effect, which is stored in the main effects list at creature stack</returns>
    public CreatureStackEffect AddEffect(ICreatureStackEffectBuilder builder, CreatureStack target, int count)
    {
        // Returns null for a null builder, when no stack is taking its turn, or for a missing or
        // dead target. The cookie is created before those checks, so it is simply discarded in the
        // later cases.
        if (builder == null) {
            return null;
        }
        // The cookie carries the affected creature count. A builder may return no cookie, in which
        // case a new effect is always created.
        var cookie = builder.CreateEffectCookie();
        if (cookie != null) {
            cookie.count = count;
        }
        // An effect can only be added while a turn is in progress, because currentStack is the
        // only source of an owner here.
        var owner = currentStack;
        if (owner == null) {
            Debug.LogError("No turn owner for effect is available");
            return null;
        }
        if (target == null || target.isDead) {
            return null;
        }
        if (target.effects == null) {
            target.effects = new List<CreatureStackEffect>(2);
        }
        CreatureStackEffect effect = null;
        if (cookie != null) {
            // Searches from the end for an effect with the same non-empty id as the cookie. If one
            // is found, the new cookie stacks onto it instead of creating a duplicate effect.
            for (var i = target.effects.Count - 1; i >= 0; i--) {
                if (!String.IsNullOrEmpty(target.effects[i].id) && target.effects[i].id == cookie.id) {
                    effect = target.effects[i];
                    break;
                }
            }
        }
        // A new effect gets its target set here, before the cookie is added, since later code
        // reaches the stack through effect.target.
        if (effect == null) {
            target.effects.Add(effect = builder.CreateEffect());
            effect.target = target;
        }
        // A null cookie is passed through as well when the builder produced none.
        effect.AddCookie(cookie);
        target.RefreshEffectIndication();
        return effect;
    }

    /// <summary>
    /// Removes a specific effect from the creature's effect list
    /// </summary>
    /// <param name="effect">Effect to remove</param>
    public bool RemoveEffect(CreatureStackEffect effect)
    {
        // Returns false without side effects when the target has no effect list or the effect is
        // not in it. Otherwise the effect is cleaned before removal, and the indication is
        // refreshed.
        var creature = effect.target;
        if (creature.effects == null) {
            return false;
        }
        var index = creature.effects.IndexOf(effect);
        if (index < 0) {
            return false;
        }
        effect.Clean();
        creature.effects.RemoveAt(index);
        creature.RefreshEffectIndication();
        return true;
    }

    public void GenerateRage(ActionBase action, CreatureStack target, AnimationSequence aniSequence)
    {
        // Rage goes to the player owning the hit target, and only when the action is not that
        // player's own. A null action counts as foreign, so it still generates rage.
        if (target == null || target.player == null || (action != null && action.player == target.player)) {
            return;
        }
        var player = target.player;
        // Rage grows by one per call up to maxRage. For example, with rage 2 and a maximum of 3,
        // the first call gives 3 and the next returns here.
        if (player.rage >= player.maxRage) {
            return;
        }
        ++player.rage;
        // Only the user's player animates the button, and only when it is shown. The CPU still
        // gains rage silently.
        if (player == userPlayer && !player.hideRageButton) {
            rageButton.Animate(target, aniSequence, 1);
        }
    }

    /// <summary>
    /// Instantiates an instance of specified creature
    /// </summary>
    /// <param name="creature">Prototype creature</param>
    /// <param name="player">Player to own the creature</param>
    /// <param name="tile">Tile to place the instantiated creature</param>
    /// <param name="count">Count of creatures in a stack</param>
    /// <returns>Instance of the creature</returns>
    public CreatureStack InstantiateCreature(Creature creature, Player player, FieldTile tile, int count)
    {

        // Each failed check logs an error and returns null before anything is instantiated. The
        // tile must be free for this creature.
        if (creature == null) {
            Debug.LogError("Invalid creature");
            return null;
        }
        if (player == null) {
            Debug.LogError("Invalid player");
            return null;
        }
        if (tile == null || !tile.IsFreeForCreature(creature)) {
            Debug.LogError("Invalid target tile");
            return null;
        }
        // A count of zero or below becomes 1.
        count = Mathf.Max(1, count);

        // The prototype creature is cloned. The clone's CreatureStackBuilderBase, if any, is
        // destroyed, so the stack is assembled only by this method.
        var instance = (Creature)Instantiate(creature);
        var stackBuilder = instance.GetComponent<CreatureStackBuilderBase>();
        if (stackBuilder != null) {
            Destroy(stackBuilder);
        }
        // A new container object holds the CreatureStack and becomes the creature's parent. It
        // starts at the creature's position and is named after its metadata class name.
        var container = new GameObject();
        var stack = container.AddComponent<CreatureStack>();
        container.transform.position = instance.transform.position;
        container.name = instance.metadata.className;
        instance.transform.parent = container.transform;
        stack.count = count;
        // The stack is registered with its player and both creature lists before tile assignment
        // and effect setup, so those steps see a fully listed stack.
        player.AddCreature(stack);
        totalCreatures.Add(stack);
        aliveCreatures.Add(stack);

        // Order matters: the stack gets its tile, then its effects, then its slot in the current
        // initiative line.
        field.AssignStackToTile(stack, tile);
        InitializeCreature(stack);
        PlaceInLine(stack);
        return stack;
    }

    public bool PlaceObject(Placeable placeable, FieldTile tile)
    {
        // Returns false with a logged error for a missing placeable or a tile not free for it.
        // Otherwise the field takes the placeable.
        if (placeable == null) {
            Debug.LogError("Invalid placeable");
            return false;
        }
        if (tile == null || !tile.IsFreeFor(placeable)) {
            Debug.LogError("Invalid target tile");
            return false;
        }
        field.AssignPlaceable(placeable, tile);
        return true;
    }

    /// <summary>
    /// Adds reward, which will be appended to the win message and received after the win
    /// </summary>
    public void AddReward(BattleReward reward)
    {
        // Null rewards are ignored.
        if (reward == null) {
            return;
        }
        _rewards.Add(reward);
    }

    #endregion
    /// <summary>
    /// Hands every sound requested in Start back to the sound manager before the base destroy. This
    /// runs only if sounds were preloaded.
    /// </summary>
    public override void DoDestroy()
    {
        if (_preloadedSounds != null) {
            for (var i = _preloadedSounds.Count - 1; i >= 0; i--) {
                GlobalSingletonBehaviour<PPSoundManager>.current.ReleaseSound(_preloadedSounds[i]);
            }
            _preloadedSounds.Clear();
        }
        GlobalSingletonBehaviour<PPTextureManager>.current.IncrementBatch();
        base.DoDestroy();
    }
    #region Private methods

    /// <summary>
    /// Inserts new stack ro initiative line with respect to according creatures' initiative
    /// </summary>
    /// <param name="stack">Stack to insert</param>
    void PlaceInLine(IBattleSceneActor stack)
    {
        // With an empty line, nothing is inserted. The same holds when the head is the acting
        // stack and would sort after the new stack, since inserting before it would reorder the
        // current turn. Either way the new stack can only join through a later MakeInitiativeLine.
        if (initiativeLine.Count == 0 || (initiativeLine[0].type == BattleSceneActorType.Creature &&
                                          (CreatureStack)initiativeLine[0] == currentStack &&
                                          CompareCreatureInitiative(initiativeLine[0], stack) > 0)) {
            return;
        }
        // Inserts before the first actor that sorts after the new one. With equal rank (compare 0)
        // the new stack goes after existing equals, and at the end if nothing sorts after it.
        for (var i = 0; i < initiativeLine.Count; i++) {
            if (CompareCreatureInitiative(initiativeLine[i], stack) > 0) {
                initiativeLine.Insert(i, stack);
                return;
            }
        }
        initiativeLine.Add(stack);
    }

    /// <summary>
    /// This is battle sequence
    /// </summary>
    IEnumerator Start()
    {
        // Picks the first camera that renders layer 0 as the world camera, and the first that
        // renders the special button's layer as the UI camera. One camera can fill both roles.
        var cameras = Camera.allCameras;
        var uiLayer = specialButton.gameObject.layer;
        for (var i = 0; i < cameras.Length; i++) {
            var cam = cameras[i];
            if (worldCamera == null && ((cam.cullingMask & 1) != 0)) {
                worldCamera = cam;
            }
            if (uiCamera == null && ((cam.cullingMask & (1 << uiLayer)) != 0)) {
                uiCamera = cam;
            }
        }

        // The loader handle is kept so its hide can be awaited after assets finish loading.
        var loader = Loader.FinishLoading();
        current = this;
        if (preloadSounds != null && preloadSounds.Length > 0) {
            _preloadedSounds = new List<PPSound>(preloadSounds.Length);
            // Sounds are requested from the last entry back to the first, skipping empty names.
            for (var i = preloadSounds.Length - 1; i >= 0 ; --i) {
                if (String.IsNullOrEmpty(preloadSounds[i])) {
                    continue;
                }
                _preloadedSounds.Add(GlobalSingletonBehaviour<PPSoundManager>.current.RequestSound(preloadSounds[i]));
            }
        }
        if (preloadSpriteBundles != null && preloadSpriteBundles.Length > 0) {
            for (var i = preloadSpriteBundles.Length - 1; i >= 0; --i) {
                if (preloadSpriteBundles[i] == null) {
                    continue;
                }
                preloadSpriteBundles[i].Preload();
            }
        }
        GlobalSingletonBehaviour<PPSoundManager>.current.PlayMusic("Music/Battle", true);
        mapWidth = field.tilesWidth;
        mapHeight = field.tilesHeight;
        // The scene map is sized from the field here, so any code that reads map or mapWidth must
        // run after this point.
        map = new BattleTile[field.tilesWidth, field.tilesHeight];
        touchLayer = AutoSingletonBehaviour<PPTouchManager>.current.groundLayer;
        if (placeables != null) {
            field.AssignPlaceables(placeables);
        }

        // count sums every army's size so the creature lists and initiative line start with enough
        // capacity.
        var count = 0;
        foreach (var p in players) {
            if (p.side == PlayerSide.Enemy) {
                cpuPlayer = p;
            } else if (p.side == PlayerSide.Player) {
                userPlayer = p;
            }
            p.LoadArmy();
            count += p.totalArmy.Count;
        }
       
        //hide rage button if no spells are available
        if (userPlayer != null) {
            // Only non-null entries count as available spells.
            var hasSpells = false;
            foreach (var s in userPlayer.availableSpells) {
                if (s != null) {
                    hasSpells = true;
                    break;
                }
            }
            userPlayer.hideRageButton = !hasSpells;
        }

        // totalCreatures keeps players' order and army order. aliveCreatures starts as a separate
        // copy, which SetCreatureDead shrinks.
        totalCreatures = new List<CreatureStack>(count);
        foreach (var p in players) {
            totalCreatures.AddRange(p.totalArmy);
        }
        aliveCreatures = new List<CreatureStack>(totalCreatures);

        // Stacks get their tiles before their effects are built.
        field.AssignStacks();
        foreach (var creature in totalCreatures) {
            InitializeCreature(creature);
        }

        // The line stays empty until Logic's first MakeInitiativeLine, so PlaceInLine adds nothing
        // before then.
        initiativeLine = new List<IBattleSceneActor>(count);

        // A mission script may run its own start sequence, which is awaited before the battle goes
        // on.
        if (script != null) {
            var onStart = script.DoStart();
            if (onStart != null) {
                yield return onStart;
            }
        }

        // One frame passes before unused textures are unloaded and the wait on the texture and
        // sound managers begins.
        yield return null;

        GlobalSingletonBehaviour<PPTextureManager>.current.UnloadUnusedTextures();

        // migrate from async loading to our coroutine
        while (GlobalSingletonBehaviour<PPTextureManager>.current.isLoading || GlobalSingletonBehaviour<PPSoundManager>.current.isLoading) {
            yield return null;
        }

        // The loading screen is hidden only after both managers report they are no longer loading.
        yield return loader.Hide();

        // Each enemy creature class not yet in the save's encountered list is added to it, and its
        // info popup is shown. The next popup waits until the previous one is destroyed, since a
        // destroyed Unity object tests false. The save is stored once at the end, and only if
        // something was added.
        var saveProgress = false;
        foreach (var infoStack in cpuPlayer.totalArmy) {
            var creature = infoStack.creature.metadata;
            if (!GameData.Save.Current.Progress.encounteredCreatures.Contains(creature.className)) {
                saveProgress = true;
                GameData.Save.Current.Progress.encounteredCreatures.Add(creature.className);
                var popup = ShowUnitInfo(creature);
                while (popup) {
                    yield return null;
                }
            }
        }
        if (saveProgress) {
            GameData.Save.Current.Store();
        }
        
        // Logic is started by name, so it runs as a separate coroutine while Start ends here.
        StartCoroutine("Logic");
    }

    /// <summary>
    /// Displays tutorial message over the specified tile
    /// </summary>
    /// <param name="tile">Tile to display message over</param>
    /// <param name="text">Message text</param>
    /// <param name="follow">If tile is linked to a creature then the message will follow it</param>
    /// <returns>Message object</returns>
    public BattleTutorialMessage ShowTutorialMessage(FieldTile tile, string text, bool follow = false)
    {
        // The message sits 10 units above the creature's visual height, or 50 above an empty tile.
        // The world point goes through screen space into the UI camera's space.
        var worldPos = tile.transform.position;
        if (tile.creature != null) {
            worldPos.y += tile.creature.creature.visualHeight + 10;
        } else {
            worldPos.y += 50;
        }
        worldPos = uiCamera.ScreenToWorldPoint(worldCamera.WorldToScreenPoint(worldPos));
        // Half the UI view width is derived from the orthographic size and aspect. Then x is kept
        // 200 units inside either edge. For example, with a half width of 480 and x at -400, -600
        // is past -480, so x becomes -280.
        var halfWidth = uiCamera.aspect * uiCamera.orthographicSize;
        //clamp to port/left
        if (worldPos.x - 200 < -halfWidth) {
            worldPos.x = -halfWidth + 200;
        }
        //clamp to starboard/right
        else if (worldPos.x + 200 > halfWidth) {
            worldPos.x = halfWidth - 200;
        }
        return ShowTutorialMessage(tutorialMessagePrototype, worldPos, text, follow && tile.creature != null ? tile.creature.transform : null);
    }

    public BattleTutorialMessage ShowTutorialMessageArrow(FieldTile tile, string text, bool follow = false)
    {
        // Unlike the plain message, the arrow points at the tile itself, with no height offset and
        // no clamping.
        var worldPos = tile.transform.position;
        worldPos = uiCamera.ScreenToWorldPoint(worldCamera.WorldToScreenPoint(worldPos));
        return ShowTutorialMessage(tutorialMessageArrowPrototype, worldPos, text, follow && tile.creature != null ? tile.creature.transform : null);
    }

    public BattleTutorialMessage ShowTutorialMessage(BattleTutorialMessage prototype, Vector3 pos, string text, Transform follow = null)
    {
        // z is fixed at 10 whatever the caller passed. With a follow transform, the message is
        // parented to it and moves with the creature.
        pos.z = 10;
        var message = (BattleTutorialMessage)Instantiate(prototype, pos, Quaternion.identity);
        message.text = text;
        message.gameObject.SetActive(true);
        if (follow) {
            message.transform.parent = follow;
        }
        return message;
    }

    /// <summary>
    /// Displays unit info popup
    /// </summary>
    /// <param name="creature">Creature to display info about</param>
    public UnitInfoShortPopup ShowUnitInfo(CreatureMetadata creature)
    {
        // The popup is returned so callers can wait on it. Start does this by polling until it is
        // destroyed.
        var popup = (UnitInfoShortPopup)Instantiate(unitInfoPopupPrototype);
        popup.creature = creature;
        popup.gameObject.SetActive(true);
        return popup;
    }

    public UnitInfoFullPopup ShowUnitInfoFull(CreatureMetadata creature)
    {
        var popup = (UnitInfoFullPopup)Instantiate(unitInfoFullPopupPrototype);
        popup.creature = creature;
        popup.gameObject.SetActive(true);
        return popup;
    }

    public InfoPopup ShowInfo(string title, string text, PPSpriteBundle iconSpriteBundle, String iconSprite)
    {
        // Created at the popup layer depth and activated only after all fields are set.
        var popup = (InfoPopup)Instantiate(infoPopupPrototype, new Vector3(0, 0, BattleMapLayers.Popup), Quaternion.identity);
        popup.title = title;
        popup.description = text;
        popup.iconSpriteBundle = iconSpriteBundle;
        popup.iconSprite = iconSprite;
        popup.gameObject.SetActive(true);
        return popup;
    }

    /// <summary>
    /// Prepares initiative line to battle
    /// </summary>
    void MakeInitiativeLine()
    {
        // Built from each player's full army, so stacks added since the last round are included.
        // Dead stacks are left out, and the rest have their waiting, turn-finished and
        // spent-points state reset.
        initiativeLine.Clear();
        foreach (var army in players) {
            foreach (var stack in army.totalArmy) {
                if (stack.isDead) {
                    continue;
                }
                stack.isWaiting = false;
                stack.hasFinishedTurn = false;
                stack.actionPointsSpent = 0;
                initiativeLine.Add(stack);
            }
        }

        // Grows the capacity once for all cookie holders, before they are appended.
        if (initiativeLine.Capacity < initiativeLine.Count + _cookieHolders.Count) {
            initiativeLine.Capacity += _cookieHolders.Count;
        }
        // Runs backwards so RemoveAt does not shift holders still to be visited. Expired holders
        // are released and dropped, and the others join the line.
        for (var i = _cookieHolders.Count - 1; i >= 0; i--) {
            var holder = _cookieHolders[i];
            if (holder.expired) {
                holder.Release();
                _cookieHolders.RemoveAt(i);
            } else {
                initiativeLine.Add(holder);
            }
        }

        // Full sort by CompareCreatureInitiative, so the first actor in the list acts first.
        initiativeLine.Sort(CompareCreatureInitiative);
    }

    /// <summary>
    /// Removes dead stacks
    /// </summary>
    void UpdateInitiativeLine()
    {
        // Removes expired actors from the back so indices stay valid.
        for (var i = initiativeLine.Count - 1; i >= 0; i--) {
            var actor = initiativeLine[i];
            if (actor.expired) {
                initiativeLine.RemoveAt(i);
            }
        }
        // Bubble sort that stops after a pass with no swaps. Equal actors keep their order, and a
        // line that is nearly sorted after one change (a stack starting to wait) costs few passes.
        for (var i = 0; i < initiativeLine.Count - 1; i++) {
            var swapped = false;
            for (var j = (initiativeLine.Count - 1); j > i; j--) {
                if (CompareCreatureInitiative(initiativeLine[j], initiativeLine[j - 1]) < 0) {
                    var tmp = initiativeLine[j];
                    initiativeLine[j] = initiativeLine[j - 1];
                    initiativeLine[j - 1] = tmp;
                    swapped = true;
                }
            }
            if (!swapped) {
                break;
            }
        }
    }

    /// <summary>
    /// Negative means a acts before b. Non-waiting actors come first. Among them, higher initiative
    /// goes first, then higher order. Waiting actors use the reverse, so the slowest waiting actor
    /// goes first. For example, with initiatives 7 and 5, neither waiting, factor is -2, so the 7
    /// acts first. If both are waiting, the result is 2, so the 5 acts first.
    /// </summary>
    public static int CompareCreatureInitiative(IBattleSceneActor a, IBattleSceneActor b)
    {
        //prioritize waiting or not
        if (a.isWaiting != b.isWaiting) {
            return a.isWaiting ? 1 : -1;
        }
        //first compare speeds
        var factor = b.initiative - a.initiative;
        if (factor != 0) {
            return !a.isWaiting ? factor : -factor;
        }
        //speeds are equal, compare order of creatures (id basically)
        if (b.order < a.order) {
            return !a.isWaiting ? -1 : 1;
        }
        else if (b.order > a.order) {
            return !a.isWaiting ? 1 : -1;
        }
        //extra orders are zero
        if (a.extraOrder == 0 && b.extraOrder == 0) {
            return 0;
        }
        //...both non-zero, we compare them normally
        if (a.extraOrder != 0 && b.extraOrder != 0) {
            return a.extraOrder - b.extraOrder;
        }
        //...compare in the opposite order (non-zero first)
        return b.extraOrder - a.extraOrder;
    }

    void UpdateRageCounter()
    {
        // Copies the user's rage into the button after an action may have spent or gained some.
        rageButton.value = userPlayer.rage;
    }

    /// <summary>
    /// Makes bottom buttons enabled
    /// </summary>
    void EnableBottomButtons(out YieldInstruction yi)
    {
        yi = null;
        // Defend and wait respond only on the user's turns. Wait also stays off for a stack that
        // is already waiting.
        var enable = currentPlayer.side == PlayerSide.Player;
        defenseButton.IsEnabled = enable;
        waitButton.IsEnabled = (enable && !currentStack.isWaiting);
        // The special button is re-enabled on every turn, and its refresh may hand back a yield
        // instruction that Logic waits on.
        specialButton.isDisabled = false;
        specialButton.Refresh(out yi);

        // When the rage button is shown, it is enabled only on the user's turn. Its availability
        // follows whether the current player has cast a spell this round, which Logic resets each
        // round.
        if (!userPlayer.hideRageButton) {
            if (enable) {
                rageButton.Enable();
            }
            if (currentPlayer.spellCasted) {
                rageButton.Unavailable();
            } else {
                rageButton.Available();
            }
        }
    }

    /// <summary>
    /// Calls OnDisable for all bottom buttons.
    /// </summary>
    void DisableBottomButtons()
    {
        // Called on the first step of any decision that acts, so the player cannot press another
        // button while it runs.
        specialButton.isDisabled = true;
        specialButton.Refresh(out _);
        defenseButton.IsEnabled = false;
        waitButton.IsEnabled = false;
        rageButton.Disable();
    }

    /// <summary>
    /// Processes action decision from player. This function is designed to simulate one-time coroutine function. This means
    /// that if it returns `true` then it it called again with the same parameters. These parameters can be used to store state.
    /// It is necessary to avoid using subroutine-coroutines.
    /// </summary>
    /// <param name="state">Storage for the state</param>
    /// <param name="counter">State depending counter</param>
    /// <param name="endTurn">Parameter whether turn should be ended</param>
    /// <param name="endBattle">Output parameter whether battle should be ended</param>
    /// <param name="yieldInstruction">Last yield instruction</param>
    /// <returns>`true` if the process is not finished and `yieldInstruction` will get called again, `false` otherwise</returns>
    bool ProcessDecision(ref System.Object state, ref int counter, ref bool endTurn, out bool endBattle,
                         out YieldInstruction yieldInstruction)
    {
        // A hand-made coroutine. Logic calls it repeatedly and yields yieldInstruction between
        // calls while it returns true. counter says which step comes next (0 on the first call),
        // and state keeps what the step needs, such as the running animation or sequence. Logic
        // starts each decision with a new counter and state.
        endBattle = false;
        yieldInstruction = null;

        // KillAll clears the tile accents and ends with the kill coroutine as the final yield.
        if (playerAction == BattleScenePlayerAction.KillAll) {
            ClearAccents();
            yieldInstruction = StartCoroutine(KillAll());
            return false;
        }
        // None and Skip return at once. Skip also ends the turn without spending points or leaving
        // the initiative line.
        if (playerAction == BattleScenePlayerAction.None) {
            return false;
        }
        if (playerAction == BattleScenePlayerAction.Skip) {
            endTurn = true;
            return false;
        }
        // Hint mode runs the help state and hands it the pending new-turn flag. The turn goes on
        // afterwards.
        if (playerAction == BattleScenePlayerAction.HintMode) {
            ClearAccents();
            helpButton.isSelected = true;
            yieldInstruction = ProcessState(HelpState.instance, ref _newTurn);
            return false;
        }
        // The selection actions only change currentAction and the special button. The bottom
        // buttons stay enabled, and the turn goes on.
        if (playerAction == BattleScenePlayerAction.SelectSpecialAction) {
            var action = specialButton.action;
            if (action != null && action.IsAvailable()) {
                specialButton.isSelected = true;
                currentAction = action;
            }
            return false;
        }
        if (playerAction == BattleScenePlayerAction.SelectDefaultAction) {
            specialButton.isSelected = false;
            currentAction = currentStack.creature.GetDefaultAction();
            return false;
        }
        if (playerAction == BattleScenePlayerAction.SelectSpell) {
            specialButton.isSelected = false;
            currentAction.SetPlayer(currentPlayer);
            currentAction.UpdateState();
            return false;
        }
        // From here on every action acts on the board, so the buttons are disabled once, on the
        // first call.
        if (counter == 0) {
            DisableBottomButtons();
        }
        // Exit leaves the battle. endBattle makes Logic stop right after loading starts.
        if (playerAction == BattleScenePlayerAction.Exit) {
            Exit();
            endBattle = true;
            return false;
        }
        if (playerAction == BattleScenePlayerAction.Wait) {
            if (counter == 0) {
                // A stack that is already waiting cannot wait again, so nothing changes and the
                // turn goes on.
                if (currentStack.isWaiting) {
                    return false;
                }
                configurationChange++;
                ClearAccents();
                endTurn = true;
                currentStack.isWaiting = true;
                // Ends the turn but keeps the stack in the line. UpdateInitiativeLine re-sorts it
                // among the waiting actors, so it acts again later in the round without
                // StartNewTurn.
                if (!currentStack.creature.hideWaitAndDefend) {
                    var animation = AnimationBase.GetAnimation(waitAnimation);
                    animation.SetTarget(currentStack.tile);
                    animation.Play();
                    // Polling starts only if the wait animation did not finish at once. The
                    // animation is kept in state and checked once per frame.
                    if (!animation.isFinished) {
                        state = animation;
                        counter = 1;
                        return true;
                    }
                }
                return false;
            }
            var runningAnimation = (AnimationBase)state;
            if (!runningAnimation.isFinished) {
                return true;
            }
            return false;
        }
        // Defend spends all movement points and runs defenseSpell on the stack's own tile as a
        // separate coroutine.
        if (playerAction == BattleScenePlayerAction.Defend) {
            if (counter == 0) {
                currentAction = defenseSpell;
                targetTile = currentStack.tile;
                currentAction.SetOwner(currentStack);
                currentAction.UpdateState();

                currentStack.actionPointsSpent = currentStack.GetEffectiveAttributes().effectiveSpeed;
                ClearAccents();

                // The spell's animation is saved in state before it may be cleared for creatures
                // that hide wait and defend. The second call puts it back, so the next stack's
                // defence still animates.
                state = defenseSpell.actionAnimation;
                //if creature has switched-off animation then we must reset it for this action
                if (currentStack.creature.hideWaitAndDefend) {
                    defenseSpell.actionAnimation = null;
                }
                counter = 1;
                yieldInstruction = StartCoroutine(currentAction.Logic(targetTile));
                return true;
            }
            defenseSpell.actionAnimation = (AnimationBase)state;
            configurationChange++;
            // Defending finishes the stack's round, so it leaves the initiative line.
            initiativeLine.Remove(currentStack);
            currentStack.hasFinishedTurn = true;
            endTurn = true;
            return false;
        }
        if (playerAction == BattleScenePlayerAction.Move) {
            if (counter == 0) {
                //find the shortest path to tile
                var tile = targetTile;
                // The move cost is the target tile's map value from the last CalculateActionMap,
                // added to the points already spent.
                var value = map[tile.tileX, tile.tileY].value;
                currentStack.actionPointsSpent += value;
                counter = 1;
                yieldInstruction = ProcessState(MoveToTileState.instance);
                return true;
            }
            configurationChange++;
            // A move ends the turn only when the spent points reach speed. For example, with speed
            // 5, a move costing 3 leaves 2, and Logic recalculates the map for another decision.
            if (currentStack.actionPointsSpent >= currentStack.GetEffectiveAttributes().effectiveSpeed) {
                initiativeLine.Remove(currentStack);
                currentStack.hasFinishedTurn = true;
                endTurn = true;
            }
            return false;
        }
        if (playerAction == BattleScenePlayerAction.Activate) {
            if (counter == 0) {
                Activatable placeable = null;
                // The first activatable placeable on the target tile is used. Without one, the
                // decision does nothing and the turn goes on.
                for (var i = 0; i < targetTile.placeables.Count; i++) {
                    placeable = targetTile.placeables[i] as Activatable;
                    if (placeable != null) {
                        break;
                    }
                }
                if (placeable == null) {
                    return false;
                }
                ClearAccents();
                // Activating consumes the whole turn before it runs: the stack leaves the line and
                // its speed counts as spent.
                initiativeLine.Remove(currentStack);
                currentStack.actionPointsSpent = currentStack.GetEffectiveAttributes().effectiveSpeed;
                currentStack.hasFinishedTurn = true;
                var sequence = AnimationSequence.Acquire();
                var result = placeable.Activate(sequence, currentStack);
                counter = 1;
                state = sequence;
                // With a coroutine, its end is awaited first. Without one, the call falls through
                // to the counter 1 step at once.
                if (result != null) {
                    yieldInstruction = StartCoroutine(result);
                    return true;
                }
            }
            if (counter == 1) {
                configurationChange++;
                counter = 2;
            }
            // The sequence is polled each frame until all its animations end, then released.
            if (counter == 2) {
                var sequence = (AnimationSequence)state;
                if (!sequence.CheckFinished()) {
                    return true;
                }
                sequence.Release();
            }
            endTurn = true;
            return false;
        }
        if (playerAction == BattleScenePlayerAction.Action) {
            if (counter == 0) {
                ClearAccents();
                // Consume decides whether the action ends the turn. If it does, the stack leaves
                // the line and spends all its points before the action's logic starts.
                if (currentAction.Consume()) {
                    endTurn = true;
                }
                UpdateRageCounter();
                if (endTurn) {
                    initiativeLine.Remove(currentStack);
                    currentStack.actionPointsSpent = currentStack.GetEffectiveAttributes().effectiveSpeed;
                    currentStack.hasFinishedTurn = true;
                }
                yieldInstruction = StartCoroutine(currentAction.Logic(targetTile));
                counter = 1;
                return true;
            }
            // The creature on the target tile after the action, if any, is the only candidate for
            // retaliation.
            var p = (targetTile != null) ? targetTile.creature : null;
            if (counter == 1) {
                configurationChange++;
                // Retaliation needs an action that provokes it, owned by the acting stack. The
                // target must still be alive without skipTurn, the attacker alive and without
                // noEnemyRetaliation.
                if (currentAction.CanProvokeRetaliation() && (currentAction.owner != null && currentAction.owner == currentStack) &&
                    (p != null && !p.isDead) &&
                    !currentStack.GetEffectiveAttributes().custom.Bool("noEnemyRetaliation", false) &&
                    !p.GetEffectiveAttributes().custom.Bool("skipTurn", false) &&
                    !currentStack.isDead) {
                    var retaliateAction = p.Retaliate(currentStack);
                    if (retaliateAction != null) {
                        retaliateAction.Consume();
                        // counter 2 means a retaliation ran and bumps configurationChange again on
                        // return. counter 3 means none was produced, and the second bump is
                        // skipped.
                        counter = 2;
                        yieldInstruction = StartCoroutine(retaliateAction.Logic(currentStack.tile));
                        return true;
                    }

                    counter = 3;
                }
                
            }
            if (counter == 2) {
                configurationChange++;
            }
            // Deaths and waits from the action or retaliation are settled in the line before Logic
            // loops.
            UpdateInitiativeLine();
            // If the turn goes on, or the action had no owner, the selection falls back to the
            // creature's default action.
            if (!endTurn || currentAction.owner == null) {
                currentAction = currentStack.creature.GetDefaultAction();
                specialButton.isSelected = false;
            }
            return false;
        }
        return false;
    }

    IEnumerator Logic()
    {
        // Two half-second pauses frame setting zoomIn before indication is hidden and the
        // tutorial's battle start runs.
        yield return new WaitForSeconds(0.5f);

        zoomIn = true;

        yield return new WaitForSeconds(0.5f);

        HideIndication();

        if (tutorial != null) {
            while (tutorial.ProcessPhase(this, BattleTutorialPhase.BattleStart)) {
                yield return null;
            }
        }

        // The rage button is set to the user's current rage and shown, or hidden for the whole
        // battle, using the flag set in Start.
        if (!userPlayer.hideRageButton) {
            rageButton.value = userPlayer.rage;
            rageButton.Show();
        } else {
            rageButton.Hide();
        }

        while (true) {
            // Each round clears every player's spell-cast flag, so one spell per player per round
            // is possible again.
            currentRound++;
            for (var i = 0; i < players.Count; i++) {
                players[i].spellCasted = false;
            }
            MakeInitiativeLine();
            // An empty line (no living stacks and no live cookie holders) ends the coroutine
            // without a winner being declared.
            if (initiativeLine.Count == 0) {
                break;
            }

            if (tutorial != null) {
                while (tutorial.ProcessPhase(this, BattleTutorialPhase.RoundStart)) {
                    yield return null;
                }
            }

            while (initiativeLine.Count > 0) {
                // Settles expired actors and order before each turn, since the previous turn may
                // have killed or delayed someone.
                UpdateInitiativeLine();
                if (initiativeLine.Count == 0) {
                    break;
                }
                // Set for every actor taken from the line. The first state run through
                // ProcessState with this flag calls NewCreature and clears it.
                _newTurn = true;
                var actor = initiativeLine[0];
                if (actor.expired) {
                    initiativeLine.RemoveAt(0);
                    continue;
                }
                //handling cookie holders
                if (actor.type == BattleSceneActorType.Effect) {
                    // A cookie holder takes the head slot only once. It is removed before its
                    // cookie ticks, and a cookie that already ticked this round is skipped.
                    initiativeLine.RemoveAt(0);
                    var holder = (CreatureStackEffectCookieHolder)actor;
                    var aniSequence = AnimationSequence.Acquire();
                    var cookie = holder.cookie;
                    if (cookie.roundProcessed == currentRound) {
                        aniSequence.Release();
                        continue;
                    }
                    cookie.roundProcessed = currentRound;
                    var effect = cookie.effect;
                    // The cookie's tick enumerator is stepped inline, so its yields pass straight
                    // through Logic.
                    var enumerator = cookie.OnNewTurn(aniSequence);
                    if (enumerator != null) {
                        while (enumerator.MoveNext()) {
                            yield return enumerator.Current;
                        }
                    }
                    // A finished cookie leaves its effect. The effect leaves the stack when it is
                    // no longer active, and the holder is released only if it was still
                    // registered.
                    if (cookie.IsOver()) {
                        effect.RemoveCookie(cookie);
                        if (!effect.isActive && effect.target.effects != null) {
                            effect.target.effects.Remove(effect);
                        }
                        holder.cookie = null;
                        if (_cookieHolders.Remove(holder)) {
                            holder.Release();
                        }
                    }
                    effect.target.RefreshEffectIndication();

                    // The sequence is polled each frame until all animations the tick started have
                    // ended, then released.
                    while (!aniSequence.CheckFinished()) {
                        yield return null;
                    }
                    aniSequence.Release();
                    aniSequence = null;
                    continue;
                }
                //else this is a creature
                var stack = (CreatureStack)actor;
                // A stack that died since the line was sorted is dropped without acting.
                if (stack.isDead) {
                    initiativeLine.Remove(stack);
                    continue;
                }
                currentStack = stack;
                currentPlayer = stack.player;
                // Before the turn, only effects marked to activate before the turn tick. Those
                // after the turn wait until it ends, as the comment below explains.
                if (stack.effects != null && stack.effects.Count > 0) {
                    var dirty = false;
                    var aniSequence = AnimationSequence.Acquire();
                    // A snapshot of the effect list, because a cookie that ends can remove its
                    // effect from the stack during the loop.
                    _utilityEffectList.AddRange(currentStack.effects);
                    for (var i = 0; i < _utilityEffectList.Count; i++) {
                        var effect = _utilityEffectList[i];
                        //we skip after-turn effects because much of the "active" effects modify the state used by AI (e.g. attack/defense/etc)
                        //They should wait until the end of the turn
                        if (!effect.activateBeforeTurn) {
                            continue;
                        }
                        dirty = true;
                        effect.FillCookies(_utilityEffectCookieList);
                        for (var j = 0; j < _utilityEffectCookieList.Count; j++) {
                            var cookie = _utilityEffectCookieList[j];
                            if (cookie.effect == null) {
                                continue;
                            }
                            // roundProcessed guards each cookie against a second tick in the same
                            // round.
                            if (cookie.roundProcessed == currentRound) {
                                continue;
                            }
                            cookie.roundProcessed = currentRound;
                            var enumerator = cookie.OnNewTurn(aniSequence);
                            if (enumerator != null) {
                                while (enumerator.MoveNext()) {
                                    yield return enumerator.Current;
                                }
                            }

                            // Each cookie's animations finish before IsOver is checked and the
                            // next cookie ticks.
                            while (!aniSequence.CheckFinished()) {
                                yield return null;
                            }
                            if (cookie.IsOver()) {
                                effect.RemoveCookie(cookie);
                                if (!effect.isActive && effect.target.effects != null) {
                                    effect.target.effects.Remove(effect);
                                }
                            }
                        }

                        _utilityEffectCookieList.Clear();
                    }
                    _utilityEffectList.Clear();

                    if (dirty) {
                        currentStack.RefreshEffectIndication();
                    }
                    while (!aniSequence.CheckFinished()) {
                        yield return null;
                    }
                    aniSequence.Release();
                    aniSequence = null;
                }
                // Before-turn effects can kill the stack, so it is checked again.
                if (stack.isDead) {
                    initiativeLine.Remove(stack);
                    continue;
                }
                //killed or does effect skip the turn
                if (currentStack.GetEffectiveAttributes().custom.Bool("skipTurn", false)) {
                    // A skipped turn is consumed in full: speed is spent, the stack leaves the
                    // line and is marked finished.
                    currentStack.actionPointsSpent = currentStack.GetEffectiveAttributes().effectiveSpeed;
                    initiativeLine.Remove(stack);
                    currentStack.hasFinishedTurn = true;
                } else {
                    // The tutorial's turn start may set skipPhase, which skips the turn the same
                    // way as the skipTurn attribute.
                    skipPhase = false;
                    if (tutorial != null) {
                        while (tutorial.ProcessPhase(this, BattleTutorialPhase.TurnStart)) {
                            yield return null;
                        }
                    }
                    if (skipPhase) {
                        currentStack.actionPointsSpent = currentStack.GetEffectiveAttributes().effectiveSpeed;
                        initiativeLine.Remove(stack);
                        currentStack.hasFinishedTurn = true;
                    } else {
                        RealignStacks();
                        var creature = stack.creature;
                        // A stack coming back from waiting has already started its turn once this
                        // round, so only StartTurn runs for it.
                        if (!stack.isWaiting) {
                            stack.StartNewTurn();
                        }
                        stack.StartTurn();
                        currentAction = creature.GetDefaultAction();
                        creature.SetIdle();

                        // The first special action, if any, is bound to the special button. The
                        // default action starts selected.
                        if (creature.specialActions != null && creature.specialActions.Length > 0) {
                            specialButton.action = creature.specialActions[0];
                        } else {
                            specialButton.action = null;
                        }
                        specialButton.isSelected = false;
                        // One pass per decision: a turn can take several decisions, such as
                        // partial moves, until one ends the turn.
                        while (true) {
                            // Victory is checked before every decision, so a kill ends the battle
                            // before the next choice. Win runs as its own coroutine while this one
                            // stops.
                            var winner = CheckWinConditions();
                            if (winner != null) {
                                StartCoroutine(Win(winner));
                                yield break;
                            }
                            if (stack.isDead) {
                                break;
                            }
                            var speed = stack.GetEffectiveAttributes().effectiveSpeed;
                            // Remaining points never go below zero, even when spent points exceed
                            // speed.
                            var pointsLeft = Mathf.Max(speed - stack.actionPointsSpent, 0);
                            // The map is rebuilt for the remaining points before each decision, so
                            // moves and targets reflect what the last decision changed.
                            CalculateActionMap(pointsLeft);
                            if (creature.defaultAction != null) {
                                creature.defaultAction.UpdateState();
                            }
                            if (creature.specialActions != null) {
                                for (var i = 0; i < creature.specialActions.Length; ++i) {
                                    var action = creature.specialActions[i];
                                    if (action == null) {
                                        continue;
                                    }
                                    action.UpdateState();
                                }
                            }

                            YieldInstruction yi;
                            EnableBottomButtons(out yi);
                            if (yi != null) {
                                yield return yi;
                            }

                            // The choice is cleared first, so a state that returns without picking
                            // leaves None, and ProcessDecision then does nothing.
                            playerAction = BattleScenePlayerAction.None;
                            skipPhase = false;
                            if (tutorial != null) {
                                while (tutorial.ProcessPhase(this, BattleTutorialPhase.Decide)) {
                                    yield return null;
                                }
                            }
                            // The user's turns wait for input and the CPU's run the AI. A tutorial
                            // step can make the player skip the state by setting skipPhase.
                            if (!skipPhase) {
                                BattleStateBase state;
                                if (currentPlayer.side == PlayerSide.Player) {
                                    state = WaitingForPlayerActionState.instance;
                                } else {
                                    state = AILogicState.instance;
                                }
                                yield return ProcessState(state, ref _newTurn);
                            }
                            if (tutorial != null) {
                                while (tutorial.ProcessPhase(this, BattleTutorialPhase.ActionStart)) {
                                    yield return null;
                                }
                            }
                            bool endTurn = false;
                            System.Object stateStorage = null;
                            var stateCounter = 0;
                            bool endBattle;
                            YieldInstruction yieldInstruction;
                            // Keeps calling ProcessDecision while it returns true, yielding its
                            // instruction between calls.
                            while (ProcessDecision(ref stateStorage, ref stateCounter, ref endTurn, out endBattle, out yieldInstruction)) {
                                yield return yieldInstruction;
                            }
                            // The final call may still return an instruction, such as the kill-all
                            // coroutine, which is awaited once.
                            if (yieldInstruction != null) {
                                yield return yieldInstruction;
                            }
                            // Only Exit sets endBattle. Logic stops so the scene load can proceed.
                            if (endBattle) {
                                yield break;
                            }

                            if (tutorial != null) {
                                while (tutorial.ProcessPhase(this, BattleTutorialPhase.ActionEnd)) {
                                    yield return null;
                                }
                            }
                            // Without endTurn, the stack decides again with its remaining points.
                            if (endTurn) {
                                break;
                            }
                        }
                    }
                }
                if (tutorial != null) {
                    while (tutorial.ProcessPhase(this, BattleTutorialPhase.TurnEnd)) {
                        yield return null;
                    }
                }
                // After the turn, the effects not marked to tick before the turn are handled in
                // the same way as above. A cookie that already ticked this round does not tick
                // again.
                if (stack.effects != null && stack.effects.Count > 0) {
                    var dirty = false;
                    var aniSequence = AnimationSequence.Acquire();
                    _utilityEffectList.AddRange(currentStack.effects);
                    for (var i = 0; i < _utilityEffectList.Count; i++) {
                        var effect = _utilityEffectList[i];
                        if (effect.activateBeforeTurn) {
                            continue;
                        }
                        dirty = true;
                        effect.FillCookies(_utilityEffectCookieList);
                        for (var j = 0; j < _utilityEffectCookieList.Count; j++) {
                            var cookie = _utilityEffectCookieList[j];
                            if (cookie.effect == null) {
                                continue;
                            }
                            if (cookie.roundProcessed == currentRound) {
                                continue;
                            }
                            cookie.roundProcessed = currentRound;
                            var enumerator = cookie.OnNewTurn(aniSequence);
                            if (enumerator != null) {
                                while (enumerator.MoveNext()) {
                                    yield return enumerator.Current;
                                }
                            }

                            while (!aniSequence.CheckFinished()) {
                                yield return null;
                            }
                            if (cookie.IsOver()) {
                                effect.RemoveCookie(cookie);
                                if (!effect.isActive && effect.target.effects != null) {
                                    effect.target.effects.Remove(effect);
                                }
                            }
                        }

                        _utilityEffectCookieList.Clear();
                    }
                    _utilityEffectList.Clear();

                    if (dirty) {
                        currentStack.RefreshEffectIndication();
                    }
                    while (!aniSequence.CheckFinished()) {
                        yield return null;
                    }
                    aniSequence.Release();
                    aniSequence = null;
                }
            }
            if (tutorial != null) {
                while (tutorial.ProcessPhase(this, BattleTutorialPhase.RoundEnd)) {
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Rotates stacks towards the camera before turn
    /// </summary>
    public void RealignStacks()
    {
        // Every living stack turns back to its default facing before each turn starts.
        for (var i = totalCreatures.Count - 1; i >= 0; i--) {
            var stack = totalCreatures[i];
            if (stack == null || stack.isDead) {
                continue;
            }
            stack.creature.LookDefault();
        }
    }


    IEnumerator KillAll()
    {
        // Each stack killed by the raw hit must leave cpuPlayer's aliveArmy, because the loop only
        // ends when that list is empty.
        var sequence = new AnimationSequence();
        while (cpuPlayer.aliveArmy.Count > 0) {
            var target = cpuPlayer.aliveArmy[0];
            var action = new ActionDamage();
            // A fixed raw hit of 10000 with 100 percent critical chance, dealt once to each
            // remaining enemy stack. The kill animations are awaited afterwards.
            action.minValue = 10000;
            action.maxValue = 10000;
            action.criticalPercent = 100;
            action.type = ActionDamageType.Raw;
            target.TakeActionDamage(null, null, action, 1, sequence);
        }
        while (!sequence.CheckFinished()) {
            yield return null;
        }
    }

    Player CheckWinConditions()
    {
        // The user's defeat is checked first, so a battle where both armies are gone counts as a
        // CPU win.
        var aliveCreatureAtHomeWorld = false;
        foreach (var stack in userPlayer.totalArmy) {
            if (!stack.isDead) {
                aliveCreatureAtHomeWorld = true;
                break;
            }
        }
        if (!aliveCreatureAtHomeWorld) {
            return cpuPlayer;
        }
        // Returns null while any enemy stack is alive, and otherwise the user's player.
        foreach (var stack in cpuPlayer.totalArmy) {
            if (!stack.isDead) {
                return null;
            }
        }
        return userPlayer;
    }

    IEnumerator Win(Player player)
    {
        if (player.side == PlayerSide.Player) {
            
            GameData.Save.Current.Progress.UpdateMinDifficulty();

            BattleResult.win = true;
            // Win income is the kill cost of enemy losses at the difficulty's gold factor, rounded
            // down to multiples of 10. Positive reward gold is then added.
            BattleResult.goldPlus = CalculateKillCost(cpuPlayer,
                                                      GameData.Tables.Difficulties[GameData.Save.Current.Progress.difficulty].goldIncomeFactor,
                                                      10, 0);
            if (_rewards != null) {
                foreach (var r in _rewards) {
                    if (r.gold > 0) {
                        BattleResult.goldPlus += r.gold;
                    }
                }
            }
            // The user's own losses cost gold at factor 0.27 in steps of 2. The payout is the
            // difference, never below zero.
            BattleResult.goldMinus = CalculateKillCost(userPlayer, 0.27f, 2, 0);
            BattleResult.gold = Mathf.Max(0, BattleResult.goldPlus - BattleResult.goldMinus);

            // Flawless means no non-summoned user stack died or ended with fewer creatures than it
            // started with. Summoned stacks do not count.
            var flawless = true;
            foreach (var stack in userPlayer.totalArmy) {
                if (stack.isSummoned) {
                    continue;
                }
                if (stack.isDead || stack.count < stack.startCount) {
                    flawless = false;
                    break;
                }
            }
            if (flawless) {
                AchievementManager.ReportAchievement("flawless");
            }
            //kill reward
            BattleResult.xp = CalculateXP(1);

            // Gold and XP are added before the mission event and the single save store, so one
            // Store covers all of them.
            GameData.Save.Current.Player.AddGold(BattleResult.gold);
            GameData.Save.Current.Player.AddXP(BattleResult.xp);

            if (!String.IsNullOrEmpty(missionNode) && !String.IsNullOrEmpty(missionEvent)) {
                GameData.Save.Current.WorldMap.NotifyEvent(missionNode, missionEvent, new ElementaryDictionary {
                    {"win", true}
                });
            }

            GameData.Save.Current.Store();

            StatisticsManager.current.LogLevel(Application.loadedLevelName, GameData.Save.Current.Progress.difficulty);

            if (script != null) {
                var yield = script.DoWin();
                if (yield != null) {
                    yield return yield;
                }
            }
        } else {
            // A defeat pays no gold and gives XP at factor 0.3 of the kill value.
            BattleResult.win = false;
            BattleResult.goldPlus = 0;
            BattleResult.goldMinus = 0;
            BattleResult.gold = 0;

            BattleResult.xp = CalculateXP(0.3f);

            GameData.Save.Current.Player.AddGold(BattleResult.goldPlus);
            GameData.Save.Current.Player.AddXP(BattleResult.xp);

            // A defeat tells the mission its compensation gold: the kill cost at the difficulty's
            // compensation factor in steps of 10, or 0 below 10. The round reached is sent as
            // well.
            if (!String.IsNullOrEmpty(missionNode) && !String.IsNullOrEmpty(missionEvent)) {
                GameData.Save.Current.WorldMap.NotifyEvent(missionNode, missionEvent, new ElementaryDictionary {
                    {"win", false},
                    {"gold", CalculateKillCost(cpuPlayer, 
                                               GameData.Tables.Difficulties[GameData.Save.Current.Progress.difficulty].compensationFactor,
                                               10, 10)},
                    {"round", currentRound}
                });                
            }

            GameData.Save.Current.Store();

            if (script != null) {
                var yield = script.DoLose();
                if (yield != null) {
                    yield return yield;
                }
            }
        }


        if (tutorial != null) {
            while (tutorial.ProcessPhase(this, BattleTutorialPhase.BattleEnd)) {
                yield return null;
            }
        }

        // The popup is placed at the popup layer depth and shown. Its OK handler decides where to
        // go.
        winPopup.transform.position = new Vector3(0, 0, BattleMapLayers.Popup);
        // The script's own return sequence comes first, then its scene. The previous scene or
        // "worldmap" is the fallback.
        winPopup.OK = () => {
                          if (script != null) {
                              var y = script.DoReturnToWorldMap();
                              if (y != null) {
                                  StartCoroutine(WaitAndExitCoroutine(y));
                                  return;
                              }
                              if (!String.IsNullOrEmpty(script.sceneToReturn)) {
                                  Loader.LoadLevel(script.sceneToReturn);
                                  return;
                              }
                          }
                          Loader.LoadLevel(!String.IsNullOrEmpty(previousScene) ? previousScene : "worldmap");
                      };
        winPopup.gameObject.SetActive(true);
    }

    IEnumerator WaitAndExitCoroutine(YieldInstruction wait)
    {
        // Waits for the script's return sequence before loading its scene, or else the previous
        // scene or "worldmap".
        yield return wait;
        if (!String.IsNullOrEmpty(script.sceneToReturn)) {
            Loader.LoadLevel(script.sceneToReturn);
            yield break;
        }
        Loader.LoadLevel(!String.IsNullOrEmpty(previousScene) ? previousScene : "worldmap");
    }

    int CalculateKillCost(Player player, float factor, int step, int minGold)
    {
        // Sums the creatures lost per stack (start count minus current count) times leadership
        // times coolness. Stacks without metadata, or with no losses, add nothing.
        var sum = 0f;
        foreach (var stack in player.totalArmy) {
            var info = stack.creature.GetComponent<CreatureMetadata>();
            if (info == null) {
                continue;
            }
            var count = stack.startCount - stack.count;
            if (count <= 0) {
                continue;
            }
            sum += count * info.leadership * info.coolness;
        }
        // After scaling, a total below minGold gives 0. Otherwise it is rounded down to a multiple
        // of step, but never below step. For example, with a sum of 30, factor 0.27 gives 8.1, and
        // step 2 gives 8. A sum of 3 with step 10 gives 10.
        if (sum > 0) {
            sum *= factor;
            if (sum < minGold) {
                return 0;
            }
            // The cast binds before the division, so the fraction is dropped first and the integer
            // division then truncates to the step.
            return Mathf.Max(step, ((int)sum/step) * step);
        }
        return 0;
    }

    int CalculateXP(float factor)
    {
        // XP counts only enemy losses, at 0.7 per unit of leadership.
        var sum = 0f;
        foreach (var stack in cpuPlayer.totalArmy) {
            var info = stack.creature.GetComponent<CreatureMetadata>();
            if (info == null) {
                continue;
            }
            var count = stack.startCount - stack.count;
            if (count <= 0) {
                continue;
            }
            sum += count * info.leadership * 0.7f;
        }
        sum *= factor;
        // The result is floored and never below 1. For example, 10 creatures lost at leadership 3
        // give 21. With a defeat's factor 0.3, that becomes 6.3, then 6.
        return Mathf.Max(1, Mathf.FloorToInt(sum));
    }

    internal void ClearAccents()
    {
        // Resets every tile's highlight and border, skipping holes in the field.
        for (var i = 0; i < field.tilesWidth; ++i) {
            for (var j = 0; j < field.tilesHeight; ++j) {
                var tile = field.tiles[i, j];
                if (tile != null) {
                    tile.accent = FieldTileAccent.None;
                    tile.border = FieldTileBorder.None;
                }
            }
        }
    }
                                                                
    void CalculateActionMap(int pointsLeft)
    {
        // Breadth-first search over the scene map from the current stack's tile, using the shared
        // Utilities.BreadthQueue. Every tile is reset first. value becomes the step cost from the
        // stack over passable tiles, and type marks self, moves within pointsLeft and reachable
        // activatable placeables.
        int x, y;
        x = currentStack.tile.tileX;
        y = currentStack.tile.tileY;
        var map = this.map;
        for (var i = 0; i < mapWidth; ++i) {
            for (var j = 0; j < mapHeight; ++j) {
                map[i, j].type = BattleTileType.None;
                map[i, j].hint = false;
                map[i, j].marked = false;
                map[i, j].value = -1;
            }
        }
        map[x, y].marked = true;
        map[x, y].value = 0;
        map[x, y].type = BattleTileType.Self;

        Utilities.BreadthQueue.Clear();
        Utilities.BreadthQueue.Enqueue(new IntVector2(x, y));

        while (Utilities.BreadthQueue.Count > 0) {
            var next = Utilities.BreadthQueue.Dequeue();
            var nextValue = map[next.x, next.y].value + 1;
            foreach (var dir in Utilities.Directions) {
                var node = next + dir;
                var nextTile = field.GetTileAtIndex(node);
                if (nextTile == null || map[node.x, node.y].marked) {
                    continue;
                }
                // Marked on first sight, so a blocked tile is examined only once, even though it
                // gets no value.
                map[node.x, node.y].marked = true;
                var completed = false;
                // Tiles within reach holding an activatable placeable get an activation type,
                // whether or not they can be walked through.
                if (nextValue <= pointsLeft) {
                    //try to find an activatable placeable
                    for (var i = 0; i < nextTile.placeables.Count; i++) {
                        var placeable = nextTile.placeables[i] as Activatable;
                        if (placeable != null) {
                            completed = true;
                            map[node.x, node.y].type = placeable.isPassable ? BattleTileType.ActivatePlaceablePassable : BattleTileType.ActivatePlaceableNotPassable;
                            break;
                        }
                    }
                }
                // Blocked tiles keep -1 and are not expanded. Only an activation type can mark
                // them.
                if (!nextTile.isPassableThrough) {
                    continue;
                }
                // Cost is recorded even for occupied tiles and tiles beyond pointsLeft. This lets
                // TrimPath and the Move action read a full chain of values to any target.
                map[node.x, node.y].value = nextValue;
                // Free tiles cheaper than pointsLeft become Move, and those exactly at it become
                // MoveLast. For example, with 3 points, steps 1 and 2 are Move and step 3 is
                // MoveLast.
                if (!completed && nextTile.IsFreeFor(currentStack)) {
                    if (nextValue < pointsLeft) {
                        map[node.x, node.y].type = BattleTileType.Move;
                    } else if (nextValue == pointsLeft) {
                        map[node.x, node.y].type = BattleTileType.MoveLast;
                    }
                }
                // Every passable tile is expanded, even past the reach, so values cover the whole
                // connected area.
                Utilities.BreadthQueue.Enqueue(node);
            }
        }
    }

    void InitializeCreature(CreatureStack stack)
    {
        // Only the user's stacks get the player attributes effect. Equipped item effects and
        // creature features apply to any stack their CanAffect accepts.
        if (stack.player.side == PlayerSide.Player) {
            if (stack.effects == null) {
                stack.effects = new List<CreatureStackEffect>(3);
            }
            stack.effects.Add(new PlayerAttributesEffect());
        }

        // Walks every equipment slot of the current save, skipping empty ones.
        for (var i = 0; i < GameData.Player.ItemSlotCount; ++i) {
            var item = GameData.Save.Current.Player.GetEquippedItem((GameData.PlayerItemSlot)i);
            if (item == null) {
                continue;
            }
            foreach (var effect in item.GetEffects()) {
                if (!effect.CanAffect(stack)) {
                    continue;
                }
                if (stack.effects == null) {
                    stack.effects = new List<CreatureStackEffect>(3);
                }
                stack.effects.Add(effect.CreateEffect());
            }
        }
        foreach (var feature in stack.creature.GetComponents<CreatureFeature>()) {
            if (!feature.CanAffect(stack)) {
                continue;
            }
            if (stack.effects == null) {
                stack.effects = new List<CreatureStackEffect>(3);
            }
            stack.effects.Add(feature.CreateEffect());
        }

        // A stack created while indication is hidden starts hidden too. Its effect indication is
        // refreshed after all effects are added.
        if (!_indicationVisible) {
            stack.HideIndication();
        }
        stack.RefreshEffectIndication();
    }

    Coroutine ProcessState(BattleStateBase state)
    {
        // Binds the state to this scene and runs its Logic as a coroutine, without the new-turn
        // notice.
        state.scene = this;
        return StartCoroutine(state.Logic());
    }
    /// <summary>
    /// True from the start of an actor's turn until the first state run with it consumes it.
    /// </summary>
    bool _newTurn;
    Coroutine ProcessState(BattleStateBase state, ref bool newTurn)
    {
        state.scene = this;
        // NewCreature runs only for the first state of each actor's turn, and the flag is cleared
        // through the reference.
        if (newTurn) {
            state.NewCreature();
            newTurn = false;
        }
        return StartCoroutine(state.Logic());
    }

    /// <summary>
    /// Does the surrender calculations and loads the scene
    /// </summary>
    void Exit()
    {
        // Leaving the battle reports a defeat with compensation gold and the round reached. The
        // save is stored only when a mission event was sent.
        if (!String.IsNullOrEmpty(missionNode) && !String.IsNullOrEmpty(missionEvent)) {
            GameData.Save.Current.WorldMap.NotifyEvent(missionNode, missionEvent, new ElementaryDictionary {
                {"win", false},
                {"gold", CalculateKillCost(cpuPlayer, 
                                            GameData.Tables.Difficulties[GameData.Save.Current.Progress.difficulty].compensationFactor,
                                            10, 10)},
                {"round", currentRound}
            });                
            GameData.Save.Current.Store();
        }

        // The previous scene is loaded, or "worldmap" when none was recorded.
        Loader.LoadLevel(!String.IsNullOrEmpty(previousScene) ? previousScene : "worldmap");
    }

    void OnButtonSettingsTap()
    {
        // Opens settings at the popup layer with the difficulty option disabled.
        var popup = SettingsPopup.Create(BattleMapLayers.Popup);
        popup.disableDifficulty = true;
        popup.gameObject.SetActive(true);
    }

    #endregion

    
}
