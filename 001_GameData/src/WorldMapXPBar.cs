/*
 * Shows the player's level, their XP over the next level's threshold, and a fill bar cropped from
 * the right by the share of the current level not yet earned. It refreshes in Start and whenever
 * XPChanged fires while the component is enabled.
 */
using UnityEngine;

using GameData;

public class WorldMapXPBar : MonoBehaviour
{
	public TextMesh levelText;
	public TextMesh xpText;
	public PPCroppedSprite xpFill;

	void Start()
	{
		// The handler ignores its arguments, so nulls are enough for the first fill.
		HandleXPChanged(null, null);
	}

	void OnEnable()
	{
		Save.Current.Player.XPChanged += HandleXPChanged;
	}

	void OnDisable()
	{
		Save.Current.Player.XPChanged -= HandleXPChanged;
	}

	void HandleXPChanged(object sender, System.EventArgs e)
	{
		GameData.Player player = Save.Current.Player;
		
		levelText.text = player.Level.ToString();
		xpText.text = player.XP.ToString() + "/" + Tables.Levels[player.Level].XP;
		
		// Level XP values are treated as running totals, so progress is XP minus the previous
		// level's total, clamped to between 0 and maxXP. For example, thresholds of 100 and 250
		// with 190 XP give 90 of 150, which crops 40 percent of the width.
		int maxXP = Tables.Levels[player.Level].XP - Tables.Levels[player.Level-1].XP;
		int xpAdd = Mathf.Max(0, Mathf.Min(maxXP, player.XP - Tables.Levels[player.Level - 1].XP));
		
		Rect area = xpFill.GetSpriteArea();
		xpFill.crop.right = Mathf.FloorToInt(area.width * (maxXP - xpAdd) / maxXP);
		xpFill.UpdateCrop();
	}
	
}
