// The start's stand-in for screen and touch: text commands tap buttons, objects or screen points, press keys
// and let time pass; `show` prints the scene's texts and the buttons that take input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public partial class GameHost
{
	public const string Help = "commands: tap <name> [n] | tap <x> <y> [right] | drag <x1> <y1> <x2> <y2> | key <KeyCode> [down|up] | wait [seconds] | frames <n> | show | quit";

	/// <summary>Runs one command line and prints what it did.</summary>
	public void Execute(string line)
	{
		var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
		{
			return;
		}
		switch (words[0].ToLowerInvariant())
		{
		case "tap":
			if (words.Length >= 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
				&& float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
			{
				TapScreen(new Vector2(x, y), words.Length > 3 && words[3].Equals("right", StringComparison.OrdinalIgnoreCase) ? 1 : 0);
			}
			else if (words.Length >= 2 && !Tap(words[1], words.Length > 2 ? int.Parse(words[2]) : 1))
			{
				output.WriteLine("nothing to tap named " + words[1]);
			}
			break;
		case "drag":
			var p = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
			Drag(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]));
			break;
		case "key":
			Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true), words.Length > 2 ? words[2].ToLowerInvariant() : null);
			break;
		case "wait":
			EngineHost.RunSeconds(words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 1f);
			break;
		case "frames":
			EngineHost.Run(int.Parse(words[1]));
			break;
		case "show":
			Show();
			break;
		case "quit":
			EngineHost.QuitRequested = true;
			break;
		default:
			output.WriteLine(Help);
			break;
		}
		if (EngineHost.QuitRequested)
		{
			output.WriteLine("quit");
		}
	}

	/// <summary>Taps the n-th object named <paramref name="name"/> (or whose path ends so) that can be tapped:
	/// a button taking input at the centre of its touch area, else any active object at its position on the screen.</summary>
	public bool Tap(string name, int n = 1)
	{
		var button = Buttons().Where(b => Named(b.gameObject, name)).Skip(n - 1).FirstOrDefault();
		if (button != null)
		{
			TapScreen(TapPoint(button));
			return true;
		}
		var points = All().Where(t => Named(t.gameObject, name)).Select(ScreenPoint).Where(OnScreen).Skip(n - 1).Take(1).ToList();
		if (points.Count == 0)
		{
			return false;
		}
		TapScreen(points[0]);
		return true;
	}

	/// <summary>The screen point of the centre of a button's touch area.</summary>
	static Vector2 TapPoint(PPButtonBase button)
	{
		var area = button.TouchArea;
		var scale = button.transform.lossyScale;
		var world = button.transform.position + new Vector3(area.center.x * scale.x, area.center.y * scale.y, 0f);
		return ToScreen(world, button.TouchLayer.camera);
	}

	/// <summary>Taps a world point as seen by the camera that draws <paramref name="layer"/>.</summary>
	public void TapWorld(Vector3 world, int layer = 0)
	{
		TapScreen(ToScreen(world, CameraFor(layer)));
	}

	static Camera CameraFor(int layer)
	{
		return Camera.allCameras.LastOrDefault(c => (c.cullingMask & (1 << layer)) != 0) ?? Camera.main;
	}

	/// <summary>A finger's tap, or with <paramref name="button"/> 1 a click of the right mouse button.</summary>
	public void TapScreen(Vector2 point, int button = 0)
	{
		EngineHost.MouseMove(point);
		if (button == 0)
		{
			EngineHost.TouchDown(point);
		}
		else
		{
			EngineHost.MouseDown(point, button);
		}
		EngineHost.Run(2);
		if (button == 0)
		{
			EngineHost.TouchUp(point);
		}
		else
		{
			EngineHost.MouseUp(point, button);
		}
		EngineHost.Run(3);
	}

	/// <summary>A finger down at <paramref name="from"/>, moved to <paramref name="to"/> over ten frames, then lifted.</summary>
	public void Drag(Vector2 from, Vector2 to)
	{
		EngineHost.MouseMove(from);
		EngineHost.TouchDown(from);
		EngineHost.Run(2);
		for (var i = 1; i <= 10; i++)
		{
			EngineHost.TouchMove(Vector2.Lerp(from, to, i / 10f));
			EngineHost.Run(1);
		}
		EngineHost.TouchUp(to);
		EngineHost.Run(3);
	}

	/// <summary>Presses and releases <paramref name="key"/>; "down" only presses it (held until "up"), "up" only releases it.</summary>
	public void Key(KeyCode key, string how = null)
	{
		if (how != "up")
		{
			EngineHost.KeyDown(key);
			EngineHost.Run(1);
		}
		if (how != "down")
		{
			EngineHost.KeyUp(key);
			EngineHost.Run(2);
		}
	}

	static bool OnScreen(Vector2 point)
	{
		return point.x >= 0f && point.x <= Screen.width && point.y >= 0f && point.y <= Screen.height;
	}

	/// <summary>Where an object stands on the screen, as seen by the camera that draws its layer.</summary>
	static Vector2 ScreenPoint(Transform t)
	{
		return ToScreen(t.position, CameraFor(t.gameObject.layer));
	}

	static Vector2 ToScreen(Vector3 world, Camera cam)
	{
		return cam != null ? (Vector2)cam.WorldToScreenPoint(world) : new Vector2(world.x, world.y);
	}

	static bool Named(GameObject go, string name)
	{
		return string.Equals(go.name, name, StringComparison.OrdinalIgnoreCase)
			|| PathOf(go.transform).EndsWith("/" + name, StringComparison.OrdinalIgnoreCase);
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	static IEnumerable<Transform> All()
	{
		var stack = new Stack<Transform>(EngineHost.GetRootObjects().Reverse().Where(g => g.activeSelf).Select(g => g.transform));
		while (stack.Count > 0)
		{
			var t = stack.Pop();
			yield return t;
			for (var i = t.childCount - 1; i >= 0; i--)
			{
				if (t.GetChild(i).gameObject.activeSelf)
				{
					stack.Push(t.GetChild(i));
				}
			}
		}
	}

	/// <summary>Buttons that would take a touch now: their tap point is on the screen, and a tap there goes to their touch layer.</summary>
	public static IEnumerable<PPButtonBase> Buttons()
	{
		foreach (var t in All())
		{
			foreach (var b in t.GetComponents<PPButtonBase>())
			{
				var controller = b is PPSpriteButton s ? s.OpacityController : b is PPButton p ? p.opacityController : null;
				if (b.enabled && b.IsEnabled && b.ShouldReceiveInput && (controller == null || controller.effectiveOpacity > 0f)
					&& TapPoint(b) is var at && OnScreen(at) && PPTouchManager.current.LayerAt(at) == b.TouchLayer)
				{
					yield return b;
				}
			}
		}
	}

	/// <summary>Texts on screen: path and text of every visible label.</summary>
	public static IEnumerable<KeyValuePair<string, string>> Texts()
	{
		return All().Where(t => TextOf(t) != null).Select(t => new KeyValuePair<string, string>(PathOf(t), TextOf(t)));
	}

	/// <summary>The text a visible label on <paramref name="t"/> shows, else null.</summary>
	static string TextOf(Transform t)
	{
		var renderer = t.GetComponent<Renderer>();
		if (renderer != null && !renderer.enabled)
		{
			return null;
		}
		var text = t.GetComponent<TextMesh>()?.text ?? t.GetComponent<PPTextLabel>()?.text ?? t.GetComponent<PPUnityTextLabel>()?.text;
		return string.IsNullOrEmpty(text) ? null : text;
	}

	public void Show()
	{
		output.WriteLine("scene: " + Application.loadedLevelName);
		foreach (var t in All())
		{
			var text = TextOf(t);
			if (text != null)
			{
				var at = ScreenPoint(t);
				output.WriteLine("  text " + PathOf(t) + " @" + Mathf.RoundToInt(at.x) + "," + Mathf.RoundToInt(at.y) + ": " + text.Replace("\n", "\\n"));
			}
		}
		output.WriteLine("  buttons: " + string.Join(", ", Buttons().Select(b => b.name)));
		if (EngineHost.GuiTexts.Count > 0)
		{
			output.WriteLine("  gui: " + string.Join(" | ", EngineHost.GuiTexts).Replace("\n", "\\n"));
		}
	}
}
