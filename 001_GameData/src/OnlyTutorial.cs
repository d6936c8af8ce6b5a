/*
 * Destroys its game object at Awake when saved progress disables the tutorial.
 */
using UnityEngine;

public class OnlyTutorial : MonoBehaviour
{
	void Awake()
	{
		if (GameData.Save.Current.Progress.disableTutorial)
			Destroy(gameObject);
	}
}
