// Stand-in for the game engine (UnityEngine): GameObject (components, activation, lookups, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal readonly Transform m_Transform;
		internal bool m_Active = true;
		internal bool m_IsAsset;
		internal bool m_Keep;
		string m_Name;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			m_Name = name ?? "";
			m_IsAsset = Engine.InAssetScope;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.Register(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var t in components) AddComponent(t);
		}

		internal override string GetName() { return m_Name; }
		internal override void SetName(string value) { m_Name = value ?? ""; }

		public Transform transform { get { return m_Transform; } }
		/// <summary>
		/// Any int is stored here, while Unity logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is stored here, while Unity throws when the tag is not defined in its tag
		/// settings.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed) return false;
				for (var t = m_Transform; (object)t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_Active) return false;
				return true;
			}
		}

		/// <summary>Activation runs Awake/OnEnable (first activation) or OnDisable below this object and stops coroutines on deactivation.</summary>
		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			bool was = activeInHierarchy;
			m_Active = value;
			bool now = activeInHierarchy;
			if (was != now) Engine.HierarchyActiveChanged(this, now);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }

		public T GetComponent<T>()
		{
			foreach (var c in m_Components) if (c is T t) return t;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			var l = new List<T>();
			foreach (var c in m_Components) if (c is T t) l.Add(t);
			return l.ToArray();
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var l = new List<T>();
			foreach (var go in Engine.Descendants(this, includeInactive))
				foreach (var c in go.m_Components) if (c is T t) l.Add(t);
			return l.ToArray();
		}

		// ---- messages (to every MonoBehaviour, enabled or not, of active objects) ----
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool got = Engine.SendMessageTo(this, methodName, value);
			Engine.CheckReceiver(got, methodName, options);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool got = false;
			for (var t = m_Transform; (object)t != null; t = t.m_Parent)
				got |= Engine.SendMessageTo(t.m_GameObject, methodName, value);
			Engine.CheckReceiver(got, methodName, options);
		}

		// ---- static lookups (active scene objects) ----
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (var go in Engine.SceneGameObjects())
				{
					if ((object)go.m_Transform.m_Parent != null || go.name != first) continue;
					if (slash < 0) return go;
					var t = go.m_Transform.Find(path.Substring(slash + 1));
					if ((object)t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (var go in Engine.SceneGameObjects())
				if (go.name == name) return go;
			return null;
		}
	}
}
