/*
 * Five player attributes, numbered 0 to 4 from Leadership to Knowledge.
 */
using UnityEngine;

namespace GameData
{
	public enum PlayerAttribute
	{
		Leadership, Attack, Endurance, Spirit, Knowledge
	}
}
