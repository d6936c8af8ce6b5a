/*
 * Destroys its own GameObject as soon as the component wakes, which removes the panel and
 * everything under it from the scene.
 */
using UnityEngine;
using System.Collections;

public class BattleSceneDebugPanel : MonoBehaviour {
    public PPTextMesh debugButtonText;
    public PPOpacityController debugButton;
    public PPOpacityController debugPanel;

    BattleScene scene;

	void Awake() {
        Destroy(this.gameObject);
	}

    private IEnumerator Start() {
        yield break;
    }
}
