/*
 * Runs the second tutorial. It finds the user's archer stack by class name and shows two messages
 * at the archer's selection. It ends the archer's turn by command after 2 + 3 seconds and moves
 * the wolf to wolfTarget. It then asks the user to attack the wolf's tile with the archer. Without
 * an archer in the army, the sequence ends immediately.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using LANLETRA.Collections;
using UnityEngine;
using GameData;
using RalteNex;

public class BattleTutorial2 : BattleTutorialLogic {
    public CreatureMetadata archerType;
    public FieldTile message2Tile;
    public Creature wolf;
    public FieldTile wolfTarget;

    public override IEnumerator<BattleTutorialState> Logic() {
        CreatureStack archer = null;
        for (int i = 0; i < scene.userPlayer.aliveArmy.Count; ++i) {
            CreatureStack c = scene.userPlayer.aliveArmy[i];
            if (c.creature.metadata.className == archerType.className) {
                archer = c;
                break;
            }
        }
        if (archer == null) {
            yield break;
        }
        yield return BattleTutorial.SkipUntil(archer, BattleTutorialPhase.SelectStart);
        BattleTutorialMessage msg = scene.ShowTutorialMessage(archer.tile, Localization.GetMessage("Tutorial.Mission2.1"));
        while (!msg.isVisible) {
            yield return null;
        }
        yield return BattleTutorial.Wait(2f);
        BattleTutorialMessage msg2 = scene.ShowTutorialMessage(message2Tile, Localization.GetMessage("Tutorial.Mission2.2"));
        yield return BattleTutorial.Wait(3f);
        // EndTurn makes the archer's first turn pass without an action while both messages are on
        // screen.
        yield return BattleTutorial.Command(BattleTutorialCommand.EndTurn);
        msg.Close();
        msg2.Close();
        yield return BattleTutorial.SkipUntil(wolf.stack);
        yield return BattleTutorial.Command(BattleTutorialCommand.Move, wolfTarget);
        yield return BattleTutorial.Command(BattleTutorialCommand.EndTurn);
        yield return BattleTutorial.SkipUntil(archer, BattleTutorialPhase.SelectStart);
        // The wolf's tile is read after the scripted move, so both the arrow and the expected
        // target follow the wolf's new position.
        msg = scene.ShowTutorialMessageArrow(wolf.stack.tile, Localization.GetMessage("Tutorial.Mission2.3"));
        yield return BattleTutorial.WaitForUser(BattleTutorialCommand.Action, wolf.stack.tile, true);
        msg.Close();
    }
}
