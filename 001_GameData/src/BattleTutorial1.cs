/*
 * Runs the first tutorial. It takes the user's first stack whose creature class matches
 * peasantType. It then skips to the wolf's turn, shows a message on the wolf, moves the wolf to
 * wolfTarget and ends its turn. After that it guides the user to move the peasant to peasantTarget
 * and attack at wolfTarget. With no such peasant, the sequence ends at once, and ending still
 * records the tutorial as completed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using LANLETRA.Collections;
using UnityEngine;
using GameData;
using RalteNex;

public class BattleTutorial1 : BattleTutorialLogic {
    public CreatureMetadata peasantType;
    public Creature wolf;
    public FieldTile wolfTarget;
    public FieldTile peasantTarget;

    public override IEnumerator<BattleTutorialState> Logic() {
        CreatureStack peasant = null;
        for (int i = 0; i < scene.userPlayer.aliveArmy.Count; ++i) {
            CreatureStack c = scene.userPlayer.aliveArmy[i];
            if (c.creature.metadata.className == peasantType.className) {
                peasant = c;
                break;
            }
        }
        if (peasant == null) {
            yield break;
        }
        yield return BattleTutorial.SkipUntil(wolf.stack);
        BattleTutorialMessage msg = scene.ShowTutorialMessage(wolf.stack.tile, Localization.GetMessage("Tutorial.Mission1.1"), true);
        // Bare yields keep the script on the current phase until the message has fully faded in.
        while (!msg.isVisible) {
            yield return null;
        }
        yield return BattleTutorial.Wait(1f);
        yield return BattleTutorial.Command(BattleTutorialCommand.Move, wolfTarget);
        yield return BattleTutorial.Command(BattleTutorialCommand.EndTurn);
        // The first message stays open through the wolf's scripted move and closes only after its
        // turn ends.
        msg.Close();
        yield return BattleTutorial.SkipUntil(peasant, BattleTutorialPhase.SelectStart);
        yield return BattleTutorial.Wait(1f);
        msg = scene.ShowTutorialMessage(peasant.tile, Localization.GetMessage("Tutorial.Mission1.2"));
        yield return BattleTutorial.Wait(2f);
        BattleTutorialMessage msg2 = scene.ShowTutorialMessageArrow(peasantTarget, Localization.GetMessage("Tutorial.Mission1.3"));
        yield return BattleTutorial.WaitForUser(BattleTutorialCommand.Move, peasantTarget);
        msg.Close();
        msg2.Close();
        msg = scene.ShowTutorialMessageArrow(wolfTarget, Localization.GetMessage("Tutorial.Mission1.4"));
        // releaseImmediately lets the tutorial end as soon as the attack choice is accepted,
        // without waiting for a later phase.
        yield return BattleTutorial.WaitForUser(BattleTutorialCommand.Action, wolfTarget, true);
        msg.Close();
    }
}
