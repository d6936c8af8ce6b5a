// Stand-in for the game engine (UnityEngine): the runtime behind the object model (lifecycle messages,
// activation, destruction, frame loop, scenes). Internal; the host drives it through EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	internal static class Engine
	{
		static int s_NextId;
		internal static readonly List<GameObject> GameObjects = new List<GameObject>();
		internal static readonly List<Component> Components = new List<Component>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		internal static readonly List<Object> PendingDestroy = new List<Object>();
		internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
		internal static readonly List<string> SceneOrder = new List<string>();
		internal static string PendingScene;
		internal static int LoadingDepth, AssetDepth;

		// time (double for exact accumulation; Time exposes floats)
		internal static double Time, RealTime;
		internal static int FrameCount;
		/// <summary>
		/// Each Step adds this fixed step to both game time and real time, unlike Unity, where both
		/// follow the real clock.
		/// </summary>
		internal static float FrameStep = 1f / 30f;

		internal static int NextInstanceId() { return ++s_NextId; }
		internal static bool InAssetScope { get { return AssetDepth > 0; } }

		internal static void Register(GameObject go) { GameObjects.Add(go); }

		/// <summary>True when messages are due for objects on go: alive scene object, active, not inside a scene build.</summary>
		internal static bool IsLive(GameObject go)
		{
			// Because of the LoadingDepth check, Awake and OnEnable wait until the scene build
			// ends, when EndLoading flushes them; Unity runs Awake as soon as a component is added
			// to an active object.
			return (object)go != null && !go.m_Destroyed && !go.m_IsAsset && LoadingDepth == 0 && go.activeInHierarchy;
		}

		// ---------------------------------------------------------------- construction
		internal static object Construct(Type type)
		{
			try { return Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go.m_Destroyed) { Debug.LogError("Can't add component to a destroyed GameObject"); return null; }
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1 })
					if (req != null && !req.IsAbstract && go.GetComponent(req) == null) AddComponent(go, req);
			var c = CreateComponent(go, type, true);
			if (IsLive(go)) Activate(c);
			return c;
		}

		internal static Component CreateComponent(GameObject go, Type type, bool fillDefaults)
		{
			var c = (Component)Construct(type);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			Components.Add(c);
			if (fillDefaults && type.Assembly != typeof(Engine).Assembly)
				Serialization.FillDefaults(c, type, typeof(MonoBehaviour), 0);
			return c;
		}

		internal static void ScriptableCreated(ScriptableObject so)
		{
			CallMessage(so, "Awake");
			CallMessage(so, "OnEnable");
		}

		// ---------------------------------------------------------------- activation
		/// <summary>Awake once, then OnEnable when the behaviour is enabled; caller checks IsLive.</summary>
		internal static void Activate(Component c)
		{
			if (!c.m_Awoken)
			{
				c.m_Awoken = true;
				c.EngineAwake();
			}
			if (c.m_Destroyed || !IsLive(c.m_GameObject)) return;
			if (c is Behaviour b && b.m_Enabled && !b.m_EnabledInEngine)
			{
				b.m_EnabledInEngine = true;
				b.EngineEnable();
			}
		}

		internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
		{
			if (nowActive)
			{
				if (!IsLive(go)) return;
				foreach (var node in Descendants(go, false))
					foreach (var c in node.m_Components.ToArray())
						if (!c.m_Destroyed && IsLive(node)) Activate(c);
			}
			else
			{
				var nodes = new List<GameObject>();
				Collect(go, nodes, true);
				foreach (var node in nodes)
					foreach (var c in node.m_Components.ToArray())
						Deactivate(c);
			}
		}

		static void Deactivate(Component c)
		{
			if (c is Behaviour b && b.m_EnabledInEngine)
			{
				b.m_EnabledInEngine = false;
				b.EngineDisable();
			}
			if (c is MonoBehaviour mb) mb.StopAllCoroutines();
		}

		/// <summary>Runs due Awake/OnEnable for every live component, in creation order (end of a scene build).</summary>
		internal static void Flush()
		{
			foreach (var c in Components.ToArray())
				if (!c.m_Destroyed && IsLive(c.m_GameObject)) Activate(c);
		}

		internal static void BeginLoading() { LoadingDepth++; }
		internal static void EndLoading() { if (--LoadingDepth == 0) Flush(); }

		// ---------------------------------------------------------------- hierarchy helpers
		/// <summary>go and its descendants, pre-order; without includeInactive only those active in the hierarchy.</summary>
		internal static List<GameObject> Descendants(GameObject go, bool includeInactive)
		{
			var list = new List<GameObject>();
			if (includeInactive) CollectAll(go, list);
			else if (go.activeInHierarchy) Collect(go, list, false);
			return list;
		}

		static void Collect(GameObject go, List<GameObject> list, bool rootAlways)
		{
			if (!rootAlways && !go.m_Active) return;
			list.Add(go);
			foreach (var child in go.m_Transform.m_Children) Collect(child.m_GameObject, list, false);
		}

		internal static void CollectAll(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (var child in go.m_Transform.m_Children) CollectAll(child.m_GameObject, list);
		}

		/// <summary>Scene objects (not assets) active in the hierarchy, in creation order.</summary>
		internal static List<GameObject> SceneGameObjects()
		{
			var list = new List<GameObject>();
			foreach (var go in GameObjects)
				if (!go.m_Destroyed && !go.m_IsAsset && go.activeInHierarchy) list.Add(go);
			return list;
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			if (type == typeof(GameObject)) { foreach (var go in SceneGameObjects()) yield return go; yield break; }
			foreach (var go in SceneGameObjects())
				foreach (var c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
		}

		// ---------------------------------------------------------------- destruction
		internal static void Destroy(Object obj, bool immediate)
		{
			if ((object)obj == null || obj.m_Destroyed) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			GameObject owner = obj as GameObject ?? (obj as Component)?.m_GameObject;
			if ((object)owner != null && owner.m_IsAsset && !InAssetScope)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			if (immediate) DestroyNow(obj);
			else if (!PendingDestroy.Exists(o => ReferenceEquals(o, obj))) PendingDestroy.Add(obj);
		}

		internal static void ProcessDestroys()
		{
			while (PendingDestroy.Count > 0)
			{
				var batch = PendingDestroy.ToArray();
				PendingDestroy.Clear();
				foreach (var o in batch) DestroyNow(o);
			}
		}

		/// <summary>OnDisable, then OnDestroy (for awoken scripts), then the objects read as null.</summary>
		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o.m_Destroyed) return;
			switch (o)
			{
				case GameObject go:
				{
					var nodes = new List<GameObject>();
					CollectAll(go, nodes);
					foreach (var node in nodes)
						foreach (var c in node.m_Components.ToArray())
							if (c is Behaviour b && b.m_EnabledInEngine) { b.m_EnabledInEngine = false; b.EngineDisable(); }
					foreach (var node in nodes)
						foreach (var c in node.m_Components.ToArray())
							if (c.m_Awoken && !c.m_Destroyed) c.EngineDestroy();
					foreach (var node in nodes)
					{
						foreach (var c in node.m_Components) KillComponent(c);
						node.m_Destroyed = true;
					}
					var t = go.m_Transform;
					if ((object)t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
					break;
				}
				case Transform _:
					break;
				case Component c:
					if (c is Behaviour b2 && b2.m_EnabledInEngine) { b2.m_EnabledInEngine = false; b2.EngineDisable(); }
					if (c.m_Awoken && !c.m_Destroyed) c.EngineDestroy();
					KillComponent(c);
					c.m_GameObject?.m_Components.Remove(c);
					break;
				case ScriptableObject so:
					CallMessage(so, "OnDisable");
					CallMessage(so, "OnDestroy");
					so.m_Destroyed = true;
					break;
				default:
					o.m_Destroyed = true;
					break;
			}
		}

		static void KillComponent(Component c)
		{
			c.m_Destroyed = true;
			c.m_EnabledInEngine = false;
			if (c is MonoBehaviour mb) mb.StopAllCoroutines();
		}

		// ---------------------------------------------------------------- reflection: messages
		static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
		const BindingFlags AnyInstance = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>The most derived parameterless method of that name declared by the script's own classes.</summary>
		internal static MethodInfo FindMessage(Type type, string name)
		{
			if (s_Messages.TryGetValue((type, name), out var found)) return found;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
			{
				foreach (var m in t.GetMethods(AnyInstance))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == 0) { found = m; break; }
				if (found != null) break;
			}
			s_Messages[(type, name)] = found;
			return found;
		}

		internal static object CallMessage(Object target, string name)
		{
			var m = FindMessage(target.GetType(), name);
			return m == null ? null : Invoke(target, m, null);
		}

		/// <summary>A method by name taking no parameter or one that accepts value (most derived first).</summary>
		static readonly Dictionary<(Type, string, Type, bool), MethodInfo> s_Methods = new Dictionary<(Type, string, Type, bool), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, object value, bool any)
		{
			var key = (type, name, value?.GetType(), any);
			if (!s_Methods.TryGetValue(key, out var found)) s_Methods[key] = found = LookUpMethod(type, name, value, any);
			return found;
		}

		static MethodInfo LookUpMethod(Type type, string name, object value, bool any)
		{
			MethodInfo zero = null, one = null;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
			{
				foreach (var m in t.GetMethods(AnyInstance))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					var ps = m.GetParameters();
					if (ps.Length == 0) zero = zero ?? m;
					else if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType || any : ps[0].ParameterType.IsInstanceOfType(value)))
						one = one ?? m;
				}
				if (zero != null || one != null) break;
			}
			return value != null ? (one ?? zero) : (zero ?? one);
		}

		internal static object Invoke(object target, MethodInfo m, object value)
		{
			var ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
				args = new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}

		internal static bool SendMessageTo(GameObject go, string name, object value)
		{
			if ((object)go == null || go.m_Destroyed || !go.activeInHierarchy) return false;
			bool got = false;
			foreach (var c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
				var m = FindMethod(mb.GetType(), name, value, false);
				if (m == null) continue;
				got = true;
				Invoke(mb, m, value);
			}
			return got;
		}

		internal static void CheckReceiver(bool got, string name, SendMessageOptions options)
		{
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---------------------------------------------------------------- frame loop
		internal static void Step()
		{
			FrameCount++;
			Time += FrameStep;
			RealTime += FrameStep;
			Input.BeginFrame();

			var scripts = new List<MonoBehaviour>();
			foreach (var c in Components)
				if (c is MonoBehaviour mb && mb.m_EnabledInEngine && !mb.m_Destroyed) scripts.Add(mb);

			foreach (var mb in scripts)
				if (!mb.m_Started && mb.m_EnabledInEngine && !mb.m_Destroyed) RunStart(mb);
			foreach (var mb in scripts)
				if (mb.m_Started && mb.m_EnabledInEngine && !mb.m_Destroyed) CallMessage(mb, "Update");
			RunCoroutines(false);
			foreach (var mb in scripts)
				if (mb.m_Started && mb.m_EnabledInEngine && !mb.m_Destroyed) CallMessage(mb, "LateUpdate");
			GUI.s_Texts.Clear();
			// OnGUI runs once per frame here; Unity calls it several times a frame, once per GUI
			// event.
			foreach (var mb in scripts)
				if (mb.m_Started && mb.m_EnabledInEngine && !mb.m_Destroyed) CallMessage(mb, "OnGUI");
			RunCoroutines(true);

			// Pending destroys run only here, after the end-of-frame coroutines; Unity finishes
			// them before rendering, so its WaitForEndOfFrame coroutines already see those objects
			// as destroyed.
			ProcessDestroys();
			if (PendingScene != null)
			{
				SwitchScene(PendingScene);
				ProcessDestroys();
			}
			Input.EndFrame();
			Compact();
		}

		static void RunStart(MonoBehaviour mb)
		{
			mb.m_Started = true;
			var r = CallMessage(mb, "Start");
			if (r is IEnumerator e && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutineNamed(e, "Start");
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in Coroutines.ToArray())
			{
				if (co.m_Finished) continue;
				if (co.m_Owner.m_Destroyed) { co.Stop(); continue; }
				if ((co.m_WaitFor is WaitForEndOfFrame) != endOfFrame || !co.Ready) continue;
				co.Advance();
			}
			Coroutines.RemoveAll(c => c.m_Finished);
		}

		static void Compact()
		{
			Components.RemoveAll(c => c.m_Destroyed);
			GameObjects.RemoveAll(g => g.m_Destroyed);
		}

		// ---------------------------------------------------------------- scenes
		internal static void RequestScene(string name)
		{
			if (name == null || !Scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			PendingScene = name;
		}

		/// <summary>Destroys the scene's objects (not kept ones, not assets), then builds the named scene with messages deferred.</summary>
		internal static bool SwitchScene(string name)
		{
			PendingScene = null;
			if (name == null || !Scenes.TryGetValue(name, out var builder))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return false;
			}
			foreach (var go in GameObjects.ToArray())
				if (!go.m_Destroyed && !go.m_IsAsset && !go.m_Keep && (object)go.m_Transform.m_Parent == null) DestroyNow(go);
			Application.s_LoadedLevelName = name;
			BeginLoading();
			try { builder(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { EndLoading(); }
			return true;
		}

		// ---------------------------------------------------------------- reset
		internal static void DestroyAll()
		{
			LoadingDepth = 0;
			AssetDepth = 1; // allows destroying assets
			try
			{
				for (int pass = 0; pass < 4 && GameObjects.Exists(g => !g.m_Destroyed); pass++)
				{
					// the scene's objects first, while the loaded content (prefabs, resources) is still alive
					foreach (var go in GameObjects.OrderBy(g => g.m_IsAsset).ToArray())
						if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null)
						{
							try { DestroyNow(go); }
							catch (Exception e) { Debug.LogException(e); }
						}
				}
				foreach (var go in GameObjects.ToArray()) go.m_Destroyed = true;
			}
			finally { AssetDepth = 0; }
			GameObjects.Clear();
			Components.Clear();
			Coroutines.Clear();
			PendingDestroy.Clear();
			PendingScene = null;
		}
	}
}
