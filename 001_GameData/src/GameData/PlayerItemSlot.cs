/*
 * Four equipment slots, numbered 0 to 3: helmet, weapon, belt and armor.
 */
using UnityEngine;

namespace GameData
{
	public enum PlayerItemSlot
	{
		Helmet, Weapon, Belt, Armor
	}
}
