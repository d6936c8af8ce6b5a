/*
 * Same as AutoSingletonBehaviour, but the one instance is kept across scene loads: current returns
 * the cached one, or else finds one in the scene, or else creates a GameObject named by
 * ResolveGameObjectName. Awake marks the object DontDestroyOnLoad, so a copy that a later scene
 * brings along destroys itself.
 */
using UnityEngine;

public class GlobalSingletonBehaviour<T> : MonoBehaviour where T : GlobalSingletonBehaviour<T>
{
	private static T _current = null;
	protected bool awaken;

	public static T current
	{
		get { return _current != null ? _current : Load(); }
	}

	static T Load()
	{
		var inst = (T)UnityEngine.Object.FindObjectOfType(typeof(T));
		if (inst == null)
		{
			var obj = new GameObject(typeof(T).Name);
			inst = obj.AddComponent<T>();
			obj.name = inst.ResolveGameObjectName();
		}
		inst.Awake();
		return inst;
	}

	public void Awake()
	{
		if (awaken) return;
		awaken = true;

		if (_current != null && _current != this)
		{
			Destroy(gameObject);
			return;
		}

		_current = (T)this;
		DontDestroyOnLoad(gameObject);
		DoAwake();
	}

	public void OnDestroy()
	{
		if (_current == this)
		{
			_current = null;
			DoDestroy();
		}
	}

	public virtual void DoAwake() { }
	public virtual void DoDestroy() { }

	protected virtual string ResolveGameObjectName()
	{
		return typeof(T).Name;
	}
}
