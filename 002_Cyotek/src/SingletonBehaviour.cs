/*
 * Tracks one component per type T through current; with none cached, a read searches the scene and
 * returns null when nothing is found. Every instance that runs Awake takes over current, so the
 * last to wake wins, and OnDestroy clears it only for the instance it holds.
 */
using UnityEngine;

/// <summary>
/// Class that simplyfied the creation of singleton implementation of MonoBehaviour
/// Classe que simplifica a criacao de uma implementacao singleton de uma MonoBehaviour
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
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
		var inst = (T)GameObject.FindObjectOfType(typeof(T));
		if (inst == null) return null;
		inst.Awake();
		return inst;
	}
	
	public void Awake()
	{
		if (awaken) return;
		awaken = true;
		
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
