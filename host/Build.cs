// The start's building blocks for scenes and prefabs made in code, as an editor would lay them out: objects,
// cameras, blank sprites and sprite bundles, buttons, labels and opacity controllers. Art is blank.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalteNex;
using UnityEngine;

public static class Build
{
	/// <summary>An empty object under <paramref name="parent"/> at a local position.</summary>
	public static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
	{
		var go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
			go.layer = parent.gameObject.layer;
		}
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>Adds <typeparamref name="T"/> to a new object and lets <paramref name="init"/> set its fields.</summary>
	public static T Add<T>(string name, Transform parent = null, Action<T> init = null, float x = 0f, float y = 0f, float z = 0f) where T : Component
	{
		var c = Obj(name, parent, x, y, z).AddComponent<T>();
		init?.Invoke(c);
		return c;
	}

	/// <summary>The layer of screen-fixed objects (HUD, popups, chat), drawn by the scene's UI camera.</summary>
	public const int UILayer = 5;

	/// <summary>The scene's main camera (orthographic, the design view) and the graphics core that sizes it.</summary>
	public static Camera MainCamera(float z = -100f)
	{
		var cam = DesignCamera("Main Camera", ~0, z);
		cam.gameObject.tag = "MainCamera";
		Add<PPGraphicsCore>("PPGraphicsCore", null, g => g.camera = cam);
		return cam;
	}

	/// <summary>The main camera drawing the world (layer 0) and a UI camera drawing the UI layer; returns the first.</summary>
	public static Camera WorldAndUICameras()
	{
		var worldCamera = MainCamera();
		worldCamera.cullingMask = 1;
		DesignCamera("UI Camera", 1 << UILayer, -100f).gameObject.layer = UILayer;
		return worldCamera;
	}

	static Camera DesignCamera(string name, int cullingMask, float z)
	{
		return Add<Camera>(name, null, c =>
		{
			c.orthographic = true;
			c.orthographicSize = 384f;
			c.cullingMask = cullingMask;
		}, 0f, 0f, z);
	}

	/// <summary>A blank sprite bundle: the names listed (name, frames, fps) play as blank frames at their fps;
	/// any other name plays as one blank frame. Events are "name@frame".</summary>
	public static PPSpriteBundle Bundle(string name, params (string name, int frames, float fps)[] animations)
	{
		var bundle = ScriptableObject.CreateInstance<PPSpriteBundle>();
		bundle.name = name;
		bundle.animations = animations.Select(a => new PPSpriteBundle.Animation
		{
			name = a.name,
			frames = a.frames,
			fps = a.fps,
			area = new Rect(-32f, -32f, 64f, 64f),
			events = new PPSpriteBundle.Event[0],
		}).ToArray();
		return bundle;
	}

	static PPSpriteBundle blank;

	/// <summary>The shared blank bundle for sprites whose art the code never names.</summary>
	public static PPSpriteBundle Blank
	{
		get { return blank != null ? blank : (blank = Bundle("Blank")); }
	}

	public static T Sprite<T>(string name, Transform parent, string startSprite = null, PPOpacityController opacity = null, PPSpriteBundle bundle = null, float x = 0f, float y = 0f, float z = 0f) where T : PPSprite
	{
		return SpriteOn<T>(Obj(name, parent, x, y, z), startSprite ?? name, opacity, bundle);
	}

	/// <summary>A sprite on <paramref name="go"/> itself (<see cref="Sprite"/> adds one on a new object).</summary>
	public static T SpriteOn<T>(GameObject go, string startSprite, PPOpacityController opacity = null, PPSpriteBundle bundle = null) where T : PPSprite
	{
		var sprite = go.AddComponent<T>();
		sprite.spriteBundle = bundle ?? Blank;
		sprite.startSprite = startSprite;
		sprite.opacityController = opacity;
		return sprite;
	}

