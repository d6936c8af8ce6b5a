/*
 * Fades a wrapped text tooltip in and out. _state tracks its lifecycle: 0 created, 1 appearing, 2
 * shown, 3 closing. Start wraps the text and launches the appear coroutine. That coroutine waits
 * for texture loading to finish, and mirrors the tooltip if it would run past the right edge of
 * the camera that renders its layer. It then raises opacity over 0.3 seconds. Close destroys the
 * tooltip at once if appearing never began; otherwise it stops appearing and fades out before
 * destroying it.
 */
using System;
using System.Collections;
using RalteNex;
using UnityEngine;

public class Tooltip : MonoBehaviour
{
    private const float AppearTime = 0.3f;

    [NonSerialized]
    public string text;
    
    [SerializeField]
    private PPOpacityController opacityController = null;
    [SerializeField]
    protected PPTextMesh textMesh = null;
    
    private int _state;

    public bool isVisible
    {
        get; private set;
    }

    private void Start()
    {
        if (_state == 3) return;
        // Wraps the text at 30 characters per line before the fade starts from zero opacity.
        textMesh.text = PPText.Wrap(text, 30);
        opacityController.opacity = 0f;
        StartCoroutine("AppearCoroutine");
    }

    public void Close()
    {
        if (_state == 3) return;
        if (_state == 0)
        {
            _state = 3;
            Destroy(gameObject);
            return;
        }
        if (_state == 1)
            StopCoroutine("AppearCoroutine");
        _state = 3;
        StartCoroutine("DisappearCoroutine");
    }

    private IEnumerator AppearCoroutine()
    {
        _state = 1;
        do
            yield return null;
        while (PPTextureManager.current.isLoading);

        Camera[] cameras = Camera.allCameras;
        GameObject go = gameObject;
        for (int c = cameras.Length - 1; c >= 0; --c)
        {
            if ((cameras[c].cullingMask & (1 << go.layer)) != 0)
            {
                // Half the view width of the orthographic camera. If the sprite's right edge comes
                // within 10 units of it, the sprite scale, offset and text x are negated so the
                // tooltip opens leftward.
                float maxX = cameras[c].orthographicSize * cameras[c].aspect;
                PPSprite sprite = GetComponent<PPSprite>();
                if (transform.position.x + sprite.GetSpriteArea().xMax >= maxX - 10f)
                {
                    Vector2 v = sprite.scale;
                    v.x = -v.x;
                    sprite.scale = v;
                    v = sprite.offset;
                    v.x = -v.x;
                    sprite.offset = v;
                    Transform t = textMesh.transform;
                    Vector3 p = t.localPosition;
                    p.x = -p.x;
                    t.localPosition = p;
                }
                break;
            }
        }

        while (opacityController.opacity < 1f)
        {
            yield return null;
            // Opacity rises by deltaTime / 0.3 each frame, so it reaches 1 after about 0.3
            // seconds.
            opacityController.opacity += Time.deltaTime / AppearTime;
        }

        isVisible = true;
        _state = 2;
    }

    private IEnumerator DisappearCoroutine()
    {
        // isVisible drops first, so anyone polling it sees the tooltip as gone while it fades.
        isVisible = false;
        while (opacityController.opacity > 0f)
        {
            yield return null;
            opacityController.opacity -= Time.deltaTime / AppearTime;
        }

        Destroy(gameObject);
    }
}
