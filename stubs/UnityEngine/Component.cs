// Stand-in for the game engine (UnityEngine): Component, Behaviour and MonoBehaviour (coroutines, Invoke).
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
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public bool CompareTag(string tag) { return gameObject.tag == tag; }

		// Old shortcut properties.
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		// Lifecycle hooks the engine calls; MonoBehaviour maps them to the script's message methods.
		internal virtual void EngineAwake() { }
		internal virtual void EngineEnable() { }
		internal virtual void EngineDisable() { }
		internal virtual void EngineDestroy() { }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { gameObject.GetComponents(results); }
		public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { gameObject.GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { gameObject.GetComponentsInChildren(includeInactive, results); }
		public Component[] GetComponentsInChildren(Type type) { return gameObject.GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return gameObject.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
		public T GetComponentInParent<T>(bool includeInactive) { return gameObject.GetComponentInParent<T>(includeInactive); }
		public Component GetComponentInParent(Type type) { return gameObject.GetComponentInParent(type); }
		public T[] GetComponentsInParent<T>() { return gameObject.GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return gameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName) { gameObject.SendMessageUpwards(methodName); }
		public void SendMessageUpwards(string methodName, object value) { gameObject.SendMessageUpwards(methodName, value); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { gameObject.SendMessageUpwards(methodName, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { gameObject.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName) { gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { gameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, parameter, options); }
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

		public bool isActiveAndEnabled { get { return m_EnabledInEngine; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
		internal bool m_Started;

		public bool useGUILayout { get; set; } = true;

		internal override void EngineAwake() { Engine.CallMessage(this, "Awake"); }
		internal override void EngineEnable() { Engine.CallMessage(this, "OnEnable"); }
		internal override void EngineDisable() { Engine.CallMessage(this, "OnDisable"); }
		internal override void EngineDestroy() { Engine.CallMessage(this, "OnDestroy"); }

		public static void print(object message) { Debug.Log(message); }

		// ---- coroutines ----
		/// <summary>Runs the routine to its first yield now; it resumes once per frame after Update.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutineNamed(routine, null); }
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutineNamed(routine, null); }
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
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var co in m_Coroutines.ToArray()) if (co.m_Root == routine) co.Stop();
		}
		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.m_Owner == this) routine.Stop();
		}
		public void StopAllCoroutines()
		{
			foreach (var co in m_Coroutines.ToArray()) co.Stop();
		}

		// ---- Invoke ----
		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
		public bool IsInvoking() { return Engine.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }
	}

	public class YieldInstruction { }

	/// <summary>Waits the given scaled time (at least one frame).</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	/// <summary>Resumes at the end of the frame, after LateUpdate.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>A yield instruction that waits while keepWaiting is true (run as a nested routine).</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_End;
		public WaitForSecondsRealtime(float time) { m_End = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_End; } }
	}

	/// <summary>A running coroutine; yield it to wait until it ends.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Root;
		internal readonly string m_MethodName;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Finished;
		internal object m_WaitFor;
		internal double m_ResumeTime;
		internal int m_ReadyFrame;
		List<Coroutine> m_Waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner; m_Root = routine; m_MethodName = methodName;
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
