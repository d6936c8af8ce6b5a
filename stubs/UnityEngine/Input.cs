// Stand-in for the game engine (UnityEngine): Input (keys, mouse, touches) set by the host for the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>
	/// State for the current frame. The host queues changes (EngineHost.KeyDown, TouchDown, ...); each frame applies
	/// the queued changes in order, at most one per key, mouse button or finger, so GetKeyDown/GetMouseButtonUp and a
	/// touch's Began/Ended phases last exactly one frame.
	/// </summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
		static readonly bool[] s_MouseHeld = new bool[3], s_MouseUp = new bool[3];
		static readonly List<Touch> s_Touches = new List<Touch>();
		static Vector3 s_MousePosition;
		static readonly List<KeyValuePair<string, Action>> s_Queue = new List<KeyValuePair<string, Action>>();

		public static bool simulateMouseWithTouches { get; set; } = true;

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && s_MouseHeld[button]; }
		public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && s_MouseUp[button]; }

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

		/// <summary>"Horizontal" as the engine's default input settings have it: right arrow or D +1, left arrow or A -1 while held.</summary>
		public static float GetAxis(string axisName)
		{
			if (axisName != "Horizontal") return 0f;
			return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
		}

		public static Touch[] touches { get { return s_Touches.ToArray(); } }

		// ---- host side ----
		internal static void Enqueue(string channel, Action change) { s_Queue.Add(new KeyValuePair<string, Action>(channel, change)); }

		internal static void KeyDown(KeyCode k) { Enqueue("key" + (int)k, () => { s_Held.Add(k); s_Down.Add(k); }); }
		internal static void KeyUp(KeyCode k) { Enqueue("key" + (int)k, () => { s_Held.Remove(k); s_Up.Add(k); }); }
		internal static void MouseMove(Vector2 p) { Enqueue("mousepos", () => s_MousePosition = p); }
		internal static void MouseDown(Vector2 p, int b)
		{
			Enqueue("mouse" + b, () => { s_MousePosition = p; s_MouseHeld[b] = true; });
		}
		internal static void MouseUp(Vector2 p, int b)
		{
			Enqueue("mouse" + b, () => { s_MousePosition = p; s_MouseHeld[b] = false; s_MouseUp[b] = true; });
		}
		internal static void TouchChange(int finger, Vector2 p, TouchPhase phase)
		{
			Enqueue("touch" + finger, () =>
			{
				int i = s_Touches.FindIndex(t => t.fingerId == finger);
				if (finger == 0 && simulateMouseWithTouches) // the first finger also drives the mouse, as on a touch device
				{
					s_MousePosition = p;
					bool held = phase != TouchPhase.Ended && phase != TouchPhase.Canceled;
					s_MouseUp[0] = !held && s_MouseHeld[0];
					s_MouseHeld[0] = held;
				}
				if (phase == TouchPhase.Began)
				{
					var t = new Touch { fingerId = finger, position = p, phase = TouchPhase.Began };
					if (i >= 0) s_Touches[i] = t; else s_Touches.Add(t);
					return;
				}
				if (i < 0) return;
				var cur = s_Touches[i];
				cur.position = p;
				cur.phase = phase;
				s_Touches[i] = cur;
			});
		}

		internal static void BeginFrame()
		{
			var used = new HashSet<string>();
			int n = 0;
			while (n < s_Queue.Count && used.Add(s_Queue[n].Key)) { s_Queue[n].Value(); n++; }
			s_Queue.RemoveRange(0, n);
		}

		internal static void EndFrame()
		{
			s_Down.Clear(); s_Up.Clear();
			Array.Clear(s_MouseUp, 0, 3);
			s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < s_Touches.Count; i++)
			{
				var t = s_Touches[i];
				t.phase = TouchPhase.Stationary;
				s_Touches[i] = t;
			}
		}

		internal static void Clear()
		{
			s_Queue.Clear(); s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_Touches.Clear();
			Array.Clear(s_MouseHeld, 0, 3); Array.Clear(s_MouseUp, 0, 3);
			s_MousePosition = Vector3.zero;
		}
	}
}
