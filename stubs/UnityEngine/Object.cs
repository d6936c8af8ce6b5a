// Stand-in for the game engine (UnityEngine): Object (fake null, Destroy, Instantiate, Find) and ScriptableObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal readonly int m_InstanceID;
		internal bool m_Destroyed;
		string m_Name = "";

		public Object() { m_InstanceID = Engine.NextInstanceId(); }

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }

		public HideFlags hideFlags { get; set; }

		static bool CompareBaseObjects(Object lhs, Object rhs)
		{
			bool lnull = (object)lhs == null, rnull = (object)rhs == null;
			if (lnull && rnull) return true;
			if (rnull) return lhs.m_Destroyed;
			if (lnull) return rhs.m_Destroyed;
			return ReferenceEquals(lhs, rhs);
		}

		public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
		public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
		public static implicit operator bool(Object exists) { return !CompareBaseObjects(exists, null); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return CompareBaseObjects(this, (Object)other);
		}
		public override int GetHashCode() { return m_InstanceID; }
		public override string ToString() { return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

		// ---- destruction ----
		/// <summary>Destroys at the end of the current frame.</summary>
		public static void Destroy(Object obj) { Engine.Destroy(obj, false); }
		public static void DestroyImmediate(Object obj) { Engine.Destroy(obj, true); }

		/// <summary>Keeps the object's GameObject across scene loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Any GameObject is marked, child or root, and a target that is neither a GameObject
			// nor a Component is ignored; Unity keeps only root GameObjects and logs a warning for
			// a child.
			if ((object)go != null) go.m_Keep = true;
		}

		// ---- instantiation ----
		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

		// ---- lookups (scene objects only: active, not assets) ----
		public static Object FindObjectOfType(Type type)
		{
			foreach (var o in Engine.FindObjects(type)) return o;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) { return new List<Object>(Engine.FindObjects(type)).ToArray(); }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (var o in Engine.FindObjects(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}
	}

	public class ScriptableObject : Object
	{
		public ScriptableObject() { }

		/// <summary>Creates the object, fills its serialized collections, then runs its Awake and OnEnable.</summary>
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			var so = (T)Engine.Construct(typeof(T));
			Serialization.FillDefaults(so, typeof(T), typeof(ScriptableObject), 0);
			Engine.ScriptableCreated(so);
			return so;
		}
	}
}
