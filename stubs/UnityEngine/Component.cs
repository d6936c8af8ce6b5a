// Stand-in for the game engine (UnityEngine): Component, Behaviour and MonoBehaviour (coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_Awoken;
		internal bool m_EnabledInEngine;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return (object)m_GameObject == null ? null : m_GameObject.m_Transform; } }
		internal override string GetName() { return (object)m_GameObject == null ? "" : m_GameObject.name; }
		internal override void SetName(string value) { if ((object)m_GameObject != null) m_GameObject.name = value; }

		// Old shortcut properties.
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		// Lifecycle hooks the engine calls; MonoBehaviour maps them to the script's message methods.
		internal virtual void EngineAwake() { }
		internal virtual void EngineEnable() { }
		internal virtual void EngineDisable() { }
		internal virtual void EngineDestroy() { }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>()
		{
			foreach (var go in Engine.Descendants(gameObject, false))
				foreach (var c in go.m_Components) if (c is T t) return t;
			return default(T);
		}
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { gameObject.SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { gameObject.SendMessageUpwards(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		/// <summary>Enabling runs OnEnable (and Awake first if due), disabling runs OnDisable; coroutines keep running.</summary>
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (value) { if (Engine.IsLive(m_GameObject)) Engine.Activate(this); }
				else if (m_EnabledInEngine) { m_EnabledInEngine = false; EngineDisable(); }
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
		internal bool m_Started;

		internal override void EngineAwake() { Engine.CallMessage(this, "Awake"); }
		internal override void EngineEnable() { Engine.CallMessage(this, "OnEnable"); }
		internal override void EngineDisable() { Engine.CallMessage(this, "OnDisable"); }
		internal override void EngineDestroy() { Engine.CallMessage(this, "OnDestroy"); }

		// ---- coroutines ----
		/// <summary>Runs the routine to its first yield now; it resumes once per frame after Update.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutineNamed(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		/// <summary>Starts a coroutine by method name (any visibility, 0 or 1 parameter); a void method is just called.</summary>
		public Coroutine StartCoroutine(string methodName, object value)
		{
			if (!CanStartCoroutine(methodName)) return null;
			MethodInfo m = Engine.FindMethod(GetType(), methodName, value, true);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object result = Engine.Invoke(this, m, value);
			return result is IEnumerator e ? StartCoroutineNamed(e, methodName) : null;
		}

		internal Coroutine StartCoroutineNamed(IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!CanStartCoroutine(methodName ?? routine.GetType().Name)) return null;
			var co = new Coroutine(this, routine, methodName);
			m_Coroutines.Add(co);
			Engine.Coroutines.Add(co);
			co.Advance();
			return co;
		}

		bool CanStartCoroutine(string what)
		{
			if (m_Destroyed) return false;
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive! (" + what + ")");
				return false;
			}
			return true;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (var co in m_Coroutines.ToArray()) if (co.m_MethodName == methodName) co.Stop();
		}
		public void StopAllCoroutines()
		{
			foreach (var co in m_Coroutines.ToArray()) co.Stop();
		}
	}

	public class YieldInstruction { }

	/// <summary>Waits the given game time (at least one frame).</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	/// <summary>Resumes at the end of the frame, after LateUpdate.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A running coroutine; yield it to wait until it ends.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly string m_MethodName;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Finished;
		internal object m_WaitFor;
		internal double m_ResumeTime;
		internal int m_ReadyFrame;
		List<Coroutine> m_Waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner; m_MethodName = methodName;
			m_Stack.Push(routine);
		}

		internal void Stop()
		{
			m_Finished = true;
			m_Owner.m_Coroutines.Remove(this);
		}

		internal bool Ready
		{
			get
			{
				if (Time.frameCount < m_ReadyFrame) return false;
				switch (m_WaitFor)
				{
					// Game time here grows by a fixed step each frame, so a wait lasts a set
					// number of frames; in Unity it follows the real frame durations, scaled by
					// timeScale.
					case WaitForSeconds _: return Engine.Time + 1e-6 >= m_ResumeTime;
					case Coroutine c: return c.m_Finished;
					case WWW w: return w.isDone;
					default: return true;
				}
			}
		}

		/// <summary>Runs the routine (and nested routines) until it yields something to wait for, or ends.</summary>
		internal void Advance()
		{
			m_WaitFor = null;
			while (!m_Finished)
			{
				IEnumerator top = m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (m_Finished) return;
				if (!more)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0) { Stop(); ResumeWaiters(); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
				m_WaitFor = y;
				m_ReadyFrame = y is WaitForEndOfFrame ? Time.frameCount : Time.frameCount + 1;
				if (y is WaitForSeconds w) m_ResumeTime = Engine.Time + w.m_Seconds;
				if (y is Coroutine c && !c.m_Finished) (c.m_Waiters ?? (c.m_Waiters = new List<Coroutine>())).Add(this);
				return;
			}
		}

		/// <summary>Coroutines waiting on this one continue as soon as it ends.</summary>
		void ResumeWaiters()
		{
			if (m_Waiters == null) return;
			var waiters = m_Waiters;
			m_Waiters = null;
			foreach (var w in waiters)
				if (!w.m_Finished && ReferenceEquals(w.m_WaitFor, this) && !w.m_Owner.m_Destroyed && Time.frameCount >= w.m_ReadyFrame) w.Advance();
		}
	}
}
