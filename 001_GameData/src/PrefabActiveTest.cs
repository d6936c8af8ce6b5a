/*
 * Logs the frame number and object name at each lifecycle callback. Start is an endless coroutine
 * that logs once per frame until the GameObject is deactivated or destroyed.
 */
using UnityEngine;
using System.Collections;

public class PrefabActiveTest : MonoBehaviour
{
	void Awake()
	{
		Debug.Log(Time.frameCount + " - " + name + " - Awake");
	}

	void OnEnable()
	{
		Debug.Log(Time.frameCount + " - " + name + " - Enable");
	}

	IEnumerator Start()
	{
		Debug.Log(Time.frameCount + " - " + name + " - Start");
		for(;;)
		{
			yield return null;
			Debug.Log(Time.frameCount + " - " + name);
		}
	}

	void OnDisable()
	{
		Debug.Log(Time.frameCount + " - " + name + " - Disable");
	}

	void OnDestroy()
	{
		Debug.Log(Time.frameCount + " - " + name + " - Destroy");
	}
}
