// Stand-in for the game engine (UnityEngine): particles, legacy animation, audio, GL, Gizmos and GUI as data holders.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Keeps its settings; Play/Stop flip isPlaying, and a finished system stays alive for startLifetime.</summary>
	public sealed class ParticleSystem : Component
	{
		[NonSerialized] bool m_Playing, m_Paused;
		[NonSerialized] double m_PlayStart = double.NegativeInfinity, m_StopTime = double.NegativeInfinity;

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startRotation { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float gravityModifier { get; set; }
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		public int maxParticles { get; set; } = 1000;
		public float playbackSpeed { get; set; } = 1f;
		public ParticleSystemSimulationSpace simulationSpace { get; set; }
		public int particleCount { get { return isPlaying ? Math.Min(maxParticles, (int)(emissionRate * startLifetime)) : 0; } }
		public float time { get { return m_Playing ? (float)(Engine.Time - m_PlayStart) : 0f; } set { m_PlayStart = Engine.Time - value; } }

		double EndTime { get { return m_Playing ? (loop ? double.PositiveInfinity : m_PlayStart + startDelay + duration) : m_StopTime; } }
		public bool isPlaying { get { return m_Playing && !m_Paused && Engine.Time < EndTime; } }
		public bool isPaused { get { return m_Paused; } }
		public bool isStopped { get { return !m_Playing || Engine.Time >= EndTime; } }

		internal override void EngineAwake() { if (playOnAwake) Play(false); }

		IEnumerable<ParticleSystem> Children(bool withChildren)
		{
			if (!withChildren) yield break;
			foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) if (!ReferenceEquals(ps, this)) yield return ps;
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			if (!m_Playing || isStopped) m_PlayStart = Engine.Time;
			m_Playing = true; m_Paused = false;
			foreach (var c in Children(withChildren)) c.Play(false);
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			if (m_Playing) m_StopTime = Math.Min(Engine.Time, EndTime);
			m_Playing = false; m_Paused = false;
			foreach (var c in Children(withChildren)) c.Stop(false);
		}
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { m_Paused = true; foreach (var c in Children(withChildren)) c.Pause(false); }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { if (!m_Playing) m_StopTime = double.NegativeInfinity; foreach (var c in Children(withChildren)) c.Clear(false); }
		public void Emit(int count) { if (!m_Playing) m_StopTime = Math.Max(m_StopTime, Engine.Time); }
		public void Simulate(float t) { }

		/// <summary>Emitting, or the last particles (startLifetime) not yet gone.</summary>
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			if (isPlaying || Engine.Time < EndTime + startLifetime) return true;
			foreach (var c in Children(withChildren)) if (c.IsAlive(false)) return true;
			return false;
		}
	}

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public float frameRate { get; set; } = 60f;
		public bool legacy { get; set; } = true;
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	/// <summary>Legacy animation: Play starts the clip (isPlaying until its length passes unless it loops); Stop ends it.</summary>
	public sealed class Animation : Behaviour, IEnumerable
	{
		[NonSerialized] double m_Start = double.NegativeInfinity;
		[NonSerialized] bool m_Playing;

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || clip == null) return false;
				return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || Engine.Time - m_Start < clip.length;
			}
		}
		public bool Play() { if (clip == null) return false; m_Playing = true; m_Start = Engine.Time; return true; }
		public bool Play(string animation) { return Play(); }
		public void Stop() { m_Playing = false; }
		public void Stop(string name) { m_Playing = false; }
		public bool IsPlaying(string name) { return isPlaying; }
		public IEnumerator GetEnumerator() { return new object[0].GetEnumerator(); }
		internal override void EngineEnable() { if (playAutomatically && !m_Playing) Play(); }
	}

	/// <summary>An audio clip is its length and sample data shape; nothing is heard.</summary>
	public sealed class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
		public bool isReadyToPlay { get { return true; } }
		public bool loadInBackground { get { return false; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return Create(name, lengthSamples, channels, frequency, stream);
		}
		public bool GetData(float[] data, int offsetSamples) { Array.Clear(data, 0, data.Length); return true; }
		public bool SetData(float[] data, int offsetSamples) { return true; }
		public bool LoadAudioData() { return true; }
		public bool UnloadAudioData() { return true; }
	}

	/// <summary>Plays in (real) time: isPlaying until the clip's length passes unless it loops.</summary>
	public sealed class AudioSource : Behaviour
	{
		[NonSerialized] double m_Start = double.NegativeInfinity, m_PausedAt = double.NaN;
		[NonSerialized] bool m_Playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool ignoreListenerVolume { get; set; }
		public bool ignoreListenerPause { get; set; }
		public int priority { get; set; } = 128;
		public float panStereo { get; set; }
		public float spatialBlend { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public bool bypassEffects { get; set; }
		public float time
		{
			get { return isPlaying ? (float)((Engine.RealTime - m_Start) * pitch) % Math.Max(clip.length, 1e-6f) : 0f; }
			set { m_Start = Engine.RealTime - value / Math.Max(pitch, 1e-6f); }
		}
		public bool isPlaying
		{
			get
			{
				if (!m_Playing || clip == null || !double.IsNaN(m_PausedAt)) return false;
				return loop || (Engine.RealTime - m_Start) * Math.Abs(pitch) < clip.length;
			}
		}

		internal override void EngineEnable() { if (playOnAwake && clip != null) Play(); }
		internal override void EngineDisable() { Stop(); }

		public void Play() { m_Playing = true; m_Start = Engine.RealTime; m_PausedAt = double.NaN; }
		public void Play(ulong delay) { Play(); m_Start += delay / 44100.0; }
		public void PlayDelayed(float delay) { Play(); m_Start += delay; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { m_Playing = false; m_PausedAt = double.NaN; }
		public void Pause() { if (m_Playing && double.IsNaN(m_PausedAt)) m_PausedAt = Engine.RealTime; }
		public void UnPause() { if (!double.IsNaN(m_PausedAt)) { m_Start += Engine.RealTime - m_PausedAt; m_PausedAt = double.NaN; } }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	/// <summary>Immediate-mode drawing: nothing is drawn.</summary>
	public static class GL
	{
		public const int TRIANGLES = 4, TRIANGLE_STRIP = 5, QUADS = 7, LINES = 1;
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void MultMatrix(Matrix4x4 m) { }
		public static void LoadOrtho() { }
		public static void LoadIdentity() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex3(float x, float y, float z) { }
		public static void Vertex(Vector3 v) { }
		public static void TexCoord2(float x, float y) { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}

	/// <summary>Editor gizmos: color and matrix are kept, nothing is drawn.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = UnityEngine.Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}

	/// <summary>Immediate-mode GUI: labels draw nothing, buttons are never pressed.</summary>
	public static class GUI
	{
		public static Color color { get; set; } = UnityEngine.Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }
		internal static readonly List<string> s_Texts = new List<string>();
		public static void Label(Rect position, string text) { s_Texts.Add(text); }
		/// <summary>True in the frame the mouse button is released over it (GUI rects count y from the top).</summary>
		public static bool Button(Rect position, string text)
		{
			s_Texts.Add(text);
			var m = Input.mousePosition;
			return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(m.x, Screen.height - m.y));
		}
		public static void Box(Rect position, string text) { }
		public static void DrawTexture(Rect position, Texture image) { }
	}
}
