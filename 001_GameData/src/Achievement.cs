/*
 * Gathers achievement identifier strings as compile-time constants, so callers can pass a named
 * field instead of a literal; the string value, not the member name, is what gets sent as the
 * identifier.
 */
using UnityEngine;

using RalteNex.GameCenter;

public static class Achievement
{
	public const string FirstFollower = "first_follower";
	public const string Social = "social";
	
	public const string Flawless = "flawless";
	public const string FrommDead = "fromm_dead";
	public const string ArakinDead = "arakin_dead";
	public const string SigurdDead = "sigurd_dead";

	public const string Champion = "champion";
	public const string Legend = "legend";

	public const string Chest = "chest";
	/// <summary>
	/// The identifier strings use their own numbering, which need not match the number in the
	/// member name: Chests holds "chest_3" and Equipped4 holds "equipped_2".
	/// </summary>
	public const string Chests = "chest_3";
	public const string Equipped1 = "equipped_1";
	public const string Equipped4 = "equipped_2";
	public const string Equipped4Best = "equipped_3";

	public const string Skill1 = "skill_1";
	public const string Skill3 = "skill_2";
	public const string SkillAll = "skill_3";
	
	public const string Speed = "speed";
	public const string FireArrow = "fire_arrow";
	public const string Defense = "defense";
	public const string Inspiration = "inspiration";
	public const string FireRain = "fire_rain";
}
