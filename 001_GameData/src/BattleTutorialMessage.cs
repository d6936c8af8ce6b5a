/*
 * Shows wrapped tutorial text that fades in and out. _state is 0 before appearing, 1 while fading
 * in, 2 once fully shown and 3 once closing. isVisible is true only from the end of the fade-in
 * until closing starts. Scripts poll isVisible and call Close, which is handled at every stage.
 */
using System;
using RalteNex;
using UnityEngine;
using System.Collections;

/// <summary>
/// Message is a text sprite to display given message, with appear/disappear animation and wrapping.
/// </summary>
public class BattleTutorialMessage : MonoBehaviour {
    private const float AppearTime = 0.3f;

    [NonSerialized]
    public string text;
    [SerializeField]
    private PPOpacityController opacityController;
    [SerializeField]
    protected PPTextMesh textMesh;
    public bool isVisible { get; private set; }

    private int _state;

    private void Start() {
        // A Close before Start has already scheduled destruction, so no text or fade is set up.
        if (_state == 3) {
            return;
        }
        textMesh.text = PPText.Wrap(text, 27);
        opacityController.opacity = 0;
        StartCoroutine("AppearCoroutine");
    }

    public void Close() {
        if (_state == 3) {
            return;
        }
        // The message never began appearing, so it is removed at once without a fade-out.
        if (_state == 0) {
            _state = 3;
            Destroy(gameObject);
            return;
        }
        if (_state == 1) {
            StopCoroutine("AppearCoroutine");
        }
        _state = 3;
        StartCoroutine("DisappearCoroutine");
    }

    private IEnumerator AppearCoroutine() {
        _state = 1;
        // The fade-in does not begin while textures are still loading.
        while (PPTextureManager.current.isLoading && _state == 1) {
            yield return null;
        }
        while (opacityController.opacity < 1.0f) {
            // Opacity rises by deltaTime / 0.3 each frame, so the fade-in takes about 0.3 s (about
            // 18 frames at 60 fps) and can end slightly above 1.
            yield return null;
            opacityController.opacity += Time.deltaTime / AppearTime;
        }
        isVisible = true;
        _state = 2;
    }

    private IEnumerator DisappearCoroutine() {
        isVisible = false;
        while (opacityController.opacity > 0.0f) {
            yield return null;
            opacityController.opacity -= Time.deltaTime / AppearTime;
        }
        Destroy(gameObject);
    }
}
