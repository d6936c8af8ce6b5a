/*
 * Runs a tutorial written as an iterator of BattleTutorialState objects. The battle cycle calls
 * ProcessPhase at each phase, and the current state decides whether to set scene.skipPhase, return
 * true, or finish so that the next state is pulled. The static factory methods build the states
 * that tutorial scripts yield. States talk to the battle only by writing scene.playerAction,
 * scene.targetTile and scene.skipPhase. When the iterator runs out, the tutorial's className is
 * saved as completed and the iterator is dropped; from then on, ProcessPhase returns false.
 */
using System;
using System.Collections.Generic;
using LANLETRA.Collections;
using UnityEngine;

/// <summary>
/// BattleTutorial is an object that holds information about current tutorial. It controls battle execution in BattleScene
/// when battle should pause, skip phase or freeze current friendly unit. It uses inversion of control with iterator of 
/// BattleTutorialState as a host. It goes through different states by request from BattleScene.BattleCycle.
/// </summary>
public class BattleTutorial {
    /// <summary>
    /// Provides Logic() for the state sequence and className for the completion record.
    /// </summary>
    private BattleTutorialLogic _logicComponent;
    private IEnumerator<BattleTutorialState> _logic;
    private bool _logicStarted;
    /// <summary>
    /// The state still in progress across calls; null when the next state must be pulled from the
    /// iterator.
    /// </summary>
    private BattleTutorialState _state;

    public BattleTutorial(BattleTutorialLogic logic) {
        _logicComponent = logic;
    }

    /// <summary>
    /// _logicStarted ensures Logic() is called at most once. After the sequence ends, the null
    /// _logic is returned instead of a fresh iterator that would restart the tutorial.
    /// </summary>
    private IEnumerator<BattleTutorialState> logic {
        get {
            if (!_logicStarted) {
                _logicStarted = true;
                _logic = _logicComponent.Logic();
            }
            return _logic;
        }
    }

    /// <summary>
    /// Skips battle execution until next TurnStart of given creature
    /// </summary>
    public static BattleTutorialState SkipUntil(CreatureStack creatureStack) {
        return SkipUntil(creatureStack, BattleTutorialPhase.TurnStart);
    }

    /// <summary>
    /// Skips battle execution until next given phase of given creature
    /// </summary>
    public static BattleTutorialState SkipUntil(CreatureStack creatureStack, BattleTutorialPhase phase) {
        return new SkipUntilState() {
            targetStack = creatureStack,
            targetPhase = phase
        };
    }

    /// <summary>
    /// Waits for some seconds and proceeds to next state.
    /// </summary>
    public static BattleTutorialState Wait(float time) {
        return new WaitState() {
            timeLeft = time
        };
    }

    /// <summary>
    /// Executes a given command by acting player.
    /// </summary>
    public static BattleTutorialState Command(BattleTutorialCommand command) {
        return Command(command, null);
    }

    /// <summary>
    /// Executes a given command by acting player.
    /// </summary>
    /// <param name='target'>
    /// Targeted field cell for negative (attacking) Command requests.
    /// </param>
    public static BattleTutorialState Command(BattleTutorialCommand command, FieldTile target) {
        // Defense, SelectSpecial and EndTurn ignore target. Any other command value returns null,
        // which ProcessPhase treats like a bare yield return null.
        switch (command) {
        case BattleTutorialCommand.Action:
            return new CommandState() {
                action = BattleScenePlayerAction.Action,
                target = target,
            };
        case BattleTutorialCommand.Move:
            return new CommandState() {
                action = BattleScenePlayerAction.Move,
                target = target,
            };
        case BattleTutorialCommand.Defense:
            return new CommandState() {
                action = BattleScenePlayerAction.Defend
            };
        case BattleTutorialCommand.SelectSpecial:
            return new CommandState() {
                action = BattleScenePlayerAction.SelectSpecialAction,
            };
        case BattleTutorialCommand.EndTurn:
            return new CommandState() {
                action = BattleScenePlayerAction.Skip
            };
        }

        return null;
    }

    /// <summary>
    /// Expects given player action, until it is dispatched by user.
    /// </summary>
    public static BattleTutorialState WaitForUser(BattleTutorialCommand command, FieldTile target) {
        return WaitForUser(command, target, false);
    }

