using UnityEngine;

public class TestDisplays : MonoBehaviour
{

	// Use this for initialization
	void Awake()
	{
		foreach(Display display in Display.displays)
		{
			Debug.Log(display.ToString());
		}
	}
	
}
