// The start's stand-in for screen and touch: text commands tap buttons, objects or screen points, press keys
// and let time pass; `show` prints the scene's texts and the buttons that take input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public partial class GameHost
{
	public const string Help = "commands: tap <name> [n] | tap <x> <y> | key <KeyCode> | wait [seconds] | frames <n> | show | quit";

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
			if (words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
				&& float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
			{
				TapScreen(new Vector2(x, y));
			}
			else if (words.Length >= 2 && !Tap(words[1], words.Length > 2 ? int.Parse(words[2]) : 1))
			{
				output.WriteLine("nothing to tap named " + words[1]);
			}
			break;
		case "key":
			Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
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
	/// a button taking input at the centre of its touch area, else any active object at its position.</summary>
	public bool Tap(string name, int n = 1)
	{
		var button = Buttons().Where(b => Named(b.gameObject, name)).Skip(n - 1).FirstOrDefault();
		if (button != null)
		{
			var area = button.TouchArea;
			var scale = button.transform.lossyScale;
			var world = button.transform.position + new Vector3(area.center.x * scale.x, area.center.y * scale.y, 0f);
			TapScreen(ToScreen(world, button.TouchLayer.camera));
			return true;
		}
		var target = All().Where(t => Named(t.gameObject, name)).Skip(n - 1).FirstOrDefault();
		if (target == null)
		{
			return false;
		}
		TapWorld(target.position, target.gameObject.layer);
		return true;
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

	public void TapScreen(Vector2 point)
	{
		EngineHost.MouseMove(point);
		EngineHost.TouchDown(point);
		EngineHost.Run(2);
		EngineHost.TouchUp(point);
		EngineHost.Run(3);
	}

	public void Key(KeyCode key)
	{
		EngineHost.KeyDown(key);
		EngineHost.Run(1);
		EngineHost.KeyUp(key);
		EngineHost.Run(2);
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

	/// <summary>Buttons that would take a touch now.</summary>
	public static IEnumerable<PPButtonBase> Buttons()
	{
		foreach (var t in All())
		{
			foreach (var b in t.GetComponents<PPButtonBase>())
			{
				var controller = b is PPSpriteButton s ? s.OpacityController : b is PPButton p ? p.opacityController : null;
				if (b.enabled && b.IsEnabled && b.ShouldReceiveInput && (controller == null || controller.effectiveOpacity > 0f))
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
				var at = ToScreen(t.position, CameraFor(t.gameObject.layer));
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
