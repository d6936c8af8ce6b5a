/*
 * Three placements for a shop item icon, numbered 0 to 2.
 */
using UnityEngine;

public enum ShopItemIconPosition
{
	Center,
	Bottom,
	TopRightSkipPriceLabel
}