	public static PPSprite Sprite(string name, Transform parent, string startSprite = null, PPOpacityController opacity = null, PPSpriteBundle bundle = null, float x = 0f, float y = 0f, float z = 0f)
	{
		return Sprite<PPSprite>(name, parent, startSprite, opacity, bundle, x, y, z);
	}

	/// <summary>A sprite button with a touch area of <paramref name="w"/> x <paramref name="h"/> around its position.</summary>
	public static T SpriteButton<T>(string name, Transform parent, float x, float y, float w = 100f, float h = 60f, PPOpacityController opacity = null, Action<T> init = null) where T : PPSpriteButton
	{
		var go = Obj(name, parent, x, y);
		SpriteOn<PPSprite>(go, name, opacity);
		var button = go.AddComponent<T>();
		button.TouchArea = new Rect(-w / 2f, -h / 2f, w, h);
		button.OpacityController = opacity;
		init?.Invoke(button);
		return button;
	}

	public static PPSpriteButton SpriteButton(string name, Transform parent, float x, float y, float w = 100f, float h = 60f, PPOpacityController opacity = null, Action<PPSpriteButton> init = null)
	{
		return SpriteButton<PPSpriteButton>(name, parent, x, y, w, h, opacity, init);
	}

	/// <summary>A HUD button with its own touch layer, so the UI camera reads its touches.</summary>
	public static T HudButton<T>(string name, Transform parent, float x, float y, float w, float h, PPOpacityController opacity = null, Action<T> init = null) where T : PPSpriteButton
	{
		var button = SpriteButton(name, parent, x, y, w, h, opacity, init);
		button.gameObject.AddComponent<TouchLayerArea>().TouchArea = button.TouchArea;
		return button;
	}

	/// <summary>A plain touch button (no visual states).</summary>
	public static PPButton Button(string name, Transform parent, float x, float y, float w = 100f, float h = 60f, PPOpacityController opacity = null, Action<PPButton> init = null)
	{
		return Add<PPButton>(name, parent, b =>
		{
			b.TouchArea = new Rect(-w / 2f, -h / 2f, w, h);
			b.opacityController = opacity;
			init?.Invoke(b);
		}, x, y);
	}

	public static PPOpacityController Opacity(string name, Transform parent, float start = 1f, PPOpacityController parentController = null, float x = 0f, float y = 0f, float z = 0f)
	{
		return Add<PPOpacityController>(name, parent, o =>
		{
			o.startOpacity = start;
			o.opacityController = parentController;
		}, x, y, z);
	}

	/// <summary>An engine text mesh (with its renderer, off while the text is faded out) and its PPTextMesh.</summary>
	public static PPTextMesh Text(string name, Transform parent, string text = "", PPOpacityController opacity = null, float x = 0f, float y = 0f, float z = 0f)
	{
		var go = Obj(name, parent, x, y, z);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<TextMesh>().text = text;
		var mesh = go.AddComponent<PPTextMesh>();
		mesh.opacityController = opacity;
		return mesh;
	}

	/// <summary>The engine text mesh of a new <see cref="Text"/> (for the scripts' TextMesh fields).</summary>
	public static TextMesh TextMesh(string name, Transform parent, string text = "", PPOpacityController opacity = null, float x = 0f, float y = 0f, float z = 0f)
	{
		return Text(name, parent, text, opacity, x, y, z).textMesh;
	}

	/// <summary>A bitmap-font label with the blank font.</summary>
	public static PPTextLabel Label(string name, Transform parent, string text = "", PPOpacityController opacity = null, float x = 0f, float y = 0f, float z = 0f)
	{
		return Add<PPTextLabel>(name, parent, l =>
		{
			l.font = Font;
			l.startText = text;
			l.opacityController = opacity;
		}, x, y, z);
	}

	static PPBitmapFont font;

