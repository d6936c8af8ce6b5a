/*
 * Opening comic with three frames and one narration chat each. Music switches from the theme to
 * the battle track after the first chat, then stops before the world map loads. The loading screen
 * hides only after the first frame's textures have loaded.
 */
using UnityEngine;
using System.Collections;
using RalteNex;

public class ComicsScreen1 : ComicsScreen {
	
	public PPTextureBundle frame1;
	public PPTextureBundle frame2;
	public PPTextureBundle frame3;
	
	IEnumerator Start() {
		
		var loader = Loader.FinishLoading();
		
		PPSoundManager.current.PlayMusic("Music/Theme", true);
		
		yield return SwitchFrame(frame1);
		yield return loader.Hide();
		
		var chat = OpenChat();
		yield return chat.SpeakEmpty(Localization.GetMessage("Comics.Start.1"));
		yield return chat.Close();
		
		PPSoundManager.current.PlayMusic("Music/Battle", true);
		
		yield return SwitchFrame(frame2);
		
		chat = OpenChat();
		yield return chat.SpeakEmpty(Localization.GetMessage("Comics.Start.2"));
		yield return chat.Close();
		
		yield return SwitchFrame(frame3);
		
		chat = OpenChat();
		yield return chat.SpeakEmpty(Localization.GetMessage("Comics.Start.3"));
		yield return chat.Close();
		
		PPSoundManager.current.StopMusic();
		Loader.LoadLevel("worldmap");
	}
	
}
