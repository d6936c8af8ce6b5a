/*
 * Test mission script that opens a chat, plays one line from each side in turn, and then closes
 * it.
 */
using System.Collections;
using UnityEngine;

public class ChatTest: Script
{
	public IEnumerator StartMission()
	{
		var chat = BattleScene.current.OpenChat();
		yield return chat.SpeakLeft(
			"face_robber",
			"Эй, вы! Горстка слабаков. А ну-ка\r\nвыворачивайте карманы!");
		yield return chat.SpeakRight(
			"face_hero_knight",
			"Спокойно. Своре бандитов не \r\nсправиться с нами. К оружию!");
		chat.Close();
	}
}
