/*
 * Shows the player's gold as text, refreshing it once at start and on each gold change while
 * enabled.
 */
using UnityEngine;

public class WorldMapGoldBar : MonoBehaviour
{
	public TextMesh goldText;
	
	void Start()
	{
		HandleGoldChanged(null, null);
	}
	
	void OnEnable()
	{
		GameData.Save.Current.Player.GoldChanged += HandleGoldChanged;
	}
	
	void OnDisable()
	{
		GameData.Save.Current.Player.GoldChanged -= HandleGoldChanged;
	}
	
	void HandleGoldChanged(object sender, System.EventArgs e)
	{
		var player = GameData.Save.Current.Player;
		goldText.text = player.Gold.ToString();
	}
}
