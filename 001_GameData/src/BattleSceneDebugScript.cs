/*
 * Provides a coroutine that forces a win: every enemy stack is zeroed, marked dead and dropped
 * from the alive list, and each player stack is halved.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Script class for debugging purposes only
/// </summary>
public class BattleSceneDebugScript : Script {

    public IEnumerator TestWin() {
        BattleScene scene = BattleScene.current;

        foreach(CreatureStack stack in scene.cpuPlayer.aliveArmy) {
            stack.count = 0;
            stack.isDead = true;
        }

        scene.cpuPlayer.aliveArmy.Clear();

        foreach(CreatureStack stack in scene.userPlayer.aliveArmy) {
            // Integer division rounds down: a stack of 7 keeps 3, while a stack of 1 drops to 0
            // and is removed as dead.
            stack.count = stack.count / 2;
            if (stack.count == 0) {
                stack.isDead = true;
            }
        }

        scene.userPlayer.aliveArmy.RemoveAll(x => x.isDead == true);

        yield return null;
    }
}
