/*
 * Plays the world map's scripted story events as Unity coroutines. Each one opens a Chat from the
 * WorldMap and yields on every localized line, so the lines play in order, then yields on Close
 * and sometimes grants a reward. Rewards go through the shared helpers at the end: JoinCommon adds
 * creatures, AddSpell fills a spell slot and AddItem adds an item, while some events raise
 * attribute bonuses or gold directly. Every grant writes to GameData.Save.Current and calls Store
 * before the reward popup is yielded. Some events also switch nodes, node scripts or events on or
 * off, report achievements, or set PlayerPrefs, and all of them depend on the map property being
 * assigned first.
 */
using UnityEngine;
using System.Collections;

public class WorldMapScript : MonoBehaviour
{
	/// <summary>
	/// Sprite bundle passed to every map.ShowReward call in this class; each call names the sprite
	/// it wants from it ("power_shot", "chest", "altar_knowledge", "altar_attack", "altar_spirit").
	/// Being a public field on a MonoBehaviour, Unity serializes it, so it is normally assigned in
	/// the inspector.
	/// </summary>
	public PPSpriteBundle attributeRewardsBundle;
	
    /// <summary>
    /// World map that every coroutine here uses to open chats, show rewards and look up nodes,
    /// scripts and events. This class never assigns it, so it must be set from outside before any
    /// of these coroutines starts, or the first map.OpenChat call throws a NullReferenceException.
    /// </summary>
    public WorldMap map
    {
        get;
        set;
    }
	
	
	
	
	/// <summary>
	/// Opening dialogue: one hero line, then, only after Close has been waited on, it turns on the
	/// TutorialArrow script of node "1_1".
	/// </summary>
	IEnumerator ChatIntro()
	{
		// Yielding each Speak result makes the coroutine wait on it before issuing the next line,
		// which keeps the dialogue in order; every chat below repeats this open, speak, close
		// pattern.
		Chat chat = map.OpenChat();
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("Chat.Intro.1"));
		yield return chat.Close();
		