	/// <summary>A blank bitmap font: printable ASCII, 16 x 32 cells on one blank page.</summary>
	public static PPBitmapFont Font
	{
		get
		{
			if (font != null)
			{
				return font;
			}
			var text = new StringBuilder("info face=\"Blank\" size=32\ncommon lineHeight=32 base=26 scaleW=512 scaleH=256 pages=1\npage id=0 file=\"blank.png\"\n");
			text.Append("chars count=95\n");
			for (var c = 32; c < 127; c++)
			{
				text.Append("char id=" + c + " x=" + ((c - 32) % 32 * 16) + " y=" + ((c - 32) / 32 * 32) + " width=16 height=32 xoffset=0 yoffset=0 xadvance=16 page=0 chnl=15\n");
			}
			font = ScriptableObject.CreateInstance<PPBitmapFont>();
			font.name = "Blank";
			font.fontData = new[] { new PPBitmapFontData { data = new TextAsset(text.ToString()), textures = new Texture[] { new Texture2D(512, 256) } } };
			return font;
		}
	}

	/// <summary>A blank texture bundle (a texture the code loads by path; registered as a blank resource).</summary>
	public static PPTextureBundle Texture(string path)
	{
		EngineHost.RegisterResource(path, () => new Texture2D(64, 64) { name = path });
		var bundle = ScriptableObject.CreateInstance<PPTextureBundle>();
		bundle.name = path;
		bundle.textures = new[] { new PPTextureBundleItem { path = path } };
		return bundle;
	}

	/// <summary>Empty objects named name1, name2 ... under <paramref name="parent"/>, the i-th at <paramref name="at"/>(i).</summary>
	public static Transform[] Places(string name, Transform parent, int count, Func<int, Vector2> at)
	{
		var places = new Transform[count];
		for (var i = 0; i < count; i++)
		{
			var p = at(i);
			places[i] = Obj(name + (i + 1), parent, p.x, p.y).transform;
		}
		return places;
	}

	static readonly Dictionary<string, UnityEngine.Object> prefabs = new Dictionary<string, UnityEngine.Object>();

	/// <summary>Forgets the prefabs of the last host (a new host builds its own).</summary>
	public static void ClearPrefabs()
	{
		prefabs.Clear();
	}

	/// <summary>A prototype built once per host as an asset whose root is on <paramref name="layer"/>.</summary>
	public static T Prefab<T>(string name, Func<Transform, T> build, int layer = UILayer) where T : UnityEngine.Object
	{
		if (prefabs.TryGetValue(name, out var cached) && cached != null)
		{
			return (T)cached;
		}
		var prefab = EngineHost.BuildAsset(() => build(new GameObject(name) { layer = layer }.transform));
		prefabs[name] = prefab;
		return prefab;
	}

	/// <summary>A popup (or a panel that fades as one) built once per host: see <see cref="PopupOn"/>.</summary>
	public static T Popup<T>(string name, Action<T, Transform, PPOpacityController> build, int layer = UILayer, string sprite = "background") where T : MonoBehaviour
	{
		return Prefab(name, t => PopupOn(t, sprite, build), layer);
	}

	/// <summary>Makes <paramref name="t"/> a popup: an opacity controller and a blank sprite on it, then the popup script
	/// with its opacityController set; <paramref name="build"/> adds the content.</summary>
	public static T PopupOn<T>(Transform t, string sprite, Action<T, Transform, PPOpacityController> build) where T : MonoBehaviour
	{
		var opacity = t.gameObject.AddComponent<PPOpacityController>();
		SpriteOn<PPSprite>(t.gameObject, sprite, opacity);
		var popup = t.gameObject.AddComponent<T>();
		Set(popup, "opacityController", opacity);
		build(popup, t, opacity);
		return popup;
	}

	/// <summary>Sets a field by name (private serialized fields of the game's scripts, as the editor would).</summary>
	public static void Set(object target, string field, object value)
	{
		var type = target.GetType();
		while (type != null)
		{
			var f = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
			if (f != null)
			{
				f.SetValue(target, value);
				return;
			}
			type = type.BaseType;
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}
}
