/*
 * Serializable pair of an attribute and the amount an item adds to it.
 */
using System;
using GameData;

[Serializable]
public class ItemAttributeBonus
{
	public PlayerAttribute	attribute;
	public int				value;
}
