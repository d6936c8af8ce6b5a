/*
 * Runs the third tutorial. At the archer's first selection, it points an arrow down at the special
 * button and waits for the user to select the special action. It then points right at the peon's
 * tile and waits for an Action on it. The casts expect arrow-type messages.
 */
using System;
using System.Collections.Generic;
using LANLETRA.Collections;
using GameData;
using UnityEngine;
using RalteNex;

public class BattleTutorial3 : BattleTutorialLogic {
    public CreatureMetadata archerType;
    public Creature peon;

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
        BattleTutorialMessageArrow msg = (BattleTutorialMessageArrow)scene.ShowTutorialMessage(scene.tutorialMessageArrowPrototype, scene.specialButton.transform.position, Localization.GetMessage("Tutorial.Mission3.1"));
        msg.down = true;
        while (!msg.isVisible) {
            yield return null;
        }
        // SelectSpecial carries no tile, so any selection of that action is accepted.
        yield return BattleTutorial.WaitForUser(BattleTutorialCommand.SelectSpecial, null);
        msg.Close();
        BattleTutorialMessageArrow msg2 = (BattleTutorialMessageArrow)scene.ShowTutorialMessageArrow(peon.stack.tile, Localization.GetMessage("Tutorial.Mission3.2"));
        msg2.right = true;
        // The tile is read only at this point, so it follows wherever the peon stands after the
        // special action was chosen.
        yield return BattleTutorial.WaitForUser(BattleTutorialCommand.Action, peon.stack.tile, true);
        msg2.Close();
    }
}
