/*
 * Draws a full-screen quad sized to an orthographic camera and fades its vertex alpha in or out.
 * Show and Hide set a target and run coroutines that step the opacity property. After Start, the
 * opacity setter rebuilds the mesh colours through UpdateState, which takes a pooled mesh when the
 * quad becomes visible and returns it at zero. Faders made by Create are standalone and destroy
 * themselves once hidden.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class AnimatedFader : MonoBehaviour, IPPOpaque
{
    public Material material;

    private MeshRenderer _renderer;
    private MeshFilter _filter;
    private PPSpriteMesh _mesh;
    private float _opacity;
    private bool _isStarted;
    private Camera _camera;

    /// <summary>
    /// Set only by Create; a standalone fader keeps its own z position and destroys its GameObject
    /// when a hide completes.
    /// </summary>
    private bool _standalone;

    private bool _hiding;
    private bool _showing;

    private float _targetOpacity;

    public float opacity
    {
        get { return _opacity; }
        set
        {
            value = Mathf.Clamp01(value);

            if (value == _opacity)
                return;

            _opacity = value;

            if (_isStarted)
                UpdateState();
        }
    }

    public static AnimatedFader Create(float z)
    {
        var go = new GameObject("AnimatedFader");
        go.transform.position = new Vector3(0, 0, z);

        var fader = go.AddComponent<AnimatedFader>();
        fader.material = Resources.Load("RalteNex/Materials/Black") as Material;
        fader._standalone = true;

        return fader;
    }

    public void Show(float opacity)
    {
        // A running fade-out wins, so Show is ignored until it ends. While a fade-in runs, the
        // target is not changed either.
        if (_hiding)
            return;

        if (!_showing)
        {
            _targetOpacity = Mathf.Clamp01(opacity);

            // Before Start the target is only stored; Start begins the fade-in if the opacity is
            // below it.
            if (!_isStarted)
                return;

            if (this.opacity < _targetOpacity)
                StartCoroutine("ShowCoroutine");
        }
    }

    public void Hide()
    {
        if (_showing)
        {
            StopCoroutine("ShowCoroutine");
            _showing = false;
        }

        if (!_hiding)
        {
            _targetOpacity = 0;

            // Before Start there is nothing to animate, so a standalone fader is destroyed at once
            // and an embedded one just drops to zero.
            if (!_isStarted)
            {
                if (_standalone)
                    Destroy(gameObject);
                else
                    opacity = 0;

                return;
            }

            StartCoroutine("HideCoroutine");
        }
    }

    IEnumerator HideCoroutine()
    {
        // speed = 4 steps/sec
        _hiding = true;
        do
        {
            // The opacity setter clamps, so the do-while ends exactly at 0; fading out from fully
            // opaque takes about 0.25 s.
            opacity -= Time.deltaTime / 0.25f;
            yield return null;
        } while (opacity > 0);

        _hiding = false;

        if (_standalone)
            Destroy(gameObject);
    }

    IEnumerator ShowCoroutine()
    {
        // speed = 4 steps/sec
        _showing = true;
        var o = opacity;
        o += Time.deltaTime / 0.25f;
        while (o < _targetOpacity)
        {
            opacity = o;
            yield return null;
            o += Time.deltaTime / 0.25f;
        }

        opacity = _targetOpacity;
        _showing = false;
    }

    public void UpdateCamera()
    {
        // Keeps the current camera while it still renders this layer; otherwise the last camera in
        // Camera.allCameras that does is used.
        if (_camera != null && ((_camera.cullingMask & (1 << gameObject.layer)) != 0))
            return;

        var newCamera = (Camera)null;
        var allCameras = Camera.allCameras;
        for (var i = 0; i < allCameras.Length; i++)
        {
            if ((allCameras[i].cullingMask & (1 << gameObject.layer)) != 0)
                newCamera = allCameras[i];
        }

        if (newCamera != null)
        {
            _camera = newCamera;

            if (_mesh != null)
            {
                // The quad covers the view plus one unit on each side; orthographicSize 5 and
                // aspect 1.6 give w = 9 and h = 6, so the rect runs from (-9, -6) with size 18 x
                // 12.
                var h = _camera.orthographicSize;
                var w = _camera.aspect * h;
                ++w;
                ++h;
                _mesh.Adjust(new Rect(-w, -h, 2 * w, 2 * h), Vector2.one, Vector2.zero, new Rect(0, 0, 1, 1));
            }

            var pos = _camera.transform.position;
            pos.z = transform.position.z;
            transform.position = pos;
        }
    }

    void Start()
    {
        _isStarted = true;

        _filter = GetComponent<MeshFilter>();
        if (_filter == null)
            _filter = gameObject.AddComponent<MeshFilter>();

        _renderer = GetComponent<MeshRenderer>();

        if (_renderer == null)
            _renderer = gameObject.AddComponent<MeshRenderer>();

        _renderer.castShadows = false;
        _renderer.receiveShadows = false;

        _renderer.sharedMaterial = material;

        // UpdateState reads _camera when it builds the mesh, so a camera must exist before the
        // call below.
        if (_camera == null)
            _camera = Camera.main;

        UpdateState();

        if (opacity < _targetOpacity)
            StartCoroutine("ShowCoroutine");
    }

    void OnDestroy()
    {
        if (_mesh != null)
            PPSpriteMeshFactory.Release(_mesh);
    }

    void UpdateState()
    {
        if (_opacity > 0)
        {
            if (_mesh == null)
            {
                // A fader not made by Create is moved to the origin at depth 10 when its mesh is
                // first built.
                if (!_standalone)
                    transform.position = new Vector3(0, 0, 10);

                var h = _camera.orthographicSize;
                var w = _camera.aspect * h;
                ++w;
                ++h;

                _mesh = PPSpriteMeshFactory.Acquire(
                    new Rect(-w, -h, 2 * w, 2 * h),
                    Vector2.one,
                    Vector2.zero,
                    new Rect(0, 0, 1, 1),
                    this);

                _filter.mesh = _mesh.Mesh;
            }

            for (var i = _mesh.Colors.Length - 1; i >= 0; i--)
            {
                // Alpha is floor(256 * opacity) clamped to 255; 0.5 gives 128 and 1.0 gives 255.
                _mesh.Colors[i].a = (byte)Mathf.Clamp(Mathf.FloorToInt(256 * _opacity), 0, 255);
            }

            _mesh.Mesh.colors32 = _mesh.Colors;

            _renderer.enabled = true;
        }
        else
        {
            // At zero the mesh goes back to the factory, and the next visible frame acquires a
            // fresh one.
            _renderer.enabled = false;
            _filter.mesh = null;

            if (_mesh != null)
            {
                PPSpriteMeshFactory.Release(_mesh);
                _mesh = null;
            }
        }
    }
}
