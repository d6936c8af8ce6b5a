/*
 * Debug GUI showing the Horizontal input axis and mouse position; its button logs the name of each
 * object Resources.LoadAll returns for Settings.
 */
using UnityEngine;

public class MouseTest : MonoBehaviour
{
	void OnGUI()
	{
		GUI.Label(new Rect(0f, 0f, 200f, 100f), Input.GetAxis("Horizontal") + "\n" + Input.mousePosition.ToString());

		if(GUI.Button(new Rect(200f, 0f, 200f, 100f), "Check"))
		{
			foreach(Object o in Resources.LoadAll("Settings"))
			{
				Debug.Log(o.name);
			}
		}
	}
}
