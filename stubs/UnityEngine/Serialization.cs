// Stand-in for the game engine (UnityEngine): Instantiate by the engine's serialization rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Which fields the engine serializes (public or [SerializeField], not [NonSerialized]/static/const/readonly,
	/// of a serializable type) and how a value is copied into a clone (references into the cloned hierarchy remapped).
	/// </summary>
	internal static class Serialization
	{
		/// <summary>
		/// Custom serializable classes stop nesting at depth 7 here; beyond that a value type gets
		/// a default instance and a class gets null. Unity's serializer stops at 10 levels.
		/// </summary>
		const int MaxDepth = 7;
		const BindingFlags AnyInstance = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<(Type, Type), List<FieldInfo>> s_Fields = new Dictionary<(Type, Type), List<FieldInfo>>();

		internal static List<FieldInfo> SerializedFields(Type type, Type stopAt)
		{
			if (s_Fields.TryGetValue((type, stopAt), out var list)) return list;
			list = new List<FieldInfo>();
			var chain = new List<Type>();
			for (var t = type; t != null && t != stopAt && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
			foreach (var t in chain)
				foreach (var f in t.GetFields(AnyInstance))
				{
					if (f.IsInitOnly || f.IsLiteral || ((int)f.Attributes & 0x80) != 0) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (!IsSerializable(f.FieldType, true)) continue;
					list.Add(f);
				}
			s_Fields[(type, stopAt)] = list;
			return list;
		}

		static bool IsLeaf(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && t.Assembly == typeof(Object).Assembly);
		}

		internal static bool IsCustom(Type t)
		{
			if (t.IsAbstract || t.IsInterface || t.IsPointer || t.IsArray || t.IsGenericTypeDefinition) return false;
			if (typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t)) return false;
			if (t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.", StringComparison.Ordinal))) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static bool IsSerializable(Type t, bool allowCollection)
		{
			if (IsLeaf(t) || IsCustom(t)) return true;
			if (!allowCollection) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
			if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0], false);
			return false;
		}

		static object NewInstance(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true)
				: RuntimeHelpers.GetUninitializedObject(t);
		}

		/// <summary>As the engine does for a new component: null serialized arrays/lists become empty, null
		/// [Serializable] class fields get new instances.</summary>
		internal static void FillDefaults(object obj, Type type, Type stopAt, int depth)
		{
			foreach (var f in SerializedFields(type, stopAt))
			{
				Type ft = f.FieldType;
				object v = f.GetValue(obj);
				if (ft.IsArray) { if (v == null) f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0)); }
				else if (IsList(ft)) { if (v == null) f.SetValue(obj, Activator.CreateInstance(ft)); }
				else if (IsCustom(ft) && depth < MaxDepth)
				{
					if (v == null) v = NewInstance(ft);
					FillDefaults(v, ft, null, depth + 1);
					f.SetValue(obj, v);
				}
			}
		}

		/// <summary>Copies the serialized fields of src into dst (both of type type).</summary>
		internal static void CopyFields(object src, object dst, Type type, Type stopAt, Dictionary<Object, Object> map, int depth)
		{
			foreach (var f in SerializedFields(type, stopAt))
				f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
		}

		static object CopyValue(object v, Type t, Dictionary<Object, Object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(t)) return MapRef(v as Object, map);
			if (t == typeof(string)) return v ?? "";
			if (IsLeaf(t)) return v;
			if (t.IsArray)
			{
				var elem = t.GetElementType();
				var src = v as Array;
				var a = Array.CreateInstance(elem, src == null ? 0 : src.Length);
				for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(src.GetValue(i), elem, map, depth + 1), i);
				return a;
			}
			if (IsList(t))
			{
				var elem = t.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(t);
				if (v is IList src) foreach (var x in src) list.Add(CopyValue(x, elem, map, depth + 1));
				return list;
			}
			if (IsCustom(t))
			{
				if (depth >= MaxDepth) return t.IsValueType ? Activator.CreateInstance(t) : null;
				var inst = NewInstance(t);
				if (v != null) CopyFields(v, inst, t, null, map, depth + 1);
				else FillDefaults(inst, t, null, depth + 1);
				return inst;
			}
			return v;
		}

		internal static Object MapRef(Object o, Dictionary<Object, Object> map)
		{
			if ((object)o != null && map != null && map.TryGetValue(o, out var mapped)) return mapped;
			return o;
		}

		/// <summary>Engine (stand-in) components: every field below Component (not runtime state marked [NonSerialized]) is copied, references remapped.</summary>
		internal static void CopyEngineFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (var t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(AnyInstance))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					object v = f.GetValue(src);
					if (v is Object o) v = MapRef(o, map);
					else if (v is Array arr)
					{
						var copy = (Array)arr.Clone();
						for (int i = 0; i < copy.Length; i++) if (copy.GetValue(i) is Object e) copy.SetValue(MapRef(e, map), i);
						v = copy;
					}
					f.SetValue(dst, v);
				}
		}
	}

	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if ((object)original == null || original.m_Destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.m_GameObject;
			if ((object)srcRoot == null) return CloneObject(original);

			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(srcRoot, null, map, pairs);
			root.name = srcRoot.name + "(Clone)";

			Transform rt = root.m_Transform;
			if (position.HasValue) rt.position = position.Value;
			if (rotation.HasValue) rt.rotation = rotation.Value;

			foreach (var p in pairs)
			{
				Component s = p.Key, d = p.Value;
				if (s.GetType().Assembly == typeof(Engine).Assembly) Serialization.CopyEngineFields(s, d, map);
				else
				{
					Serialization.CopyFields(s, d, s.GetType(), typeof(MonoBehaviour), map, 0);
					if (s is Behaviour sb) ((Behaviour)d).m_Enabled = sb.m_Enabled;
				}
			}

			foreach (var p in pairs)
			{
				Component c = p.Value;
				if (!c.m_Destroyed && Engine.IsLive(c.m_GameObject)) Engine.Activate(c);
			}
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name);
			go.m_Active = src.m_Active;
			go.layer = src.layer;
			go.tag = src.tag;
			go.hideFlags = src.hideFlags;
			Transform st = src.m_Transform, t = go.m_Transform;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			if ((object)parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			map[src] = go;
			map[st] = t;
			foreach (var c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var copy = Engine.CreateComponent(go, c.GetType(), false);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (var child in st.m_Children.ToArray()) CloneTree(child.m_GameObject, t, map, pairs);
			return go;
		}

		/// <summary>Clones a non-GameObject object: scripts by serialization, engine data objects field by field.</summary>
		static Object CloneObject(Object original)
		{
			Object copy;
			if (original is ScriptableObject && original.GetType().Assembly != typeof(Engine).Assembly)
			{
				copy = (Object)Engine.Construct(original.GetType());
				Serialization.CopyFields(original, copy, original.GetType(), typeof(ScriptableObject), null, 0);
				copy.name = original.name + "(Clone)";
				Engine.ScriptableCreated((ScriptableObject)copy);
				return copy;
			}
			copy = original.ShallowCopy();
			typeof(Object).GetField("m_InstanceID", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, Engine.NextInstanceId());
			if (copy is IDeepCopy d) d.DeepCopy();
			copy.name = original.name + "(Clone)";
			return copy;
		}
	}

	/// <summary>Engine data objects whose collections must not be shared with their clone.</summary>
	internal interface IDeepCopy { void DeepCopy(); }
}