		// FindScript looks a script up by node id and script name; the if (s) test uses
		// NodeScript's conversion to bool, so when the lookup finds nothing the arrow step is
		// skipped instead of throwing.
		var s = map.FindScript("1_1", "TutorialArrow");
		if (s) s.isEnabled = true;
	}
	
	
	
	
	
	
	/// <summary>
	/// First recruit event. It hides the TutorialArrow on the node that raised the event, plays
	/// four lines, reports "first_follower", adds 7 Peasants through JoinCommon and finally enables
	/// the TutorialArrow on node "2", but only after the creature reward has been waited on.
	/// </summary>
	IEnumerator JoinPeasant(NodeEvent e)
	{
		NodeScript s;
		// Reads the arrow from the event's own node script table; when that node has no
		// "TutorialArrow" entry, TryGetValue returns false and nothing is disabled.
		if (e.node.scripts.TryGetValue("TutorialArrow", out s)) s.isEnabled = false;
		
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_peasant", RalteNex.Localization.GetMessage("Chat.JoinPeasant.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("Chat.JoinPeasant.2"));
		yield return chat.SpeakRight("face_peasant", RalteNex.Localization.GetMessage("Chat.JoinPeasant.3"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("Chat.JoinPeasant.4"));
		
		// The chat is closed and waited on before the achievement and reward, so the reward popup
		// never overlaps the dialogue.
		yield return chat.Close();
		
		// Reported after the dialogue closes and before the creatures are granted.
		AchievementManager.ReportAchievement("first_follower");
		
		// JoinCommon adds the 7 Peasants and stores the save as soon as it is called; yielding its
		// result only waits for the reward display, plus the army popup when AddCreatures returns
		// false.
		yield return JoinCommon("Peasant", 7, RalteNex.Localization.GetMessage("Chat.JoinPeasant.5"));
		
		// s is reused for node "2"'s arrow; FindScript overwrites whatever TryGetValue left in it,
		// and the bool test again skips a missing script.
		s = map.FindScript("2", "TutorialArrow");
		if (s) s.isEnabled = true;
	}
	
	
	
	
	
	/// <summary>
	/// Turns off the TutorialArrow of the node that raised this event, then plays two left-side
	/// lines from the peasant and the hero; it changes no save data.
	/// </summary>
	IEnumerator ChatFirstWolves(NodeEvent e)
	{
		NodeScript s;
		if (e.node.scripts.TryGetValue("TutorialArrow", out s)) s.isEnabled = false;
		
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakLeft("face_peasant", RalteNex.Localization.GetMessage("Chat.FirstWolves.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("Chat.FirstWolves.2"));
		yield return chat.Close();
	}
	
	
	
	
	
	
	/// <summary>
	/// Six alternating lines with the archer on the right, then 5 Archers through JoinCommon; the
	/// seventh localized key is not spoken but used as the reward popup text.
	/// </summary>
	IEnumerator JoinArcher()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_archer", RalteNex.Localization.GetMessage("Chat.JoinArcher.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("Chat.JoinArcher.2"));
		yield return chat.SpeakRight("face_archer", RalteNex.Localization.GetMessage("Chat.JoinArcher.3"));
		yield return chat.SpeakLeft("face_peasant", RalteNex.Localization.GetMessage("Chat.JoinArcher.4"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("Chat.JoinArcher.5"));
		yield return chat.SpeakRight("face_archer", RalteNex.Localization.GetMessage("Chat.JoinArcher.6"));
		
		yield return chat.Close();
		
		// Example: JoinCommon("Archer", 5, text) adds 5 Archers and stores before this yield
		// starts waiting.
		yield return JoinCommon("Archer", 5, RalteNex.Localization.GetMessage("Chat.JoinArcher.7"));
	}
	
	
	
	
	
	
	/// <summary>
	/// Four lines, the bandit on the right and the peasant and hero on the left; dialogue only, no
	/// save changes.
	/// </summary>
	IEnumerator ChatRobber()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_bandit", RalteNex.Localization.GetMessage("Chat.Robber.1"));
		yield return chat.SpeakLeft("face_peasant", RalteNex.Localization.GetMessage("Chat.Robber.2"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("Chat.Robber.3"));
		yield return chat.SpeakRight("face_bandit", RalteNex.Localization.GetMessage("Chat.Robber.4"));
		
		yield return chat.Close();
	}
	
	
	
	
	
	
	/// <summary>
	/// Starts with a narrator line, then after the dialogue sets the save variable
	/// "ArcherSpecialEnabled", stores it, runs the variable-based achievement check and shows the
	/// "power_shot" reward.
	/// </summary>
	IEnumerator ChatArcherSpecial()
	{
		Chat chat = map.OpenChat();
		
		// SpeakEmpty takes only text, with no portrait key, unlike SpeakLeft and SpeakRight.
		yield return chat.SpeakEmpty(RalteNex.Localization.GetMessage("Chat.ArcherSpecial.1"));
		yield return chat.SpeakRight("face_captive", RalteNex.Localization.GetMessage("Chat.ArcherSpecial.2"));
		yield return chat.SpeakRight("face_captive", RalteNex.Localization.GetMessage("Chat.ArcherSpecial.3"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("Chat.ArcherSpecial.4"));
		yield return chat.SpeakRight("face_captive", RalteNex.Localization.GetMessage("Chat.ArcherSpecial.5"));
		
		yield return chat.Close();
		
		// The variable is written and stored before CheckVariables runs, so that check sees the
		// updated value.
		GameData.Save.Current.Variables.Data["ArcherSpecialEnabled"] = true;
		GameData.Save.Current.Store();
		
		AchievmentHelper.CheckVariables();
		
		// The reward popup comes last, after the save already holds the new variable.
		yield return map.ShowReward(RalteNex.Localization.GetMessage("Chat.ArcherSpecial.6"), attributeRewardsBundle, "power_shot");
	}
	
	
	
	
	
	
	/// <summary>
	/// Two smith lines and one hero reply; dialogue only.
	/// </summary>
	IEnumerator ChatSmith()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_smith", RalteNex.Localization.GetMessage("Chat.Smith.1"));
		yield return chat.SpeakRight("face_smith", RalteNex.Localization.GetMessage("Chat.Smith.2"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("Chat.Smith.3"));
		
		yield return chat.Close();
	}
	
	
	
	
	
	
	/// <summary>
	/// Four lines, then 3 Scouts through JoinCommon with the fifth key as the reward text.
	/// </summary>
	IEnumerator JoinScout()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_scout", RalteNex.Localization.GetMessage("Chat.JoinScout.1"));
		yield return chat.SpeakRight("face_scout", RalteNex.Localization.GetMessage("Chat.JoinScout.2"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("Chat.JoinScout.3"));
		yield return chat.SpeakRight("face_scout", RalteNex.Localization.GetMessage("Chat.JoinScout.4"));
		
		yield return chat.Close();
		
		// Same grant path as the other recruit events: creatures added and saved at call time,
		// popup waited on here.
		yield return JoinCommon("Scout", 3, RalteNex.Localization.GetMessage("Chat.JoinScout.5"));
	}
	
	
	
	
	
	/// <summary>
	/// Vagabond archer speaks three of four lines; dialogue only.
	/// </summary>
	IEnumerator ChatArcherBlockpost()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_archer_vagabond", RalteNex.Localization.GetMessage("Chat.ArcherBlockpost.1"));
		yield return chat.SpeakRight("face_archer_vagabond", RalteNex.Localization.GetMessage("Chat.ArcherBlockpost.2"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("Chat.ArcherBlockpost.3"));
		yield return chat.SpeakRight("face_archer_vagabond", RalteNex.Localization.GetMessage("Chat.ArcherBlockpost.4"));
		
		yield return chat.Close();
	}
	
	
	
	
	
	
	/// <summary>
	/// Archer and peasant both speak from the right here, then the hero answers; dialogue only.
	/// </summary>
	IEnumerator ChatShopFirst()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_archer", RalteNex.Localization.GetMessage("Chat.ShopFirst.1"));
		yield return chat.SpeakRight("face_peasant", RalteNex.Localization.GetMessage("Chat.ShopFirst.2"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("Chat.ShopFirst.3"));
		
		yield return chat.Close();
	}
	
	
	
	
	
	
	/// <summary>
	/// Takes the bought ShopItem but behaves the same for any item: its whole effect is enabling
	/// node "6" on the map.
	/// </summary>
	void ArchersBought(ShopItem item)
	{
		map.FindNode("6").isEnabled = true;
	}
	
	
	
	
	
	
	/// <summary>
	/// Enables nodes "6_4", "6_5" and "7" whatever item is passed in; there is no chat and no save
	/// write here.
	/// </summary>
	void EquipBought(ShopItem item)
	{
		map.FindNode("6_4").isEnabled = true;
		map.FindNode("6_5").isEnabled = true;
		
		map.FindNode("7").isEnabled = true;
	}
	
	
	
	
	
	
	/// <summary>
	/// A single narrator line with no portrait, then close; dialogue only.
	/// </summary>
	IEnumerator ChatAttackPlus1()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakEmpty(RalteNex.Localization.GetMessage("Chat.AttackPlus1.1"));
		
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Six lines between the bandit archer on the right and the hero on the left; dialogue only.
	/// </summary>
	IEnumerator ChatBountyhunter()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_archer_bandit", RalteNex.Localization.GetMessage("Chat.Bountyhunter.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("Chat.Bountyhunter.2"));
		yield return chat.SpeakRight("face_archer_bandit", RalteNex.Localization.GetMessage("Chat.Bountyhunter.3"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("Chat.Bountyhunter.4"));
		yield return chat.SpeakRight("face_archer_bandit", RalteNex.Localization.GetMessage("Chat.Bountyhunter.5"));
		yield return chat.SpeakRight("face_archer_bandit", RalteNex.Localization.GetMessage("Chat.Bountyhunter.6"));
		
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// A narrator line, three lines from the face_peasant_2 portrait and a hero reply; dialogue
	/// only.
	/// </summary>
	IEnumerator ChatShopBlacksmith()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakEmpty(RalteNex.Localization.GetMessage("Chat.ShopBlacksmith.1"));
		yield return chat.SpeakRight("face_peasant_2", RalteNex.Localization.GetMessage("Chat.ShopBlacksmith.2"));
		yield return chat.SpeakRight("face_peasant_2", RalteNex.Localization.GetMessage("Chat.ShopBlacksmith.3"));
		yield return chat.SpeakRight("face_peasant_2", RalteNex.Localization.GetMessage("Chat.ShopBlacksmith.4"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("Chat.ShopBlacksmith.5"));
		
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Two-line exchange between the mercenary and the hero; dialogue only.
	/// </summary>
	IEnumerator ChatBossBegin()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_mercenary", RalteNex.Localization.GetMessage("Chat.BossBegin.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("Chat.BossBegin.2"));
		
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Reports "fromm_dead" before the chat even opens, so the achievement does not depend on the
	/// dialogue finishing; after Close it calls the rating manager's TryShow.
	/// </summary>
	IEnumerator ChatBossEnd()
	{
		AchievementManager.ReportAchievement("fromm_dead");
		
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_mercenary", RalteNex.Localization.GetMessage("Chat.BossEnd.1"));
		yield return chat.SpeakRight("face_mercenary", RalteNex.Localization.GetMessage("Chat.BossEnd.2"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("Chat.BossEnd.3"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("Chat.BossEnd.4"));
		
		yield return chat.Close();
		
		// Called only after Close has been waited on, so any rating prompt comes after the
		// dialogue is gone; whether a prompt appears is decided inside TryShow.
		RalteNex.IRate.IRateManager.current.TryShow();
	}
	
	
	
	
	
	
	/// <summary>
	/// Three lines, then a single Peasant (num 1) through JoinCommon, with the fourth key as the
	/// reward text.
	/// </summary>
	IEnumerator ChatS1JoinPeasantWolf()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_peasant", RalteNex.Localization.GetMessage("ChatS1.JoinPeasantWolf.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS1.JoinPeasantWolf.2"));
		yield return chat.SpeakRight("face_peasant", RalteNex.Localization.GetMessage("ChatS1.JoinPeasantWolf.3"));
		
		yield return chat.Close();
		
		// Same JoinCommon path as JoinPeasant, with a count of 1 instead of 7.
		yield return JoinCommon("Peasant", 1, RalteNex.Localization.GetMessage("ChatS1.JoinPeasantWolf.4"));
	}
	
	
	
	
	
	/// <summary>
	/// Two goblin lines; the follow-up text lives in the separate one-line
	/// ChatS1GoblinHideTreasureOutro coroutine.
	/// </summary>
	IEnumerator ChatS1GoblinHideTreasure()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_goblin", RalteNex.Localization.GetMessage("ChatS1.GoblinHideTreasure.1"));
		yield return chat.SpeakRight("face_goblin", RalteNex.Localization.GetMessage("ChatS1.GoblinHideTreasure.2"));
		yield return chat.Close();
	}
	
	
	
	
	/// <summary>
	/// One goblin line and close; dialogue only.
	/// </summary>
	IEnumerator ChatS1GoblinHideTreasureOutro()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_goblin", RalteNex.Localization.GetMessage("ChatS1.GoblinHideTreasureOutro.1"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Two lines, then adds 100 gold, stores and shows the "chest" reward.
	/// </summary>
	IEnumerator ChatS1Treasure()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS1.Treasure.1"));
		yield return chat.SpeakLeft("face_peasant", RalteNex.Localization.GetMessage("ChatS1.Treasure.2"));
		yield return chat.Close();
		
		// Gold is added and stored before ShowReward is yielded, so the save already holds it
		// while the popup is on screen.
		GameData.Save.Current.Player.AddGold(100);
		GameData.Save.Current.Store();
		
		yield return map.ShowReward(RalteNex.Localization.GetMessage("ChatS1.Treasure.3"), attributeRewardsBundle, "chest");
	}
	
	
	
	
	
	/// <summary>
	/// Two bandit lines; dialogue only.
	/// </summary>
	IEnumerator ChatS1RobbersOnScouts()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_bandit", RalteNex.Localization.GetMessage("ChatS1.RobbersOnScouts.1"));
		yield return chat.SpeakRight("face_bandit", RalteNex.Localization.GetMessage("ChatS1.RobbersOnScouts.2"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Two scout lines; dialogue only.
	/// </summary>
	IEnumerator ChatS1ScoutSpecial()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_scout", RalteNex.Localization.GetMessage("ChatS1.ScoutSpecial.1"));
		yield return chat.SpeakRight("face_scout", RalteNex.Localization.GetMessage("ChatS1.ScoutSpecial.2"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Two smith lines; dialogue only.
	/// </summary>
	IEnumerator ChatS1SmithDeal()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_smith", RalteNex.Localization.GetMessage("ChatS1.SmithDeal.1"));
		yield return chat.SpeakRight("face_smith", RalteNex.Localization.GetMessage("ChatS1.SmithDeal.2"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Two archer lines; dialogue only.
	/// </summary>
	IEnumerator ChatS1ArcherShop()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_archer", RalteNex.Localization.GetMessage("ChatS1.ArcherShop.1"));
		yield return chat.SpeakRight("face_archer", RalteNex.Localization.GetMessage("ChatS1.ArcherShop.2"));
		yield return chat.Close();
	}
	
	
	
	
	
	
	/// <summary>
	/// Eight lines with the librarian, then AddSpell writes FireArrow into spell slot 0 and uses
	/// the ninth key as the reward text.
	/// </summary>
	IEnumerator ChatH2FirstMagic()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_librarian", RalteNex.Localization.GetMessage("ChatH2.FirstMagic.1"));
		yield return chat.SpeakRight("face_librarian", RalteNex.Localization.GetMessage("ChatH2.FirstMagic.2"));
		yield return chat.SpeakRight("face_librarian", RalteNex.Localization.GetMessage("ChatH2.FirstMagic.3"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH2.FirstMagic.4"));
		yield return chat.SpeakRight("face_librarian", RalteNex.Localization.GetMessage("ChatH2.FirstMagic.5"));
		yield return chat.SpeakRight("face_librarian", RalteNex.Localization.GetMessage("ChatH2.FirstMagic.6"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH2.FirstMagic.7"));
		yield return chat.SpeakRight("face_librarian", RalteNex.Localization.GetMessage("ChatH2.FirstMagic.8"));
		yield return chat.Close();
		
		// Slots across this class: 0 FireArrow, 1 Speed, 2 Armor, 3 Inspiration, 4 FireRain;
		// AddSpell overwrites whatever the given slot held.
		yield return AddSpell("FireArrow", 0, RalteNex.Localization.GetMessage("ChatH2.FirstMagic.9"));
	}
	
	
	
	
	
	
	/// <summary>
	/// Two lines from the face_schoolar portrait; dialogue only.
	/// </summary>
	IEnumerator ChatH2SchoolarBattle()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_schoolar", RalteNex.Localization.GetMessage("ChatH2.SchoolarBattle.1"));
		yield return chat.SpeakRight("face_schoolar", RalteNex.Localization.GetMessage("ChatH2.SchoolarBattle.2"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Six lines, then 2 Healers through JoinCommon with the seventh key as the reward text.
	/// </summary>
	IEnumerator ChatH2HealerJoin()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_healer", RalteNex.Localization.GetMessage("ChatH2.HealerJoin.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH2.HealerJoin.2"));
		yield return chat.SpeakRight("face_healer", RalteNex.Localization.GetMessage("ChatH2.HealerJoin.3"));
		yield return chat.SpeakRight("face_healer", RalteNex.Localization.GetMessage("ChatH2.HealerJoin.4"));
		yield return chat.SpeakRight("face_healer", RalteNex.Localization.GetMessage("ChatH2.HealerJoin.5"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH2.HealerJoin.6"));
		
		yield return chat.Close();
		
		yield return JoinCommon("Healer", 2, RalteNex.Localization.GetMessage("ChatH2.HealerJoin.7"));
	}
	
	
	
	
	
	
	/// <summary>
	/// Guard and hero alternate for four lines; dialogue only.
	/// </summary>
	IEnumerator ChatH2BlockpostBattle()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_guard", RalteNex.Localization.GetMessage("ChatH2.BlockpostBattle.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH2.BlockpostBattle.2"));
		yield return chat.SpeakRight("face_guard", RalteNex.Localization.GetMessage("ChatH2.BlockpostBattle.3"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH2.BlockpostBattle.4"));
		yield return chat.Close();
	}
	
	
	
	
	/// <summary>
	/// Narrator line, then five left-side lines from the party, then Speed into spell slot 1.
	/// </summary>
	IEnumerator ChatH2SecondMagic()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakEmpty(RalteNex.Localization.GetMessage("ChatH2.SecondMagic.1"));
		yield return chat.SpeakLeft("face_archer", RalteNex.Localization.GetMessage("ChatH2.SecondMagic.2"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH2.SecondMagic.3"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH2.SecondMagic.4"));
		yield return chat.SpeakLeft("face_peasant", RalteNex.Localization.GetMessage("ChatH2.SecondMagic.5"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH2.SecondMagic.6"));
		yield return chat.Close();
		
		yield return AddSpell("Speed", 1, RalteNex.Localization.GetMessage("ChatH2.SecondMagic.7"));
	}
	
	
	
	
	
	
	/// <summary>
	/// Five lines, four of them from the face_schoolar2 portrait; dialogue only.
	/// </summary>
	IEnumerator ChatH2Pyromancers()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_schoolar2", RalteNex.Localization.GetMessage("ChatH2.Pyromancers.1"));
		yield return chat.SpeakRight("face_schoolar2", RalteNex.Localization.GetMessage("ChatH2.Pyromancers.2"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH2.Pyromancers.3"));
		yield return chat.SpeakRight("face_schoolar2", RalteNex.Localization.GetMessage("ChatH2.Pyromancers.4"));
		yield return chat.SpeakRight("face_schoolar2", RalteNex.Localization.GetMessage("ChatH2.Pyromancers.5"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Three footman lines and a hero reply, then 2 Footmen through JoinCommon.
	/// </summary>
	IEnumerator ChatH2FootmanJoin()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_footman", RalteNex.Localization.GetMessage("ChatH2.FootmanJoin.1"));
		yield return chat.SpeakRight("face_footman", RalteNex.Localization.GetMessage("ChatH2.FootmanJoin.2"));
		yield return chat.SpeakRight("face_footman", RalteNex.Localization.GetMessage("ChatH2.FootmanJoin.3"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH2.FootmanJoin.4"));
		yield return chat.Close();
		
		yield return JoinCommon("Footman", 2, RalteNex.Localization.GetMessage("ChatH2.FootmanJoin.5"));
	}
	
	
	
	
	
	/// <summary>
	/// Two face_schoolar2 lines; dialogue only.
	/// </summary>
	IEnumerator ChatH2GolemBattle()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_schoolar2", RalteNex.Localization.GetMessage("ChatH2.GolemBattle.1"));
		yield return chat.SpeakRight("face_schoolar2", RalteNex.Localization.GetMessage("ChatH2.GolemBattle.2"));
		yield return chat.Close();
	}
	
	
	
	
	/// <summary>
	/// Guard line and hero reply; dialogue only.
	/// </summary>
	IEnumerator ChatH2GuardSeekYou()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_guard", RalteNex.Localization.GetMessage("ChatH2.GuardSeekYou.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH2.GuardSeekYou.2"));
		yield return chat.Close();
	}
	
	
	
	
	/// <summary>
	/// Narrator line and hero line, then Armor into spell slot 2.
	/// </summary>
	IEnumerator ChatH2ThirdMagic()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakEmpty(RalteNex.Localization.GetMessage("ChatH2.ThirdMagic.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH2.ThirdMagic.2"));
		yield return chat.Close();
		
		yield return AddSpell("Armor", 2, RalteNex.Localization.GetMessage("ChatH2.ThirdMagic.3"));
	}
	
	
	
	
	/// <summary>
	/// Fire golem line followed by a face_schoolar2 line; dialogue only.
	/// </summary>
	IEnumerator ChatH2FireGolemBattle()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_golem_fire", RalteNex.Localization.GetMessage("ChatH2.FireGolemBattle.1"));
		yield return chat.SpeakRight("face_schoolar2", RalteNex.Localization.GetMessage("ChatH2.FireGolemBattle.2"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Five alternating lines between the mage and the hero; dialogue only.
	/// </summary>
	IEnumerator ChatH2BossBegin()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_mage", RalteNex.Localization.GetMessage("ChatH2.BossBegin.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH2.BossBegin.2"));
		yield return chat.SpeakRight("face_mage", RalteNex.Localization.GetMessage("ChatH2.BossBegin.3"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH2.BossBegin.4"));
		yield return chat.SpeakRight("face_mage", RalteNex.Localization.GetMessage("ChatH2.BossBegin.5"));
		yield return chat.Close();
	}
	
	
	
	
	/// <summary>
	/// Reports "arakin_dead" before the chat opens, like ChatBossEnd, but with no rating prompt
	/// afterwards.
	/// </summary>
	IEnumerator ChatH2BossEnd()
	{
		AchievementManager.ReportAchievement("arakin_dead");
		
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_mage", RalteNex.Localization.GetMessage("ChatH2.BossEnd.1"));
		yield return chat.SpeakRight("face_mage", RalteNex.Localization.GetMessage("ChatH2.BossEnd.2"));
		yield return chat.SpeakRight("face_mage", RalteNex.Localization.GetMessage("ChatH2.BossEnd.3"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH2.BossEnd.4"));
		yield return chat.SpeakRight("face_mage", RalteNex.Localization.GetMessage("ChatH2.BossEnd.5"));
		yield return chat.SpeakRight("face_mage", RalteNex.Localization.GetMessage("ChatH2.BossEnd.6"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH2.BossEnd.7"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH2.BossEnd.8"));
			
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// One vagabond archer line; dialogue only.
	/// </summary>
	IEnumerator ChatS2SchoolGuard()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_archer_vagabond", RalteNex.Localization.GetMessage("ChatS2.SchoolGuard.1"));
		
		yield return chat.Close();
	}
	
	
	
	
	/// <summary>
	/// Two healer lines; dialogue only.
	/// </summary>
	IEnumerator ChatS2HealerShop()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_healer", RalteNex.Localization.GetMessage("ChatS2.HealerShop.1"));
		yield return chat.SpeakRight("face_healer", RalteNex.Localization.GetMessage("ChatS2.HealerShop.2"));
		
		yield return chat.Close();
	}
	
	
	
	
	/// <summary>
	/// Three lines from the face_schoolar and face_peon portraits; dialogue only.
	/// </summary>
	IEnumerator ChatS2PeasantsInSearch()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_schoolar", RalteNex.Localization.GetMessage("ChatS2.PeasantsInSearch.1"));
		yield return chat.SpeakRight("face_peon", RalteNex.Localization.GetMessage("ChatS2.PeasantsInSearch.2"));
		yield return chat.SpeakRight("face_schoolar", RalteNex.Localization.GetMessage("ChatS2.PeasantsInSearch.3"));
			
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Two smith lines; dialogue only.
	/// </summary>
	IEnumerator ChatS2SellerInDeep()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_smith", RalteNex.Localization.GetMessage("ChatS2.SellerInDeep.1"));
		yield return chat.SpeakRight("face_smith", RalteNex.Localization.GetMessage("ChatS2.SellerInDeep.2"));
			
		yield return chat.Close();
	}
	
	
	
	
	/// <summary>
	/// Five alternating lines from the bandit and face_schoolar portraits, all on the right;
	/// dialogue only.
	/// </summary>
	IEnumerator ChatS2TreasureHunters()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_bandit", RalteNex.Localization.GetMessage("ChatS2.TreasureHunters.1"));
		yield return chat.SpeakRight("face_schoolar", RalteNex.Localization.GetMessage("ChatS2.TreasureHunters.2"));
		yield return chat.SpeakRight("face_bandit", RalteNex.Localization.GetMessage("ChatS2.TreasureHunters.3"));
		yield return chat.SpeakRight("face_schoolar", RalteNex.Localization.GetMessage("ChatS2.TreasureHunters.4"));
		yield return chat.SpeakRight("face_bandit", RalteNex.Localization.GetMessage("ChatS2.TreasureHunters.5"));
			
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Three lines, then adds one to the Knowledge entry of AttributeBonuses, stores and shows the
	/// "altar_knowledge" reward.
	/// </summary>
	IEnumerator ChatS2KnowledgeGet()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakLeft("face_healer", RalteNex.Localization.GetMessage("ChatS2.KnowledgeGet.1"));
		yield return chat.SpeakLeft("face_healer", RalteNex.Localization.GetMessage("ChatS2.KnowledgeGet.2"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS2.KnowledgeGet.3"));
		
		yield return chat.Close();
		
		// Each run adds exactly one, so a Knowledge bonus of 0 becomes 1; the save is stored
		// before the reward is yielded.
		GameData.Save.Current.Player.AttributeBonuses[GameData.PlayerAttribute.Knowledge]++;
		GameData.Save.Current.Store();
		
		yield return map.ShowReward(RalteNex.Localization.GetMessage("ChatS2.KnowledgeGet.4"), attributeRewardsBundle, "altar_knowledge");
	}
	
	
	
	
	/// <summary>
	/// Young wolf line and hero reply; dialogue only.
	/// </summary>
	IEnumerator ChatS2Wolfs()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_wolf_young", RalteNex.Localization.GetMessage("ChatS2.Wolfs.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS2.Wolfs.2"));
		
		yield return chat.Close();
	}
	
	
	
	
	/// <summary>
	/// Peasant, archer and scout each speak once on the right; dialogue only.
	/// </summary>
	IEnumerator ChatS2SellerWithWolves()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_peasant", RalteNex.Localization.GetMessage("ChatS2.SellerWithWolves.1"));
		yield return chat.SpeakRight("face_archer", RalteNex.Localization.GetMessage("ChatS2.SellerWithWolves.2"));
		yield return chat.SpeakRight("face_scout", RalteNex.Localization.GetMessage("ChatS2.SellerWithWolves.3"));
			
		yield return chat.Close();
	}
	
	
	
	
	/// <summary>
	/// Two smith lines; dialogue only.
	/// </summary>
	IEnumerator ChatS2SchoolarSiege()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_smith", RalteNex.Localization.GetMessage("ChatS2.SchoolarSiege.1"));
		yield return chat.SpeakRight("face_smith", RalteNex.Localization.GetMessage("ChatS2.SchoolarSiege.2"));
			
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Two footman lines; dialogue only.
	/// </summary>
	IEnumerator ChatS2FootmanCamp()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_footman", RalteNex.Localization.GetMessage("ChatS2.FootmanCamp.1"));
		yield return chat.SpeakRight("face_footman", RalteNex.Localization.GetMessage("ChatS2.FootmanCamp.2"));
			
		yield return chat.Close();
	}
	
	
	
	/// <summary>
	/// Golem line and hero reply; dialogue only.
	/// </summary>
	IEnumerator ChatS2WanderingGolems()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_golem", RalteNex.Localization.GetMessage("ChatS2.WanderingGolems.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS2.WanderingGolems.2"));
			
		yield return chat.Close();
	}
	
	
	/// <summary>
	/// Two scout lines; dialogue only.
	/// </summary>
	IEnumerator ChatS2AfterGolemShop()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_scout", RalteNex.Localization.GetMessage("ChatS2.AfterGolemShop.1"));
		yield return chat.SpeakRight("face_scout", RalteNex.Localization.GetMessage("ChatS2.AfterGolemShop.2"));
			
		yield return chat.Close();
	}
	
	
	/// <summary>
	/// Three face_schoolar lines; dialogue only.
	/// </summary>
	IEnumerator ChatS2AltarPowerDefender()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_schoolar", RalteNex.Localization.GetMessage("ChatS2.AltarPowerDefender.1"));
		yield return chat.SpeakRight("face_schoolar", RalteNex.Localization.GetMessage("ChatS2.AltarPowerDefender.2"));
		yield return chat.SpeakRight("face_schoolar", RalteNex.Localization.GetMessage("ChatS2.AltarPowerDefender.3"));
			
		yield return chat.Close();
	}
	
	
	
	
	/// <summary>
	/// One hero line, then adds one to the Attack bonus, stores and shows the "altar_attack"
	/// reward.
	/// </summary>
	IEnumerator ChatS2AltarPowerGet()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS2.AltarPowerGet.1"));
			
		yield return chat.Close();
		
		// Same increment-then-Store order as the Knowledge altar, applied to
		// PlayerAttribute.Attack.
		GameData.Save.Current.Player.AttributeBonuses[GameData.PlayerAttribute.Attack]++;
		GameData.Save.Current.Store();
		
		yield return map.ShowReward(RalteNex.Localization.GetMessage("ChatS2.AltarPowerGet.2"), attributeRewardsBundle, "altar_attack");
	}
	
	
	
	
	/// <summary>
	/// Two smith lines; dialogue only.
	/// </summary>
	IEnumerator ChatS2GoodSwordForgers()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_smith", RalteNex.Localization.GetMessage("ChatS2.GoodSwordForgers.1"));
		yield return chat.SpeakRight("face_smith", RalteNex.Localization.GetMessage("ChatS2.GoodSwordForgers.2"));
			
		yield return chat.Close();
	}
	
	
	
	
	/// <summary>
	/// Three mercenary lines; dialogue only.
	/// </summary>
	IEnumerator ChatS2EnvyMercenary()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_mercenary", RalteNex.Localization.GetMessage("ChatS2.EnvyMercenary.1"));
		yield return chat.SpeakRight("face_mercenary", RalteNex.Localization.GetMessage("ChatS2.EnvyMercenary.2"));
		yield return chat.SpeakRight("face_mercenary", RalteNex.Localization.GetMessage("ChatS2.EnvyMercenary.3"));
			
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Two hero lines, then AddItem grants "WeaponSandSword" with the third key as the reward text.
	/// </summary>
	IEnumerator ChatS2SwordInStone()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS2.SwordInStone.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS2.SwordInStone.2"));
			
		yield return chat.Close();
		
		// AddItem marks the item new, sets the hero notification flag and stores before its reward
		// popup is returned for this yield.
		yield return AddItem("WeaponSandSword", RalteNex.Localization.GetMessage("ChatS2.SwordInStone.3"));
	}
	
	
	
	
	
	/// <summary>
	/// Two arbalester lines, then 4 Arbalesters through JoinCommon.
	/// </summary>
	IEnumerator ChatH3ArbalesterJoin()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_arbalester", RalteNex.Localization.GetMessage("ChatH3.ArbalesterJoin.1"));
		yield return chat.SpeakRight("face_arbalester", RalteNex.Localization.GetMessage("ChatH3.ArbalesterJoin.2"));
		
		yield return chat.Close();
		
		yield return JoinCommon("Arbalester", 4, RalteNex.Localization.GetMessage("ChatH3.ArbalesterJoin.3"));
	}
	
	
	
	
	
	/// <summary>
	/// Five lines; the snow wolf is the only right-side speaker, the arbalester, hero and peasant
	/// speak from the left.
	/// </summary>
	IEnumerator ChatH3WinterWolves()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakLeft("face_arbalester", RalteNex.Localization.GetMessage("ChatH3.WinterWolves.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH3.WinterWolves.2"));
		yield return chat.SpeakLeft("face_arbalester", RalteNex.Localization.GetMessage("ChatH3.WinterWolves.3"));
		yield return chat.SpeakRight("face_wolf_snow", RalteNex.Localization.GetMessage("ChatH3.WinterWolves.4"));
		yield return chat.SpeakLeft("face_peasant", RalteNex.Localization.GetMessage("ChatH3.WinterWolves.5"));
		
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Guard line and hero reply; dialogue only.
	/// </summary>
	IEnumerator ChatH3GuardStopsYou()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_guard", RalteNex.Localization.GetMessage("ChatH3.GuardStopsYou.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH3.GuardStopsYou.2"));
		
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Two lines, then Inspiration into spell slot 3.
	/// </summary>
	IEnumerator ChatH3FourthMagicInspiration()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH3.FourthMagicInspiration.1"));
		yield return chat.SpeakLeft("face_peasant", RalteNex.Localization.GetMessage("ChatH3.FourthMagicInspiration.2"));
		
		yield return chat.Close();
		
		yield return AddSpell("Inspiration", 3, RalteNex.Localization.GetMessage("ChatH3.FourthMagicInspiration.3"));
	}
	
	
	
	
	
	/// <summary>
	/// Four lines, three from the face_assasin portrait; dialogue only.
	/// </summary>
	IEnumerator ChatH3AssasinsMeetsYou()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_assasin", RalteNex.Localization.GetMessage("ChatH3.AssasinsMeetsYou.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH3.AssasinsMeetsYou.2"));
		yield return chat.SpeakRight("face_assasin", RalteNex.Localization.GetMessage("ChatH3.AssasinsMeetsYou.3"));
		yield return chat.SpeakRight("face_assasin", RalteNex.Localization.GetMessage("ChatH3.AssasinsMeetsYou.4"));
		
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Two bandit archer lines; dialogue only.
	/// </summary>
	IEnumerator ChatH3WolvesLeadersOnGuard()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_archer_bandit", RalteNex.Localization.GetMessage("ChatH3.WolvesLeadersOnGuard.1"));
		yield return chat.SpeakRight("face_archer_bandit", RalteNex.Localization.GetMessage("ChatH3.WolvesLeadersOnGuard.2"));
		
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Three knight lines, then JoinCommon with unit id "Paladin" and a count of 3.
	/// </summary>
	IEnumerator ChatH3KinghtJoin()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_knight", RalteNex.Localization.GetMessage("ChatH3.KinghtJoin.1"));
		yield return chat.SpeakRight("face_knight", RalteNex.Localization.GetMessage("ChatH3.KinghtJoin.2"));
		yield return chat.SpeakRight("face_knight", RalteNex.Localization.GetMessage("ChatH3.KinghtJoin.3"));
		
		yield return chat.Close();
		
		// The creature id passed is "Paladin", which is what CreatureMetadata.Find looks up, even
		// though the portrait is face_knight.
		yield return JoinCommon("Paladin", 3, RalteNex.Localization.GetMessage("ChatH3.KinghtJoin.4"));
	}
	
	
	
	
	
	/// <summary>
	/// Two mercenary lines and a hero reply; dialogue only.
	/// </summary>
	IEnumerator ChatH3MercenaryRevenge()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_mercenary", RalteNex.Localization.GetMessage("ChatH3.MercenaryRevenge.1"));
		yield return chat.SpeakRight("face_mercenary", RalteNex.Localization.GetMessage("ChatH3.MercenaryRevenge.2"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH3.MercenaryRevenge.3"));
		
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Snow golem line and hero reply; dialogue only.
	/// </summary>
	IEnumerator ChatH3FrozenGolems()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_golem_snow", RalteNex.Localization.GetMessage("ChatH3.FrozenGolems.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH3.FrozenGolems.2"));
		
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Guard line and hero reply; dialogue only.
	/// </summary>
	IEnumerator ChatH3GateGuard()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_guard", RalteNex.Localization.GetMessage("ChatH3.GateGuard.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH3.GateGuard.2"));
		
		yield return chat.Close();
	}
	
	
	
	/// <summary>
	/// One hero line; dialogue only.
	/// </summary>
	IEnumerator ChatH3GateLocked()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH3.GateLocked.1"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Two assassin lines and a hero reply; dialogue only.
	/// </summary>
	IEnumerator ChatH3AssasinsBeforeFactory()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_assasin", RalteNex.Localization.GetMessage("ChatH3.AssasinsBeforeFactory.1"));
		yield return chat.SpeakRight("face_assasin", RalteNex.Localization.GetMessage("ChatH3.AssasinsBeforeFactory.2"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH3.AssasinsBeforeFactory.3"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Six alternating lines, then disables the "Info" event on node "30_10_3".
	/// </summary>
	IEnumerator ChatH3FactoryBoom()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_peon", RalteNex.Localization.GetMessage("ChatH3.FactoryBoom.1"));
		yield return chat.SpeakRight("face_peon", RalteNex.Localization.GetMessage("ChatH3.FactoryBoom.2"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH3.FactoryBoom.3"));
		yield return chat.SpeakRight("face_peon", RalteNex.Localization.GetMessage("ChatH3.FactoryBoom.4"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH3.FactoryBoom.5"));
		yield return chat.SpeakRight("face_peon", RalteNex.Localization.GetMessage("ChatH3.FactoryBoom.6"));
		
		yield return chat.Close();
		
		// FindEvent is looked up after the dialogue; a null result is logged as an error rather
		// than dereferenced, and the coroutine ends normally either way.
		NodeEvent lockedGateEvent = map.FindEvent("30_10_3", "Info");
		if (lockedGateEvent != null)
			lockedGateEvent.isEnabled = false;
		else
			Debug.LogError("Locked gate node not found!!!");
	}
	
	
	
	
	
	/// <summary>
	/// Three snow guardian lines, then the peasant and hero; dialogue only.
	/// </summary>
	IEnumerator ChatH3SigurdIntro()
	{
		Chat chat = map.OpenChat();
		
		yield return chat.SpeakRight("face_guardian_snow", RalteNex.Localization.GetMessage("ChatH3.SigurdIntro.1"));
		yield return chat.SpeakRight("face_guardian_snow", RalteNex.Localization.GetMessage("ChatH3.SigurdIntro.2"));
		yield return chat.SpeakRight("face_guardian_snow", RalteNex.Localization.GetMessage("ChatH3.SigurdIntro.3"));
		yield return chat.SpeakLeft("face_peasant", RalteNex.Localization.GetMessage("ChatH3.SigurdIntro.4"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatH3.SigurdIntro.5"));
		
		yield return chat.Close();
	}
	
	
	
	/// <summary>
	/// No chat at all: reports the final achievements, records completion in PlayerPrefs and ends.
	/// </summary>
	IEnumerator ChatH3SigurdOutro()
	{
		AchievementManager.ReportAchievement("sigurd_dead");
		// Worked cases: minDifficulty 0 gives only "sigurd_dead"; 1 adds "champion"; 2 adds both
		// "champion" and "legend", since any value above 0 passes this test and only exactly 2
		// passes the next.
		if (GameData.Save.Current.Progress.minDifficulty > 0)
		{
			AchievementManager.ReportAchievement("champion");
		}
		if (GameData.Save.Current.Progress.minDifficulty == 2)
		{
			AchievementManager.ReportAchievement("legend");
		}
		// PlayerPrefs.Save writes the "HasCompletedGame" flag to disk right away instead of
		// waiting for Unity to save prefs on quit.
		PlayerPrefs.SetInt ("HasCompletedGame", 1);
		PlayerPrefs.Save ();
			
		// yield break keeps this an IEnumerator so it can be run like the others; all the work
		// above happens the first time it is advanced.
		yield break;
	}
	
	
	
	
	
	
	/* 
	===================
	EXTENSION 1 
	===================
	*/
	
	#region EXTENSION 1 CHATS
	
	IEnumerator ChatS3GolemsDefendsSpiritAltar()
	{
		// Extension events follow the same open, speak, close pattern; this one is dialogue only.
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_golem", RalteNex.Localization.GetMessage("ChatS3.GolemsDefendsSpiritAltar.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS3.GolemsDefendsSpiritAltar.2"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// One hero line, then adds one to the Spirit bonus, stores and shows the "altar_spirit"
	/// reward.
	/// </summary>
	IEnumerator ChatS3SpiritAltarAfterGolems()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS3.SpiritAltarAfterGolems.1"));
		yield return chat.Close();
		
		
		// Three extension events raise Spirit this way (this one, ChatS3FireGolemAltarDefence and
		// ChatS3SpiritAltarOnWolvesPath), so running all three takes a Spirit bonus of 0 to 3.
		GameData.Save.Current.Player.AttributeBonuses[GameData.PlayerAttribute.Spirit]++;
		GameData.Save.Current.Store();
		
		yield return map.ShowReward(RalteNex.Localization.GetMessage("ChatS3.SpiritAltarAfterGolems.2"), attributeRewardsBundle, "altar_spirit");
	}
	
	
	
	
	
	/// <summary>
	/// Two bandit archer lines; dialogue only.
	/// </summary>
	IEnumerator ChatS3BanditsSeeksArbalesters()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_archer_bandit", RalteNex.Localization.GetMessage("ChatS3.BanditsSeeksArbalesters.1"));
		yield return chat.SpeakRight("face_archer_bandit", RalteNex.Localization.GetMessage("ChatS3.BanditsSeeksArbalesters.2"));
		yield return chat.Close();
	}
	
	
	
	
	/// <summary>
	/// Arbalester, hero, arbalester; dialogue only.
	/// </summary>
	IEnumerator ChatS3ArbalestersCamp()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_arbalester", RalteNex.Localization.GetMessage("ChatS3.ArbalestersCamp.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS3.ArbalestersCamp.2"));
		yield return chat.SpeakRight("face_arbalester", RalteNex.Localization.GetMessage("ChatS3.ArbalestersCamp.3"));
		yield return chat.Close();
	}
	
	
	
	
	/// <summary>
	/// Smith, hero, smith; dialogue only.
	/// </summary>
	IEnumerator ChatS3SmithCollector()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_smith", RalteNex.Localization.GetMessage("ChatS3.SmithCollector.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS3.SmithCollector.2"));
		yield return chat.SpeakRight("face_smith", RalteNex.Localization.GetMessage("ChatS3.SmithCollector.3"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Two lines, then 500 gold, stored before the "chest" reward is shown; five times the 100 from
	/// ChatS1Treasure.
	/// </summary>
	IEnumerator ChatS3SmithTreasure()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS3.SmithTreasure.1"));
		yield return chat.SpeakLeft("face_archer", RalteNex.Localization.GetMessage("ChatS3.SmithTreasure.2"));
		yield return chat.Close();
		
		// Same add-then-Store order as ChatS1Treasure, so the gold is saved before the popup.
		GameData.Save.Current.Player.AddGold(500);
		GameData.Save.Current.Store();
		
		yield return map.ShowReward(RalteNex.Localization.GetMessage("ChatS3.SmithTreasure.3"), attributeRewardsBundle, "chest");
	}
	
	
	
	
	
	/// <summary>
	/// Four lines from the peon, hero and smith; dialogue only.
	/// </summary>
	IEnumerator ChatS3PeonsWithWolves()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_peon", RalteNex.Localization.GetMessage("ChatS3.PeonsWithWolves.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS3.PeonsWithWolves.2"));
		yield return chat.SpeakRight("face_smith", RalteNex.Localization.GetMessage("ChatS3.PeonsWithWolves.3"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS3.PeonsWithWolves.4"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Smith, hero, smith; dialogue only.
	/// </summary>
	IEnumerator ChatS3ShopWithOldMan()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_smith", RalteNex.Localization.GetMessage("ChatS3.ShopWithOldMan.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS3.ShopWithOldMan.2"));
		yield return chat.SpeakRight("face_smith", RalteNex.Localization.GetMessage("ChatS3.ShopWithOldMan.3"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Fire golem line and hero reply; dialogue only.
	/// </summary>
	IEnumerator ChatS3FireGolemBeforeDefence()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_golem_fire", RalteNex.Localization.GetMessage("ChatS3.FireGolemBeforeDefence.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS3.FireGolemBeforeDefence.2"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Second Spirit altar: one hero line, +1 Spirit, Store, then the "altar_spirit" reward.
	/// </summary>
	IEnumerator ChatS3FireGolemAltarDefence()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS3.FireGolemAltarDefence.1"));
		yield return chat.Close();
		
		GameData.Save.Current.Player.AttributeBonuses[GameData.PlayerAttribute.Spirit]++;
		GameData.Save.Current.Store();
		
		yield return map.ShowReward(RalteNex.Localization.GetMessage("ChatS3.FireGolemAltarDefence.2"), attributeRewardsBundle, "altar_spirit");
	}
	
	
	
	
	
	/// <summary>
	/// Three lines from the face_schoolar and bandit archer portraits; dialogue only.
	/// </summary>
	IEnumerator ChatS3SchoolarInSnow()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_schoolar", RalteNex.Localization.GetMessage("ChatS3.SchoolarInSnow.1"));
		yield return chat.SpeakRight("face_archer_bandit", RalteNex.Localization.GetMessage("ChatS3.SchoolarInSnow.2"));
		yield return chat.SpeakRight("face_schoolar", RalteNex.Localization.GetMessage("ChatS3.SchoolarInSnow.3"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Second Knowledge altar: with ChatS2KnowledgeGet, running both raises the Knowledge bonus by
	/// 2 in total.
	/// </summary>
	IEnumerator ChatS3AltarKnowledgeInSnow()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS3.AltarKnowledgeInSnow.1"));
		yield return chat.Close();
		
		GameData.Save.Current.Player.AttributeBonuses[GameData.PlayerAttribute.Knowledge]++;
		GameData.Save.Current.Store();
		
		yield return map.ShowReward(RalteNex.Localization.GetMessage("ChatS3.AltarKnowledgeInSnow.2"), attributeRewardsBundle, "altar_knowledge");
	}
	
	
	
	
	
	/// <summary>
	/// Two face_schoolar2 lines; dialogue only.
	/// </summary>
	IEnumerator ChatS3PyromansSeeksSlaves()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_schoolar2", RalteNex.Localization.GetMessage("ChatS3.PyromansSeeksSlaves.1"));
		yield return chat.SpeakRight("face_schoolar2", RalteNex.Localization.GetMessage("ChatS3.PyromansSeeksSlaves.2"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Footman and healer lines, all on the right; dialogue only.
	/// </summary>
	IEnumerator ChatS3FootmanAndHealer()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_footman", RalteNex.Localization.GetMessage("ChatS3.FootmanAndHealer.1"));
		yield return chat.SpeakRight("face_healer", RalteNex.Localization.GetMessage("ChatS3.FootmanAndHealer.2"));
		yield return chat.SpeakRight("face_footman", RalteNex.Localization.GetMessage("ChatS3.FootmanAndHealer.3"));
		yield return chat.SpeakRight("face_footman", RalteNex.Localization.GetMessage("ChatS3.FootmanAndHealer.4"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Three bandit lines; dialogue only.
	/// </summary>
	IEnumerator ChatS3BanditsBeforeKnights()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_bandit", RalteNex.Localization.GetMessage("ChatS3.BanditsBeforeKnights.1"));
		yield return chat.SpeakRight("face_bandit", RalteNex.Localization.GetMessage("ChatS3.BanditsBeforeKnights.2"));
		yield return chat.SpeakRight("face_bandit", RalteNex.Localization.GetMessage("ChatS3.BanditsBeforeKnights.3"));
		yield return chat.Close();
	}
	
	
	
	
	/// <summary>
	/// Four lines, three from the knight; dialogue only.
	/// </summary>
	IEnumerator ChatS3KnightsCamp()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_knight", RalteNex.Localization.GetMessage("ChatS3.KnightsCamp.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS3.KnightsCamp.2"));
		yield return chat.SpeakRight("face_knight", RalteNex.Localization.GetMessage("ChatS3.KnightsCamp.3"));
		yield return chat.SpeakRight("face_knight", RalteNex.Localization.GetMessage("ChatS3.KnightsCamp.4"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// One golem line; dialogue only.
	/// </summary>
	IEnumerator ChatS3GolemsBeforeFireRain()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_golem", RalteNex.Localization.GetMessage("ChatS3.GolemsBeforeFireRain.1"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Mage, hero, mage; dialogue only.
	/// </summary>
	IEnumerator ChatS3MagesBeforeFireRain()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_mage", RalteNex.Localization.GetMessage("ChatS3.MagesBeforeFireRain.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS3.MagesBeforeFireRain.2"));
		yield return chat.SpeakRight("face_mage", RalteNex.Localization.GetMessage("ChatS3.MagesBeforeFireRain.3"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Two lines, then FireRain into spell slot 4; this is also what triggers the "fire_rain"
	/// achievement inside AddSpell.
	/// </summary>
	IEnumerator ChatS3FifthMagic()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS3.FifthMagic.1"));
		yield return chat.SpeakLeft("face_peasant", RalteNex.Localization.GetMessage("ChatS3.FifthMagic.2"));
		yield return chat.Close();
		
		yield return AddSpell("FireRain", 4, RalteNex.Localization.GetMessage("ChatS3.FifthMagic.3"));
	}
	
	
	
	
	
	/// <summary>
	/// One bandit line; dialogue only.
	/// </summary>
	IEnumerator ChatS3WolvesBeforeSpiritAltar()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_bandit", RalteNex.Localization.GetMessage("ChatS3.WolvesBeforeSpiritAltar.1"));
		yield return chat.Close();
	}
	
	
	
	
	/// <summary>
	/// Third Spirit altar, same increment, Store and "altar_spirit" reward; here the hero portrait
	/// is passed to SpeakRight.
	/// </summary>
	IEnumerator ChatS3SpiritAltarOnWolvesPath()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_hero_knight", RalteNex.Localization.GetMessage("ChatS3.SpiritAltarOnWolvesPath.1"));
		yield return chat.Close();
		
		GameData.Save.Current.Player.AttributeBonuses[GameData.PlayerAttribute.Spirit]++;
		GameData.Save.Current.Store();
		
		yield return map.ShowReward(RalteNex.Localization.GetMessage("ChatS3.SpiritAltarOnWolvesPath.2"), attributeRewardsBundle, "altar_spirit");
	}
	
	
	
	
	
	/// <summary>
	/// Vagabond archer and peon lines; dialogue only.
	/// </summary>
	IEnumerator ChatS3ArchersVagabondsBeforeLastShop()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_archer_vagabond", RalteNex.Localization.GetMessage("ChatS3.ArchersVagabondsBeforeLastShop.1"));
		yield return chat.SpeakRight("face_peon", RalteNex.Localization.GetMessage("ChatS3.ArchersVagabondsBeforeLastShop.2"));
		yield return chat.Close();
	}
	
	
	
	
	
	/// <summary>
	/// Smith line and hero reply; dialogue only.
	/// </summary>
	IEnumerator ChatS3LastShop()
	{
		Chat chat = map.OpenChat();
		yield return chat.SpeakRight("face_smith", RalteNex.Localization.GetMessage("ChatS3.LastShop.1"));
		yield return chat.SpeakLeft("face_hero_knight", RalteNex.Localization.GetMessage("ChatS3.LastShop.2"));
		yield return chat.Close();
	}
	
	
	
	#endregion
	
	
	
	/* INTERNALS */
	
	object JoinCommon(string unit, int num, string text)
	{
		// Looks up the creature by unit id, adds num of them to the player's army and stores the
		// save, all at call time; the return type object lets it hand back either
		// ShowCreatureReward's result or a Coroutine, and callers yield whichever it is.
		CreatureMetadata creature = CreatureMetadata.Find(unit);
		bool r = GameData.Save.Current.Player.AddCreatures(creature, num);
		GameData.Save.Current.Store();
		
		// Example: ("Archer", 5, text) with AddCreatures returning true returns the reward popup
		// alone; returning false starts RewardAndOpenArmy, which shows the same popup and then
		// opens the army popup, and the caller waits on that Coroutine.
		if (r)
			return map.ShowCreatureReward(text, creature, num);
		else
			return StartCoroutine(RewardAndOpenArmy(text, creature, num));
	}
	
	
	
	/// <summary>
	/// Shows the creature reward and waits for it, then creates and activates an army popup; the
	/// coroutine ends right after activation, so the calling chat resumes without waiting for that
	/// popup.
	/// </summary>
	IEnumerator RewardAndOpenArmy(string text, CreatureMetadata c, int num)
	{
		yield return map.ShowCreatureReward(text, c, num);
		
		// z = WorldMapLayers.Popup sets the popup's depth layer; Instantiate copies the
		// prototype's active state, so SetActive(true) makes the copy visible even when the
		// prototype is kept inactive.
		ArmyPopup popup = (ArmyPopup)Instantiate(map.armyPopupPrototype, new Vector3(0, 0, WorldMapLayers.Popup), Quaternion.identity);
		popup.gameObject.SetActive(true);
	}
	
	
	
	
	/// <summary>
	/// Looks the spell up by name, replaces the given slot with a new PlayerSpell holding it,
	/// stores, reports "fire_rain" when it is the FireRain class, and returns ShowSpellReward's
	/// result for the caller to yield.
	/// </summary>
	object AddSpell(string spell, int slot, string text)
	{
		Spell s = Spell.Find(spell);
		// The slot is overwritten, not appended, so calling this twice for the same slot keeps
		// only the second spell.
		GameData.Save.Current.Player.Spells[slot] = new GameData.PlayerSpell() { Spell = s };
		GameData.Save.Current.Store();
		
		// The test is on the found spell's className, not the name passed in; the null check keeps
		// a failed lookup from throwing at this line.
		if (s != null && s.className == "FireRain")
			AchievementManager.ReportAchievement("fire_rain");
		
		return map.ShowSpellReward(text, s);
	}
	
	
	
	
	
	/// <summary>
	/// Finds the item by name, appends it to the player's items flagged IsNew, sets NotifyHero,
	/// stores, and returns the item reward popup as a YieldInstruction for the caller to wait on.
	/// </summary>
	YieldInstruction AddItem(string itemName, string text)
	{
		Item item = Item.Find(itemName);
		// Items.Add appends a new entry on each call, so granting the same item twice yields two
		// entries.
		GameData.Save.Current.Player.Items.Add(new GameData.PlayerItem() { Item = item, IsNew = true });
		GameData.Save.Current.Player.NotifyHero = true;
		GameData.Save.Current.Store();
		
		// The reward art comes from the item's own iconBundle and iconSprite rather than
		// attributeRewardsBundle.
		return map.ShowItemReward(text, item, item.iconBundle, item.iconSprite);
	}
}
