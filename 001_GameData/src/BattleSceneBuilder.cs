/*
 * Builds a BattleScene at Awake from the scene references and the current save. It makes sure the
 * battle scene object is a live instance parented under this builder, moves the field to the tile
 * layer and attaches a Player component to each army. Players are appended to scene.players in a
 * fixed order: player side, then enemy, then neutral if there is one. The player's rage and spells
 * come from save data only when the left army has no Player yet. An optional tutorial and scene
 * script found on this same GameObject are handed to the scene. In the editor, gizmos show summed
 * stats of the right army.
 */
using System;
using System.Linq;
using UnityEngine;
using LANLETRA.Collections;
using GameData;

/// <summary>
/// Prefab builder for BattleScene.
/// </summary>
public class BattleSceneBuilder : MonoBehaviour {
    public GameObject battleSceneObject;
    public Field field;
    public GameObject leftArmy;
    public GameObject rightArmy;
    public GameObject neutralArmy;
    public Transform placeables;

    private void Awake() {
        // An object that is not active in the hierarchy is treated as a template, so a copy is
        // spawned at z = 30. The copy keeps the template's name instead of Unity's "(Clone)"
        // suffix, and this field then refers to the copy.
        if (!battleSceneObject.activeInHierarchy) {
            GameObject o = (GameObject)Instantiate(battleSceneObject, new Vector3(0, 0, 30), Quaternion.identity);
            o.name = battleSceneObject.name;
            battleSceneObject = o;
        }

        battleSceneObject.transform.parent = transform;

        {
            // Only z changes: the field keeps its x/y position but moves to the tile depth layer.
            Vector3 p = field.transform.position;
            p.z = BattleMapLayers.Tiles;
            field.transform.position = p;
        }
        var save = Save.Current;
        var playerInfo = save.Player;
        var scene = battleSceneObject.GetComponent<BattleScene>();
        scene.field = field;

        // The tutorial runs unless tutorials are disabled. A logic with an empty className is
        // never recorded as completed, so it runs in every battle; a named one runs only until its
        // name is in completedTutorials.
        if (!save.Progress.disableTutorial) {
            BattleTutorialLogic tutorialLogic = GetComponent<BattleTutorialLogic>();
            if (tutorialLogic != null) {
                if (string.IsNullOrEmpty(tutorialLogic.className) || !save.Progress.completedTutorials.Contains(tutorialLogic.className)) {
                    tutorialLogic.scene = scene;
                    scene.tutorial = new BattleTutorial(tutorialLogic);
                }
            }
        }

        // player
        Player player = leftArmy.GetComponent<Player>();
        // Stats come from the save only when the prefab has no Player of its own; a pre-made
        // Player keeps its settings. Example: Spirit 3 gives maxRage 10 + 3 × 2 = 16 and starting
        // rage 3.
        if (player == null) {
            player = leftArmy.AddComponent<Player>();
            int spirit = playerInfo.GetAttributeValue(PlayerAttribute.Spirit);
            player.maxRage = 10 + spirit * 2;
            player.rage = spirit;

            player.availableSpells = new Spell[GameData.Player.SpellCount];
            // Slots keep their index: an empty slot, or one without a Spell prefab, leaves a null
            // entry rather than shifting later spells down.
            for (int i = 0; i < GameData.Player.SpellCount; ++i) {
                GameData.PlayerSpell spell = playerInfo.Spells[i];
                if (spell != null && spell.Spell != null) {
                    // Each spell is a fresh instance parented under the left army.
                    Spell s = (Spell)Instantiate(spell.Spell);
                    s.transform.parent = leftArmy.transform;
                    player.availableSpells[i] = s;
                }
            }
        }
        player.side = PlayerSide.Player;
        scene.players.Add(player);
        
        // enemy
        Player enemy = rightArmy.GetComponent<Player>();
        // Only a freshly added enemy hides its rage button and is flagged as sitting on the right
        // side; a pre-made one keeps its own settings apart from side.
        if (enemy == null) {
            enemy = rightArmy.AddComponent<Player>();
            enemy.hideRageButton = true;
            enemy.onRightSide = true;
        }
        enemy.side = PlayerSide.Enemy;
        scene.players.Add(enemy);

        // neutral
        Player neutral = null;
        // Without an explicit neutral army, the placeables container doubles as the neutral
        // player's object.
        if (neutralArmy == null && placeables != null) {
            neutralArmy = placeables.gameObject;
        }

        if (neutralArmy != null) {
            neutral = neutralArmy.GetComponent<Player>();
            if (neutral == null) {
                neutral = neutralArmy.AddComponent<Player>();
                neutral.hideRageButton = true;
            }
            neutral.side = PlayerSide.Neutral;
            scene.players.Add(neutral);
        }

        scene.placeables = placeables;

        // When there is no script component, the scene keeps whatever script it already had.
        var script = GetComponent<BattleSceneScript>();
        if (script != null) {
            scene.script = script;
        }
    }

    private void OnDrawGizmos() {
        if (rightArmy != null) {
            // Editor-only estimate of the enemy army. coolness sums coolness × leadership × count,
            // and overallLevel sums leadership × count. Example: 5 creatures with leadership 2 and
            // coolness 1.5 add 15 and 10.
            float coolness = 0.0f;
            float overallLevel = 0.0f;

            CreatureStackBuilder[] stacks = rightArmy.GetComponentsInChildren<CreatureStackBuilder>();
            foreach (CreatureStackBuilder s in stacks) {
                // Each CreatureStackBuilder is expected to carry CreatureMetadata on the same
                // object.
                var metadata = s.GetComponent<CreatureMetadata>();
                coolness += metadata.coolness * metadata.leadership * s.count;
                overallLevel += metadata.leadership * s.count;
            }            
            
            // Coolness is drawn rounded at the origin, and the level total is drawn 20 units below
            // it.
            TextGizmo.Draw(Vector3.zero, Mathf.RoundToInt(coolness).ToString());
            TextGizmo.Draw(new Vector3(0, -20, 0), overallLevel.ToString());
        }
    }
}