    /// <summary>
    /// Expects given player action, until it is dispatched by user.
    /// </summary>
    public static BattleTutorialState WaitForUser(BattleTutorialCommand command, FieldTile target, bool releaseImmediately) {
        // EndTurn and any unlisted command return null here.
        switch (command) {
        case BattleTutorialCommand.Action:
            return new WaitForUserState() {
                action = BattleScenePlayerAction.Action,
                target = target,
                releaseImmediately = releaseImmediately
            };
        case BattleTutorialCommand.Move:
            return new WaitForUserState() {
                action = BattleScenePlayerAction.Move,
                target = target,
                releaseImmediately = releaseImmediately
            };
        case BattleTutorialCommand.Defense:
            return new WaitForUserState() {
                action = BattleScenePlayerAction.Defend,
                releaseImmediately = releaseImmediately
            };
        case BattleTutorialCommand.SelectSpecial:
            return new WaitForUserState() {
                action = BattleScenePlayerAction.SelectSpecialAction,
                releaseImmediately = releaseImmediately
            };
        }

        return null;
    }

    public static BattleTutorialState WaitForRage(int value) {
        return new WaitForRageState() {
            value = value
        };
    }
    
    public static BattleTutorialState WaitForOpenRage() {
        return new WaitForOpenRageState() {
        };
    }

    public static BattleTutorialState WaitForSpellSelect(Spell spell) {
        return new WaitForSpellSelectState() {
            spell = spell
        };
    }

