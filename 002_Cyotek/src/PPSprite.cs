/*
 * Shows a sprite or animation of its spriteBundle as a quad (PPSpriteMesh) sized by the animation's
 * area, scaled and shifted by scale and offset, tinted by color and faded by opacity within its
 * opacity controller. Play starts a name from frame 0 (startSprite plays at Start if nothing has);
 * the animation advances by its time controller's dt (a paused controller holds it) at its fps times
 * Speed, raises each frame's events on reaching the frame, and a non-looping one raises "@finished"
 * after its last frame. Fps, Speed and Event apply to the animation now playing and are reset by the
 * next Play.
 */
using System;
using System.Collections.Generic;
using RalteNex;
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class PPSprite : TimeControlledBehaviour, IPPOpaque, IPPOpacityControllable
{
	public PPSpriteBundle spriteBundle;

	[PPSpriteProperty]
	public string startSprite;

	public PPOpacityController opacityController;

	/// <summary>
	/// Shader for materials made to show other images in this sprite's place.
	/// </summary>
	public Shader customShader;

	public TimeGroupEnum timeGroup;

	[SerializeField]
	private Vector2 _scale = Vector2.one;

	[SerializeField]
	private Vector2 _offset;

	[SerializeField]
	private Color _color = Color.white;

	[SerializeField]
	private float _opacity = 1f;

	private TimeController _time;
	private PPSpriteBundle.Animation _animation;
	private PPSpriteAnimationCookie _cookie;
	private float _fps;
	private float _speed = 1f;
	private List<KeyValuePair<string, Action<string, PPSprite>>> _handlers = new List<KeyValuePair<string, Action<string, PPSprite>>>();
	private bool _played;
	private float _parentOpacity = 1f;
	private MeshFilter _filter;
	private MeshRenderer _renderer;
	private PPSpriteMesh _mesh;
	private PPMaterial _material;
	private PPSpriteBundle _materialBundle;

	public override TimeController time
	{
		get { return _time ?? (_time = TimeManager.current.GetController((int)timeGroup)); }
		set { _time = value; }
	}

	public Vector2 scale
	{
		get { return _scale; }
		set { _scale = value; UpdateMesh(); }
	}

	public Vector2 offset
	{
		get { return _offset; }
		set { _offset = value; UpdateMesh(); }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; UpdateColor(); }
	}

	public float opacity
	{
		get { return _opacity; }
		set { _opacity = value; UpdateColor(); }
	}

	void IPPOpacityControllable.ControllerOpacityChanged(float value)
	{
		_parentOpacity = value;
		UpdateColor();
	}

	protected virtual void Awake()
	{
		_filter = GetComponent<MeshFilter>();
		_renderer = GetComponent<MeshRenderer>();
		UpdateMaterial();
		UpdateMesh();
	}

	public virtual void Start()
	{
		if (opacityController != null)
		{
			opacityController.Register(this);
		}
		if (!_played)
		{
			Play(startSprite);
		}
	}

	protected virtual void OnDestroy()
	{
		if (opacityController != null)
		{
			opacityController.Unregister(this);
		}
		StopCookie();
		if (_material != null)
		{
			_material.Release();
			_material = null;
		}
		PPSpriteMeshFactory.Release(_mesh);
		_mesh = null;
	}

	/// <summary>
	/// Has the bundle's texture loaded before the sprite is shown.
	/// </summary>
	public void Preload()
	{
		if (spriteBundle != null)
		{
			spriteBundle.Preload();
		}
	}

	public bool HasSprite(string name)
	{
		return spriteBundle != null && spriteBundle.HasSprite(name);
	}

	/// <summary>
	/// Starts the named sprite or animation from its first frame; an empty name, or one the bundle
	/// lacks, shows nothing and returns false.
	/// </summary>
	public bool Play(string name)
	{
		_played = true;
		StopCookie();
		_handlers.Clear();
		_speed = 1f;
		_animation = HasSprite(name) ? spriteBundle.GetAnimation(name) : null;
		if (_animation != null)
		{
			_fps = _animation.fps > 0f ? _animation.fps : spriteBundle.fps;
			_cookie = PPSpriteAnimationCookie.Acquire();
		}
		UpdateMaterial();
		UpdateMesh();
		return _animation != null;
	}

	/// <summary>
	/// Plays the name only if the bundle has it; otherwise the current sprite stays.
	/// </summary>
	public bool TryPlay(string name)
	{
		return HasSprite(name) && Play(name);
	}

	public void ChangeBundle(PPSpriteBundle bundle)
	{
		spriteBundle = bundle;
		UpdateMaterial();
	}

	/// <summary>
	/// Calls handler when the animation now playing raises the named event.
	/// </summary>
	public void Event(string name, Action<string, PPSprite> handler)
	{
		if (_cookie != null)
		{
			_handlers.Add(new KeyValuePair<string, Action<string, PPSprite>>(name, handler));
		}
	}

	/// <summary>
	/// The progress of the animation now playing (not retained), or null when nothing plays.
	/// </summary>
	public PPSpriteAnimationCookie GetCookie()
	{
		return _cookie;
	}

	public void Fps(float fps)
	{
		_fps = fps;
	}

	public void Speed(float speed)
	{
		_speed = speed;
	}

	/// <summary>
	/// The area of the sprite now shown, about its pivot, before scale and offset.
	/// </summary>
	public Rect GetSpriteArea()
	{
		return _animation != null ? _animation.area : new Rect(0f, 0f, 0f, 0f);
	}

	void Update()
	{
		var cookie = _cookie;
		if (cookie == null)
		{
			return;
		}
		cookie.currentEvents.Clear();
		if (cookie.isFinished || time.IsPaused)
		{
			return;
		}
		cookie.time += time.dt * _speed;
		var animation = _animation;
		int frames = Mathf.Max(1, animation.frames);
		// The small margin keeps float sums such as 4 x 0.05 from landing just short of a frame.
		int reached = Mathf.FloorToInt(cookie.time * _fps + 0.0001f);
		bool finished = !animation.loop && reached >= frames;
		if (finished)
		{
			reached = frames - 1;
		}
		// Example: 4 frames at 10 fps raise frame 2's events 0.2 s in and "@finished" at 0.4 s.
		for (; cookie.frame <= reached && _cookie == cookie; cookie.frame++)
		{
			if (animation.events == null)
			{
				continue;
			}
			foreach (var e in animation.events)
			{
				if (e.frame == cookie.frame % frames)
				{
					Raise(cookie, e.name);
				}
			}
		}
		if (finished && _cookie == cookie)
		{
			cookie.isFinished = true;
			Raise(cookie, "@finished");
		}
	}

	private void Raise(PPSpriteAnimationCookie cookie, string name)
	{
		cookie.currentEvents.Add(name);
		// A handler may play another animation, which ends this one's handlers.
		foreach (var handler in _handlers.ToArray())
		{
			if (_cookie != cookie)
			{
				return;
			}
			if (handler.Key == name)
			{
				handler.Value(name, this);
			}
		}
	}

	private void StopCookie()
	{
		if (_cookie != null)
		{
			_cookie.isFinished = true;
			_cookie.Release();
			_cookie = null;
		}
	}

	/// <summary>
	/// Lets a subclass trim the quad and its texture area before they are applied.
	/// </summary>
	protected virtual void AdjustArea(ref Rect area, ref Rect uvArea)
	{
	}

	protected void UpdateMesh()
	{
		if (_filter == null)
		{
			return;
		}
		if (_animation == null)
		{
			_filter.sharedMesh = null;
			return;
		}
		Rect area = _animation.area;
		Rect uvArea = new Rect(0f, 0f, 1f, 1f);
		AdjustArea(ref area, ref uvArea);
		if (_mesh == null)
		{
			_mesh = PPSpriteMeshFactory.Acquire(area, _scale, _offset, uvArea, this);
			UpdateColor();
		}
		else
		{
			_mesh.Adjust(area, _scale, _offset, uvArea);
		}
		_filter.sharedMesh = _mesh.Mesh;
	}

	private void UpdateColor()
	{
		if (_renderer == null)
		{
			return;
		}
		float effectiveOpacity = PPUtilities.Mul01(_parentOpacity, _opacity);
		_renderer.enabled = effectiveOpacity > 0f;
		if (_mesh != null)
		{
			Color32 c = _color;
			c.a = (byte)Mathf.Clamp(Mathf.FloorToInt(256f * effectiveOpacity * _color.a), 0, 255);
			for (int i = _mesh.Colors.Length - 1; i >= 0; i--)
			{
				_mesh.Colors[i] = c;
			}
			_mesh.Mesh.colors32 = _mesh.Colors;
		}
	}

	private void UpdateMaterial()
	{
		if (_renderer == null || _materialBundle == spriteBundle)
		{
			return;
		}
		if (_material != null)
		{
			_material.Release();
		}
		_materialBundle = spriteBundle;
		_material = spriteBundle != null ? spriteBundle.AcquireMaterial() : null;
		_renderer.sharedMaterial = _material != null ? _material.material : null;
	}
}
