/*
 * Starting one second after Start, toggles the start object active, inactive and active again at
 * one-second intervals, logging the frame number before each change.
 */
using UnityEngine;
using System.Collections;

public class PrefabActiveTest2 : MonoBehaviour
{
	public GameObject start;

	IEnumerator Start()
	{
		yield return new WaitForSeconds(1f);
		Debug.Log(Time.frameCount + " - " + start.name + " - Activate");
		start.SetActive(true);
		yield return new WaitForSeconds(1f);
		Debug.Log(Time.frameCount + " - " + start.name + " - Deactivate");
		start.SetActive(false);
		yield return new WaitForSeconds(1f);
		Debug.Log(Time.frameCount + " - " + start.name + " - Activate");
		start.SetActive(true);
	}
}
