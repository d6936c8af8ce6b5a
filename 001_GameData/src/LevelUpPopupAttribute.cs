/*
 * One level-up option. It keeps the attribute and increment for the tap handler and shows the
 * total bonus gained over the next `increment` levels.
 */
using UnityEngine;
using GameData;
using RalteNex;

public class LevelUpPopupAttribute : MonoBehaviour
{
	public TextMesh title;
	public TextMesh value;
	public PPSprite	icon;
	public TextMesh	description;

	public PlayerAttribute	attribute { get; private set; }
	public int increment { get; private set; }

	public void Configure(GameData.Player player, PlayerAttribute attr, int increment)
	{
		attribute = attr;
		this.increment = increment;
		int attrIdx = (int)attr;
		int attrLvl = player.AttributeLevels[attr];
		int attrVal = 0;
		// Sums the table bonuses just above the current level: level 3 with increment 2 adds
		// Bonuses[4] + Bonuses[5]. The table must reach index level + increment.
		for (int i = 1; i <= increment; i++)
		{
			attrVal += Tables.Attributes[attrIdx].Bonuses[attrLvl + i];
		}
		title.text = Tables.Attributes[attrIdx].GetLocalizedTitle();
		value.text = "+" + attrVal;
		description.text = RalteNex.PPText.Wrap(Tables.Attributes[attrIdx].GetLocalizedDescription(), 22);
		icon.Play(Tables.Attributes[attrIdx].Icon);
	}
}