    /// <summary>
    /// How each state call is handled: returning true ends this call with true. Returning false
    /// with done false ends the call with false and keeps the state for the next phase. Returning
    /// false with done true discards the state and offers the same phase to the next yielded state.
    /// Example: with Wait(1f) followed by Command(Move), the phase on which the wait runs out is
    /// passed straight to the new CommandState.
    /// </summary>
    public bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase) {
        if (_state != null) {
            bool done;
            if (_state.ProcessPhase(scene, phase, out done)) {
                return true;
            } else if (!done) {
                return false;
            }
            _state = null;
        }
        // Reading logic here creates the iterator on the first call; once the sequence has ended
        // it stays null.
        if (logic == null) {
            return false;
        }
        while (_logic.MoveNext()) {
            // A bare yield return null makes this call return true, and the iterator resumes on
            // the next call.
            if (_logic.Current == null) {
                return true;
            }
            _state = _logic.Current;
            bool done;

            if (_state.ProcessPhase(scene, phase, out done)) {
                return true;
            } else if (!done) {
                return false;
            }
            _state = null;
        }

        // Reached only when the iterator is exhausted. An unnamed tutorial is not recorded, so
        // BattleSceneBuilder will attach it again in the next battle.
        if (!string.IsNullOrEmpty(_logicComponent.className)) {
            GameData.Save.Current.Progress.completedTutorials.Add(_logicComponent.className);
        }

        _logic.Dispose();
        _logic = null;

        return false;
    }

    /// <summary>
    /// Never returns true. It sets skipPhase at the TurnStart of every other stack and finishes
    /// when targetPhase arrives for targetStack. Example: with SkipUntil(archer, SelectStart), the
    /// archer's TurnStart passes unskipped and the state completes at the archer's SelectStart.
    /// </summary>
    private class SkipUntilState : BattleTutorialState {
        public CreatureStack targetStack;
        public BattleTutorialPhase targetPhase;

        public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done) {
            done = false;
            if (phase == BattleTutorialPhase.TurnStart && scene.currentStack != targetStack) {
                scene.skipPhase = true;
            }
            if (phase == targetPhase && scene.currentStack == targetStack) {
                done = true;
            }
            return false;
        }
    }

    /// <summary>
    /// Subtracts Time.deltaTime on each call and returns true until the total reaches zero, then
    /// finishes on that call. Example: Wait(1f) called once per frame at 0.02 s ends on about the
    /// 50th call.
    /// </summary>
    private class WaitState : BattleTutorialState {
        public float timeLeft;

        public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done) {
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0.0f) {
                done = true;
                return false;
            }
            done = false;
            return true;
        }
    }

    /// <summary>
    /// Rules are checked in order. A phase from ActionEnd up to, but not including, TurnEnd seen
    /// before the command is placed sets _skipTurnStart and waits. TurnStart waits unless that flag
    /// is set, and ActionStart waits once the command is placed. The first Decide, SelectStart or
    /// SelectEnd writes action and target into the scene and sets skipPhase. Any other phase
    /// finishes the state. It never returns true.
    /// </summary>
    private class CommandState : BattleTutorialState {
        public BattleScenePlayerAction action;
        public FieldTile target;

        /// <summary>
        /// _set records that the command was written, so the action is placed once and later Decide
        /// or Select phases finish the state instead.
        /// </summary>
        bool _set;
        bool _skipTurnStart;

        public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done) {
            if (phase >= BattleTutorialPhase.ActionEnd && phase < BattleTutorialPhase.TurnEnd && !_set) {
                _skipTurnStart = true;
                done = false;
                return false;
            }
            if ((phase == BattleTutorialPhase.TurnStart && !_skipTurnStart) || (phase == BattleTutorialPhase.ActionStart && _set)) {
                done = false;
                return false;
            }
            if (phase == BattleTutorialPhase.Decide || phase == BattleTutorialPhase.SelectStart || phase == BattleTutorialPhase.SelectEnd) {
                if (!_set) {
                    _set = true;
                    scene.playerAction = action;
                    scene.targetTile = target;
                    scene.skipPhase = true;
                    done = false;
                    return false;
                }
            }
            done = true;
            return false;
        }
    }

    /// <summary>
    /// Waits for the user's own choice. A mid-turn phase before a match sets _skipTurnStart.
    /// TurnStart (unless that flag is set), the phases strictly between TurnStart and SelectEnd,
    /// and, after a match, the phases between SelectEnd and ActionEnd all wait. RagePopupStart sets
    /// skipPhase. Any other phase finishes the state, and it never returns true.
    /// </summary>
    private class WaitForUserState : BattleTutorialState {
        public BattleScenePlayerAction action;
        public FieldTile target;
        public bool releaseImmediately;

        bool _set;
        bool _skipTurnStart;

        public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done) {
            if (phase > BattleTutorialPhase.SelectEnd && phase < BattleTutorialPhase.TurnEnd && !_set) {
                _skipTurnStart = true;
                done = false;
                return false;
            }
            if ((phase == BattleTutorialPhase.TurnStart && !_skipTurnStart) || (phase > BattleTutorialPhase.TurnStart && phase < BattleTutorialPhase.SelectEnd) || (phase > BattleTutorialPhase.SelectEnd && phase < BattleTutorialPhase.ActionEnd && _set)) {
                done = false;
                return false;
            }
            if (phase == BattleTutorialPhase.RagePopupStart) {
                scene.skipPhase = true;
                done = false;
                return false;
            }
            if (phase == BattleTutorialPhase.SelectEnd) {
                // A null target accepts any tile. On a mismatch, the user's choice is reset to
                // None and the state keeps waiting.
                if (scene.playerAction != action || (target != null && target != scene.targetTile)) {
                    scene.playerAction = BattleScenePlayerAction.None;
                    done = false;
                    return false;
                }
                _set = true;
                // With releaseImmediately false, the state stays until a later phase outside the
                // waiting ranges. With true, the next yielded state is pulled within this same
                // call.
                done = releaseImmediately;
                return false;
            }
            done = true;
            return false;
        }
    }

    /// <summary>
    /// Finishes only at a SelectStart on the user side's turn once rage has reached value. Example:
    /// WaitForRage(4) keeps waiting at rage 3 and completes at rage 4. It never sets skipPhase, so
    /// the battle runs normally in the meantime.
    /// </summary>
    private class WaitForRageState : BattleTutorialState {
        public int value;

        public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done) {
            if (phase == BattleTutorialPhase.SelectStart && scene.currentPlayer.side == PlayerSide.Player && scene.currentPlayer.rage >= value) {
                done = true;
                return false;
            }
            done = false;
            return false;
        }
    }

    /// <summary>
    /// Any choice made at SelectEnd is reset to None while this state is active; the state ends
    /// when RagePopupStart arrives.
    /// </summary>
    private class WaitForOpenRageState : BattleTutorialState {

        public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done) {
            if (phase == BattleTutorialPhase.SelectEnd) {
                scene.playerAction = BattleScenePlayerAction.None;
            }

            if (phase == BattleTutorialPhase.RagePopupStart) {
                done = true;
                return false;
            }
            done = false;
            return false;
        }
    }

    /// <summary>
    /// At RagePopupEnd, compares the popup's selected spell by className. No selection or another
    /// spell sets skipPhase and keeps waiting; the matching spell finishes the state.
    /// </summary>
    private class WaitForSpellSelectState : BattleTutorialState {
        public Spell spell;

        public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done) {
            if (phase == BattleTutorialPhase.RagePopupEnd) {
                if (scene.ragePopup.selectedSpell == null || scene.ragePopup.selectedSpell.className != spell.className) {
                    scene.skipPhase = true;
                    done = false;
                    return false;
                }
                done = true;
                return false;
            }
            done = false;
            return false;
        }
    }
}
