using System;
using RalteNex;

/// <summary>
/// Creature offer different attribute values. Each attribute calculates from creature properties and stack effects gathered for the turn.
/// </summary>
[Serializable]
public sealed class CreatureAttributes
{
	public const string SkipTurn = "skipTurn";
	public const string CantMove = "cantMove";
	public const string NoEnemyRetaliation = "noEnemyRetaliation";
	
	// Health points. This is health points per single creature and stack hitpoints calculates as sum of hit points of each creature.
	public int maxHitPoints = 0;
	// Initiative affects turn order.
	public int initiative = 0;
	// Squares to pass in single step.
	public int speed = 0;
	// Physical damage resistance rate. When value is 0 damage is not reducing.
	public int physicalDefense = 0;
	// Magical damage resisance rate. When value is 0 damage is not reducing.
	public int magicalDefense = 0;
	
	// Coefficient of damage. This value is affected by stack effects.
	[NonSerialized] public float damageFactor = 1.0f;
	// Miscellaneous enumeration of custom attributes affected by effects or creature features.
	[NonSerialized] public readonly ElementaryDictionary custom = new ElementaryDictionary();
	
	/// <summary>
	/// Actual move speed: zero while the cantMove attribute is set.
	/// </summary>
	public int effectiveSpeed
	{
		get
		{
			return custom.Bool(CantMove, false) ? 0 : speed;
		}
	}
	
	public void Assign(CreatureAttributes source)
	{
		maxHitPoints = source.maxHitPoints;
		speed = source.speed;
		initiative = source.initiative;
		physicalDefense = source.physicalDefense;
		magicalDefense = source.magicalDefense;
		damageFactor = source.damageFactor;
		
		custom.Clear();
		
		foreach (var kv in source.custom)
		{
			custom[kv.Key] = kv.Value;
		}
	}
}
