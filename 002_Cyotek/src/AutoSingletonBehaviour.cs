/*
 * Keeps one live instance per component type T: current returns the cached one, or else finds one
 * in the scene, or else creates a GameObject named after T.
 */
using UnityEngine;
using System;

/// <summary>
/// Same as <see cref="SingletonBehaviour"/> but it will always load the single instance if it does not exist
/// Funcionamento identico ao <see cref="SingletonBehaviour"/> porem este onde sempre carrega a unica instancia
/// </summary>
public class AutoSingletonBehaviour<T> : MonoBehaviour where T : AutoSingletonBehaviour<T>
{
	private static T _current = null;
	protected bool awaken;
	
	public static T current
	{
		get { return _current != null ? _current : Load();	}
		set	{ _current = value;	}
	}

	static T Load()
	{
		var inst = (T)UnityEngine.Object.FindObjectOfType(typeof(T));
		if (inst == null)
		{
			var obj = new GameObject(typeof(T).Name);
			inst = obj.AddComponent<T>();
		}
		// Awake is guarded by awaken, so this call and Unity's own call run the setup only once,
		// and _current is set before current returns.
		inst.Awake();
		return inst;
	}
	
	public void Awake()
	{
		if (awaken) return;
		awaken = true;

		// A second copy destroys its whole GameObject, not just this component.
		if (_current != null && _current != this)
		{
			Destroy(gameObject);
			return;
		}
		
		_current = (T)this;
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
}
