/*
 * The M key toggles the cursor; tapping a button loads the level named in its Tag.
 */
using UnityEngine;

public class StartScreen : MonoBehaviour
{
	void Update()
	{
		if(Input.GetKeyUp(KeyCode.M))
		{
			Screen.showCursor = ! Screen.showCursor;
		}
	}
	
	public void OnButtonLevelTap(PPSpriteButton button)
	{
		Loader.LoadLevel(button.Tag);
	}

}
