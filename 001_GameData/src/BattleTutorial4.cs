/*
 * Runs the fourth tutorial, but only if a save spell slot holds a spell with the same className as
 * spell. It explains the rage button beside it, then waits until the player's rage covers
 * spell.rageCost. It points at the rage button until the popup opens, then points at the spell
 * inside the popup until that spell is chosen.
 */
using System.Collections.Generic;
using LANLETRA.Collections;
using GameData;
using UnityEngine;
using RalteNex;

public class BattleTutorial4 : BattleTutorialLogic {
    public Spell spell;

    public override IEnumerator<BattleTutorialState> Logic() {
        bool found = false;
        foreach (PlayerSpell p in Save.Current.Player.Spells) {
            if (p == null || p.Spell == null) {
                continue;
            }
            if (p.Spell.className == spell.className) {
                found = true;
                break;
            }
        }
        if (!found) {
            yield break;
        }
        // Expects the user's army to have at least one alive stack; the tutorial starts at that
        // stack's selection.
        yield return BattleTutorial.SkipUntil(scene.userPlayer.aliveArmy[0], BattleTutorialPhase.SelectStart);
        Vector3 pos = scene.rageButton.transform.position;
        pos.x -= 143;
        pos.y += 66;
        BattleTutorialMessage msg = scene.ShowTutorialMessage(scene.tutorialMessagePrototype, pos, Localization.GetMessage("Tutorial.Mission4.1"));
        while (!msg.isVisible) {
            yield return null;
        }
        yield return BattleTutorial.Wait(3f);
        msg.Close();
        yield return BattleTutorial.WaitForRage(spell.rageCost);
        BattleTutorialMessageArrow msg2 = (BattleTutorialMessageArrow)scene.ShowTutorialMessage(scene.tutorialMessageArrowPrototype, scene.rageButton.transform.position, Localization.GetMessage("Tutorial.Mission4.2"));
        msg2.down = true;
        msg2.right = true;
        yield return BattleTutorial.WaitForOpenRage();
        msg2.Close();
        // The spell's place in the popup is looked up only after WaitForOpenRage, once the popup
        // is open; pos is reused for the new arrow.
        scene.ragePopup.GetSpellPosition(spell, out pos);
        msg2 = (BattleTutorialMessageArrow)scene.ShowTutorialMessage(scene.tutorialMessageArrowPrototype, pos, Localization.GetMessage("Tutorial.Mission4.3"));
        yield return BattleTutorial.WaitForSpellSelect(spell);
        msg2.Close();
    }
}
