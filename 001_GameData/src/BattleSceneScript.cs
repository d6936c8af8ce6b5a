/*
 * Stores the names of coroutines on a linked Script and starts them by name when the battle
 * starts, is won, is lost, or returns to the world map.
 */
using UnityEngine;

public class BattleSceneScript : MonoBehaviour {
    public Script script;

    // called when scene starts
    [ScriptEvent]
    public string onStart;

    // called when player wins
    [ScriptEvent]
    public string onWin;

    // called when player loses
    [ScriptEvent]
    public string onLose;

    // called to return to world map
    [ScriptEvent]
    public string onReturnToWorldMap;

    public string sceneToReturn {
        get;
        set;
    }

    /// <summary>
    /// Each Do method returns the started coroutine so the caller can yield on it. With no script
    /// or an empty event name it returns null, and yielding null inside a coroutine only waits one
    /// frame.
    /// </summary>
    public YieldInstruction DoStart() {
        if (script != null && !string.IsNullOrEmpty(onStart)) {
            return script.StartCoroutine(onStart);
        }
        return null;
    }

    public YieldInstruction DoWin() {
        if (script != null && !string.IsNullOrEmpty(onWin)) {
            return script.StartCoroutine(onWin);
        }
        return null;
    }

    public YieldInstruction DoLose() {
        if (script != null && !string.IsNullOrEmpty(onLose)) {
            return script.StartCoroutine(onLose);
        }
        return null;
    }

    public YieldInstruction DoReturnToWorldMap() {
        if (script != null && !string.IsNullOrEmpty(onReturnToWorldMap)) {
            return script.StartCoroutine(onReturnToWorldMap);
        }
        return null;
    }
}
