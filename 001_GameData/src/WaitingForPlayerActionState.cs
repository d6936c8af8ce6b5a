/*
 * Battle state that waits for the current player's input and turns it into scene.playerAction and
 * scene.targetTile. Logic first replays a queued follow-up if there is one. Otherwise it paints
 * tile accents and action targets, then each frame polls UI buttons and keys, the rage popup,
 * touches, hover and right-click unit info until a choice is made. A move chosen only to reach a
 * target queues the second step in _storedAction and _storedTarget for the next run, and
 * NewCreature clears it. Tutorial phases can hold or skip selection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using RalteNex;

public class WaitingForPlayerActionState : BattleStateBase {
	
	/// <summary>
	/// The single touch being followed, and the tile under it at press time; a tile acts only if
	/// the release lands on that same tile.
	/// </summary>
	PPTouchInfo touch;
	FieldTile touchedTile;
	FieldTile hoverTile;
	/// <summary>
	/// True only when the default action is current and the special button is not selected; it
	/// gates moving and activating.
	/// </summary>
	bool _allowMovement;
	bool _meleeAction;
	/// <summary>
	/// Set while the rage popup is open; the input loop does nothing else until OnRageSelect or
	/// OnRageClose clears it.
	/// </summary>
	bool _waitForRage;
	PromptPopup _escape;
	bool _finish;
	/// <summary>
	/// Second step queued behind a move and replayed by the next Logic run. It outlives a run
	/// because the state is one shared instance.
	/// </summary>
	BattleScenePlayerAction _storedAction;
	FieldTile _storedTarget;
	/// <summary>
	/// Set by OnRageTap inside ProcessUI and read right after it in the same frame.
	/// </summary>
	bool _openRage;
	/// <summary>
	/// Last right-button state, so ProcessUnitInfo reacts only to press and release edges.
	/// </summary>
	bool _prevRightButton;
	CreatureStack _selectedStack;
	
	public static readonly WaitingForPlayerActionState instance = new WaitingForPlayerActionState();
	
	public override void NewCreature() {
		// Clearing the target alone is enough, since every replay path checks _storedTarget first.
		_storedTarget = null;
	}
	
	public override IEnumerator Logic() {
		
		// A queued Action replays only if it is still available and can hit the stored tile; a
		// queued Activate replays unchecked. Either way the queue is cleared, and a failed replay
		// falls through to normal input.
		if (_storedTarget != null) {
			if (_storedAction == BattleScenePlayerAction.Action) {
				if (scene.currentAction != null && scene.currentAction.IsAvailable() && scene.currentAction.CanTarget(_storedTarget)) {
					scene.targetTile = _storedTarget;
					scene.playerAction = BattleScenePlayerAction.Action;
					_storedTarget = null;
					yield break;
				}
			}
			else if (_storedAction == BattleScenePlayerAction.Activate) {
				scene.targetTile = _storedTarget;
				scene.playerAction = BattleScenePlayerAction.Activate;
				_storedTarget = null;
				yield break;
			}
			_storedTarget = null;
		}
		
		scene.RealignStacks();
		hoverTile = null;
		_allowMovement = scene.currentAction == scene.currentStack.creature.GetDefaultAction() && !scene.specialButton.isSelected;
		_meleeAction = scene.currentAction != null && scene.currentAction is ActionMelee;
		
		// Order matters: SetAccents paints accents from the move map, then SetActionTargets
		// overrides targetable tiles and retypes them as Action, which TouchTile reads.
		SetAccents();
		SetActionTargets();
		
		scene.ShowIndication();
		_waitForRage = false;
		_finish = false;
		_prevRightButton = false;
		_selectedStack = null;
		
		scene.killAll = false;
		while (true) {
			
			scene.skipPhase = false;
			// ProcessPhase returning true holds the state for a frame; a tutorial that sets
			// skipPhase bypasses input entirely.
			if (scene.tutorial != null) {
				while (scene.tutorial.ProcessPhase(scene, BattleTutorialPhase.SelectStart)) {
					yield return null;
				}
			}
			if (scene.skipPhase) {
				_finish = true;
			}
			
			while (!_finish) {
				yield return null;
				
				if (_waitForRage) {
					continue;
				}
				// While the escape prompt is open only its yes event counts, and it ends input
				// with Exit.
				if (_escape) {
					if (_escape.currentEvent == "yes") {
						scene.playerAction = BattleScenePlayerAction.Exit;
						_finish = true;
						break;
					}
					continue;
				}
				
				// Reset each frame so the popup opens only for a rage tap in this frame.
				_openRage = false;
				if (ProcessUI()) {
					_finish = true;
					break;
				}
				if (_openRage) {
					var popup = (RagePopup)UnityEngine.Object.Instantiate(scene.ragePopupPrototype);
					popup.spells = scene.currentPlayer.availableSpells;
					popup.maxRage = scene.currentPlayer.maxRage;
					popup.currentRage = scene.currentPlayer.rage;
					popup.select = OnRageSelect;
					popup.close = OnRageClose;
					scene.ragePopup = popup;
					_waitForRage = true;
					
					scene.skipPhase = false;
					if (scene.tutorial != null) {
						while (scene.tutorial.ProcessPhase(scene, BattleTutorialPhase.RagePopupStart)) {
							yield return null;
						}
					}
					// A tutorial skip discards the popup that was just opened and resumes normal
					// input.
					if (scene.skipPhase) {
						UnityEngine.Object.Destroy(popup.gameObject);
						scene.ragePopup = null;
						_waitForRage = false;
					}
				}
				
				if (ProcessTouch()) {
					_finish = true;
					break;
				}
				
				ProcessHover();
				
				// The returned object is non-null only when full unit info opened; input pauses
				// until that object is destroyed.
				var unitInfo = ProcessUnitInfo();
				while (unitInfo) { yield return null; }
			}
			
			// The SelectEnd phase sees the queued follow-up instead of the intermediate move. If
			// the tutorial leaves that pair unchanged, the move is restored; if it changes them,
			// its choice stands and the queue is dropped.
			if (scene.tutorial != null) {
				var tempAction = BattleScenePlayerAction.None;
				FieldTile tempTarget = null;
				if (_storedTarget != null) {
					tempAction = scene.playerAction;
					tempTarget = scene.targetTile;
					scene.playerAction = _storedAction;
					scene.targetTile = _storedTarget;
				}
				while (scene.tutorial.ProcessPhase(scene, BattleTutorialPhase.SelectEnd)) {
					yield return null;
				}
				if (_storedTarget != null) {
					if (scene.playerAction == _storedAction && scene.targetTile == _storedTarget) {
						scene.playerAction = tempAction;
						scene.targetTile = tempTarget;
					}
					else {
						_storedAction = BattleScenePlayerAction.None;
						_storedTarget = null;
					}
				}
			}
			// If no action was chosen, as after tapping an Action tile that gave no result, input
			// restarts; otherwise the state ends.
			if (scene.playerAction == BattleScenePlayerAction.None) {
				_finish = false;
			}
			else if (_finish) {
				break;
			}
		}
		
		FinishLogic();
	}
	
	UnityEngine.Object ProcessUnitInfo() {
		// Pressing the right button over a stack's help button selects that stack, scanning alive
		// stacks from the end of the list. Releasing over the same help button opens full unit
		// info and returns it; any other release just clears the selection.
		bool rb = Input.GetMouseButton(1);
		if (rb == _prevRightButton) {
			return null;
		}
		_prevRightButton = rb;
		
		if (!rb) {
			UnityEngine.Object r = null;
			if (_selectedStack) {
				var pos = (UnityEngine.Vector2)scene.worldCamera.ScreenToWorldPoint(Input.mousePosition);
				var b = _selectedStack.indication.helpButton;
				if (b.CheckPosition(pos)) {
					r = scene.ShowUnitInfoFull(_selectedStack.creature.metadata);
				}
			}
			_selectedStack = null;
			return r;
		}
		
		var pos2 = (UnityEngine.Vector2)scene.worldCamera.ScreenToWorldPoint(Input.mousePosition);
		var stacks = scene.aliveCreatures;
		for (int i = stacks.Count - 1; i >= 0; i--) {
			var stack = stacks[i];
			if (stack.indication.helpButton.CheckPosition(pos2)) {
				_selectedStack = stack;
				break;
			}
		}
		return null;
	}
	
	void OnEscapeTap() {
		_escape = PromptPopup.Create(BattleMapLayers.Popup, RalteNex.Localization.GetMessage("Popups.EscapeBattlePrompt"));
		_escape.gameObject.SetActive(true);
	}
	
	bool OnRageTap() {
		// When the current action has no owner, the rage button reverts to the default action
		// instead of opening the popup.
		if (scene.currentAction != null && scene.currentAction.owner == null) {
			scene.playerAction = BattleScenePlayerAction.SelectDefaultAction;
			return true;
		}
		_openRage = true;
		return false;
	}
	
	void OnRageSelect(RagePopup popup) {
		scene.currentAction = popup.selectedSpell;
		// A spell needing no target runs at once with a null target tile; otherwise, or with no
		// spell chosen, selection moves on to SelectSpell.
		if (popup.selectedSpell != null && !popup.selectedSpell.RequiresTargeting()) {
			scene.playerAction = BattleScenePlayerAction.Action;
			scene.targetTile = null;
		}
		else {
			scene.playerAction = BattleScenePlayerAction.SelectSpell;
		}
		// Setting _finish ends the input loop at its next check.
		_finish = true;
		_waitForRage = false;
		scene.ragePopup = null;
	}
	
	void OnRageClose(RagePopup popup) {
		_waitForRage = false;
		scene.ragePopup = null;
	}
	
	void SetHover(FieldTile newTile) {
		if (hoverTile == newTile) {
			return;
		}
		if (hoverTile != null) {
			hoverTile.border = FieldTileBorder.None;
		}
		hoverTile = newTile;
		// With disableHover set, the hovered tile is still tracked but not highlighted.
		if (hoverTile != null && !scene.disableHover) {
			hoverTile.border = FieldTileBorder.Hover;
		}
	}
	
	void FinishLogic() {
		_selectedStack = null;
		SetHover(null);
		scene.HideIndication();
	}
	
	bool ProcessUI() {
		// Checks run in a fixed order and the first match decides; the S key toggles between the
		// special and default action. The exit button only opens a prompt and keeps input running.
		if (Input.GetKeyUp(KeyCode.S) && scene.specialButton.IsEnabled) {
			scene.playerAction = scene.specialButton.isSelected ? BattleScenePlayerAction.SelectDefaultAction : BattleScenePlayerAction.SelectSpecialAction;
			return true;
		}
		if (scene.exitButton.fireAction) {
			OnEscapeTap();
			return false;
		}
		if (scene.helpButton.fireAction) {
			scene.playerAction = BattleScenePlayerAction.HintMode;
			return true;
		}
		if (scene.specialButton.fireSelect) {
			scene.playerAction = BattleScenePlayerAction.SelectSpecialAction;
			return true;
		}
		if (scene.specialButton.fireUnselect) {
			scene.playerAction = BattleScenePlayerAction.SelectDefaultAction;
			return true;
		}
		if (scene.waitButton.fireAction || Input.GetKeyUp(KeyCode.W)) {
			scene.playerAction = BattleScenePlayerAction.Wait;
			return true;
		}
		if (scene.defenseButton.fireAction || Input.GetKeyUp(KeyCode.Space)) {
			scene.playerAction = BattleScenePlayerAction.Defend;
			return true;
		}
		if (scene.rageButton.fireAction) {
			return OnRageTap();
		}
		return false;
	}
	
	bool ProcessTouch() {
		// Only one touch is followed at a time, retained from press until release or cancel.
		// Pressing outside the field shows the bars and ending that touch hides them; a release on
		// a tile other than the pressed one does nothing.
		if (touch != null) {
			if (touch.State == PPTouchState.Cancelled) {
				if (touchedTile == null) { // touch outside any tile
					scene.HideBars();
				}
				touch.Release();
				touch = null;
				touchedTile = null;
			}
			else if (touch.State == PPTouchState.Released) {
				var exit = false;
				var tile = scene.field.GetTileAtPosition(touch.Position);
				if (touchedTile == null) {
					scene.HideBars();
				} else if (touchedTile == tile) {
					TouchTile(ref exit, tile);
				}
				touch.Release();
				touch = null;
				touchedTile = null;
				if (exit) {
					return true;
				}
			}
		}
		if (touch == null) {
			var touches = scene.touchLayer.Touches;
			// Scans from the end, so the last pressed touch in the list wins.
			for (int i = touches.Count - 1; i >= 0; i--) {
				var tn = touches[i];
				if (tn.State != PPTouchState.Pressed) {
					continue;
				}
				var tile = scene.field.GetTileAtPosition(tn.Position);
				touchedTile = tile;
				touch = tn.Retain();
				if (tile == null) { // touch outside any tile
					scene.ShowBars();
				}
				break;
			}
		}
		return false;
	}
	
	void TouchTile(ref bool exit, FieldTile tile) {
		// This map type may already have been rewritten to Action by SetActionTargets.
		var tt = scene.map[tile.tileX, tile.tileY].type;
		if (_allowMovement) {
			if (tt == BattleTileType.Move || tt == BattleTileType.MoveLast || tt == BattleTileType.ActivatePlaceablePassable) { // move
				scene.playerAction = BattleScenePlayerAction.Move;
				scene.targetTile = tile;
				exit = true;
			}
			else if (tt == BattleTileType.ActivatePlaceableNotPassable) { // activate tile
				IntVector2 aidx;
				// Beyond distance 1 the stack first moves to aidx, but only if that is a plain
				// Move tile, and queues Activate. Distance 0 or 1 activates directly, and a
				// negative distance does nothing.
				int dist = scene.GetDistance(scene.currentStack.tile.index, tile.index, out aidx, false);
				if (dist > 1) { // move, then activate
					var att = scene.map[aidx.x, aidx.y].type;
					if (att == BattleTileType.Move) { // move
						scene.playerAction = BattleScenePlayerAction.Move;
						scene.targetTile = scene.field.GetTileAtIndex(aidx);
						_storedAction = BattleScenePlayerAction.Activate;
						_storedTarget = tile;
						exit = true;
					}
				}
				else if (dist >= 0) {
					scene.playerAction = BattleScenePlayerAction.Activate;
					scene.targetTile = tile;
					exit = true;
				}
			}
		}
		if (tt == BattleTileType.Action) { // direct action
			var action = scene.currentAction;
			if (action != null) {
				action.UpdateState();
				if (action.IsAvailable()) {
					if (action.CanTarget(tile)) {
						scene.playerAction = BattleScenePlayerAction.Action;
						scene.targetTile = tile;
						exit = true;
					}
					else {
						// An untargetable tile can still be acted on at distance 0. A melee action
						// within action points moves to atkFrom and queues the attack: 4 points
						// allow distance 3 but not 4.
						FieldTile atkFrom;
						var dist = action.GetDistanceToAct(tile, out atkFrom);
						if (dist == 0) {
							scene.playerAction = BattleScenePlayerAction.Action;
							scene.targetTile = tile;
							exit = true;
						}
						else if (_meleeAction && dist < scene.currentStack.GetActionPoints()) {
							scene.playerAction = BattleScenePlayerAction.Move;
							scene.targetTile = atkFrom;
							_storedAction = BattleScenePlayerAction.Action;
							_storedTarget = tile;
							exit = true;
						}
					}
				}
			}
			// Tapping any Action tile ends input even without a choice; Logic then restarts input
			// if playerAction is None.
			exit = true;
		}
	}
	
	void ProcessHover() {
		// Hover is ignored while a touch is held, and a passive hover changes nothing.
		if (touch != null) {
			return;
		}
		
		var hover = scene.touchLayer.Hover;
		if (hover != null && hover.State != PPTouchState.Passive) {
			if (hover.State == PPTouchState.Released || hover.State == PPTouchState.Cancelled) {
				SetHover(null);
			}
			else {
				var tile = scene.field.GetTileAtPosition(hover.Position);
				SetHover(tile);
			}
		}
	}
	
	void SetAccents() {
		for (int i = 0; i < scene.mapWidth; i++) {
			for (int j = 0; j < scene.mapHeight; j++) {
				var tile = scene.field.GetTileAtIndex(i, j);
				if (tile == null) {
					continue;
				}
				tile.border = FieldTileBorder.None;
				// Precedence runs Self, then MoveLast, then Move, then activatable obstacles, and
				// every border is reset. Move tiles show Skirmish when only a melee action, not
				// movement, can use them.
				if (scene.map[i, j].type == BattleTileType.Self) {
					tile.accent = FieldTileAccent.Selected;
				}
				else if ((_allowMovement || _meleeAction) && scene.map[i, j].type == BattleTileType.MoveLast) {
					tile.accent = FieldTileAccent.MoveLast;
				}
				else if ((_allowMovement || _meleeAction) && scene.map[i, j].type == BattleTileType.Move) {
					tile.accent = _allowMovement ? FieldTileAccent.Move : FieldTileAccent.Skirmish;
				}
				else if (_allowMovement && (scene.map[i, j].type == BattleTileType.ActivatePlaceableNotPassable || scene.map[i, j].type == BattleTileType.ActivatePlaceablePassable)) {
					tile.accent = FieldTileAccent.Obstacle;
				}
				else {
					tile.accent = FieldTileAccent.None;
				}
			}
		}
	}
	
	void SetActionTargets() {
		if (scene.currentAction == null || !scene.currentAction.IsAvailable()) {
			return;
		}
		
		// MoveAndAction counts only for melee actions. Target types other than Ally, Enemy,
		// FreeTile and AnyTile leave the tile untouched. Hint tiles get the MoveLast accent and a
		// hint flag but keep their map type.
		var t = scene.currentAction.GetTargetType();
		for (int i = 0; i < scene.mapWidth; i++) {
			for (int j = 0; j < scene.mapHeight; j++) {
				var tile = scene.field.GetTileAtIndex(i, j);
				if (tile == null) {
					continue;
				}
				var c = scene.currentAction.CheckTarget(tile);
				if (c == ActionTargetCheckInfo.Action || c == ActionTargetCheckInfo.ActionHalf ||
					(c == ActionTargetCheckInfo.MoveAndAction && _meleeAction)) {
					switch (t) {
					case ActionTargetType.Ally:
						tile.accent = FieldTileAccent.Ally;
						scene.map[i, j].type = BattleTileType.Action;
						break;
					case ActionTargetType.Enemy:
						tile.accent = c == ActionTargetCheckInfo.ActionHalf ? FieldTileAccent.EnemyHalf : FieldTileAccent.Enemy;
						scene.map[i, j].type = BattleTileType.Action;
						break;
					case ActionTargetType.FreeTile:
					case ActionTargetType.AnyTile:
						tile.accent = FieldTileAccent.Neutral;
						scene.map[i, j].type = BattleTileType.Action;
						break;
					}
				}
				else if (c == ActionTargetCheckInfo.Hint) {
					tile.accent = FieldTileAccent.MoveLast;
					scene.map[i, j].hint = true;
				}
			}
		}
	}
	
}
