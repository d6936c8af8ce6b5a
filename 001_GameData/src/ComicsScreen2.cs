/*
 * Ending comic. The first frame carries a portrait dialogue with speakers on the right and left,
 * and the second a single narration in the chat from bigChatPrototype; then the main menu loads.
 * The loader hides only after the first frame is ready.
 */
using UnityEngine;
using System.Collections;
using RalteNex;

public class ComicsScreen2 : ComicsScreen {
	
	public ChatBase bigChatPrototype;
	
	public PPTextureBundle frame1;
	public PPTextureBundle frame2;
	
	IEnumerator Start() {
		
		var loader = Loader.FinishLoading();
		
		PPSoundManager.current.PlayMusic("Music/Theme", true);
		
		yield return SwitchFrame(frame1);
		yield return loader.Hide();
		
		var chat = OpenChat();
		yield return chat.SpeakRight("face_guardian_snow", Localization.GetMessage("Comics.End.1"));
		yield return chat.SpeakRight("face_guardian_snow", Localization.GetMessage("Comics.End.2"));
		yield return chat.SpeakLeft("face_hero_knight", Localization.GetMessage("Comics.End.3"));
		yield return chat.SpeakLeft("face_footman", Localization.GetMessage("Comics.End.4"));
		yield return chat.Close();
		
		yield return SwitchFrame(frame2);
		
		chat = OpenChat(bigChatPrototype);
		yield return chat.SpeakEmpty(Localization.GetMessage("Comics.End.5"));
		yield return chat.Close();
		
		Loader.LoadLevel("mainmenu");
	}
	
}
