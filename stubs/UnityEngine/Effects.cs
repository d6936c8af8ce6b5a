// Stand-in for the game engine (UnityEngine): particles, legacy animation, audio, GL, Gizmos and GUI as data holders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A sound asset; there are no samples here.</summary>
	public sealed class AudioClip : Object
	{
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name };
		}
	}

	/// <summary>Plays on no device: it keeps its clip, loop and volume.</summary>
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;

		public void Play() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	/// <summary>Keeps its settings; Play/Stop flip isPlaying, and a finished system stays alive for startLifetime.</summary>
	public sealed class ParticleSystem : Component
	{
		[NonSerialized] bool m_Playing;
		[NonSerialized] double m_PlayStart = double.NegativeInfinity, m_StopTime = double.NegativeInfinity;

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float emissionRate { get; set; } = 10f;

		double EndTime { get { return m_Playing ? (loop ? double.PositiveInfinity : m_PlayStart + duration) : m_StopTime; } }
		public bool isPlaying { get { return m_Playing && Engine.Time < EndTime; } }

		internal override void EngineAwake() { Play(false); }

		IEnumerable<ParticleSystem> Children(bool withChildren)
		{
			if (!withChildren) yield break;
			foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) if (!ReferenceEquals(ps, this)) yield return ps;
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			if (!isPlaying) m_PlayStart = Engine.Time;
			m_Playing = true;
			foreach (var c in Children(withChildren)) c.Play(false);
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			if (m_Playing) m_StopTime = Math.Min(Engine.Time, EndTime);
			m_Playing = false;
			foreach (var c in Children(withChildren)) c.Stop(false);
		}
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { if (!m_Playing) m_StopTime = double.NegativeInfinity; foreach (var c in Children(withChildren)) c.Clear(false); }

		/// <summary>Emitting, or the last particles (startLifetime) not yet gone.</summary>
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			if (isPlaying || Engine.Time < EndTime + startLifetime) return true;
			foreach (var c in Children(withChildren)) if (c.IsAlive(false)) return true;
			return false;
		}
	}

	public sealed class AnimationClip : Object { }

	/// <summary>Legacy animation: Play marks the clip as playing (at enable with playAutomatically); Stop ends it.</summary>
	public sealed class Animation : Behaviour
	{
		[NonSerialized] bool m_Playing;

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;

		public bool Play() { if (clip == null) return false; m_Playing = true; return true; }
		public void Stop() { m_Playing = false; }
		internal override void EngineEnable() { if (playAutomatically && !m_Playing) Play(); }
	}

	/// <summary>Immediate-mode drawing: nothing is drawn.</summary>
	public static class GL
	{
		public const int TRIANGLE_STRIP = 5;
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void MultMatrix(Matrix4x4 m) { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex3(float x, float y, float z) { }
	}

	/// <summary>Editor gizmos: color and matrix are kept, nothing is drawn.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = UnityEngine.Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	/// <summary>Immediate-mode GUI: labels and buttons record their texts; nothing is drawn.</summary>
	public static class GUI
	{
		internal static readonly List<string> s_Texts = new List<string>();
		public static void Label(Rect position, string text) { s_Texts.Add(text); }
		/// <summary>True in the frame the mouse button is released over it (GUI rects count y from the top).</summary>
		public static bool Button(Rect position, string text)
		{
			s_Texts.Add(text);
			var m = Input.mousePosition;
			return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(m.x, Screen.height - m.y));
		}
	}
}
