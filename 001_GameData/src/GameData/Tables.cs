/*
 * The game's fixed tables, shipped as code: XP and leadership per hero level, the hero attributes
 * with the bonus each attribute level adds, the danger icon a world-map battle shows for its power
 * against the hero's army, and the settings of the three difficulties (easy, normal, hard).
 */
using RalteNex;

namespace GameData
{
	public static class Tables
	{
		public struct LevelInfo
		{
			/// <summary>XP at which this level ends (Levels[0]: 0, where level 1 starts).</summary>
			public int XP;
			/// <summary>The hero's leadership at this level.</summary>
			public int Leadership;

			public LevelInfo( int xp, int leadership )
			{
				XP = xp;
				Leadership = leadership;
			}
		}

		public class AttributeInfo
		{
			public readonly PlayerAttribute Attribute;
			/// <summary>Sprite of the attribute's icon.</summary>
			public readonly string Icon;
			/// <summary>Bonuses[0]: the value at attribute level 0; Bonuses[n]: what level n adds.</summary>
			public readonly int[] Bonuses;

			public AttributeInfo( PlayerAttribute attribute, int baseValue, int perLevel )
			{
				Attribute = attribute;
				Icon = attribute.ToString().ToLowerInvariant();
				Bonuses = new int[ MaxAttributeLevel + 1 ];
				Bonuses[ 0 ] = baseValue;
				for( int i = 1; i < Bonuses.Length; ++i )
					Bonuses[ i ] = perLevel;
			}

			public string GetLocalizedTitle()
			{
				return Localization.GetMessage( "Attributes." + Attribute + ".Title" );
			}

			public string GetLocalizedDescription()
			{
				return Localization.GetMessage( "Attributes." + Attribute + ".Description" );
			}
		}

		public struct BattleDangerInfo
		{
			/// <summary>Highest battle power / army power ratio the icon stands for (the last entry: any).</summary>
			public float factor;
			public string icon;

			public BattleDangerInfo( float factor, string icon )
			{
				this.factor = factor;
				this.icon = icon;
			}
		}

		public class DifficultyInfo
		{
			/// <summary>Enemy armies are scaled by this (1: unchanged), plus an extra that goes from
			/// armyExtraMinFactor for armies of at most armyExtraMinLeadership to armyExtraMaxFactor from
			/// armyExtraMaxLeadership on.</summary>
			public float armyFactor;
			public int armyExtraMinLeadership;
			public int armyExtraMaxLeadership;
			public float armyExtraMinFactor;
			public float armyExtraMaxFactor;
			/// <summary>Share of the slain enemies' worth paid as gold after a victory.</summary>
			public float goldIncomeFactor;
			/// <summary>Share of the slain enemies' worth paid back after a defeat.</summary>
			public float compensationFactor;
		}

		/// <summary>Attribute levels a level-up can reach: up to 10 level-ups of at most 2 each, with room.</summary>
		private const int MaxAttributeLevel = 24;

		/// <summary>Indexed by the hero's level, 1 to 11; Levels[0] is where level 1 starts.</summary>
		public static readonly LevelInfo[] Levels =
		{
			new LevelInfo( 0, 100 ),
			new LevelInfo( 50, 100 ),
			new LevelInfo( 150, 130 ),
			new LevelInfo( 300, 160 ),
			new LevelInfo( 500, 200 ),
			new LevelInfo( 800, 240 ),
			new LevelInfo( 1200, 290 ),
			new LevelInfo( 1700, 340 ),
			new LevelInfo( 2300, 400 ),
			new LevelInfo( 3000, 470 ),
			new LevelInfo( 4000, 550 ),
			new LevelInfo( 5500, 650 ),
		};

		/// <summary>Indexed by (int)PlayerAttribute. Leadership comes from the level (Levels) and bonuses only.</summary>
		public static readonly AttributeInfo[] Attributes =
		{
			new AttributeInfo( PlayerAttribute.Leadership, 0, 0 ),
			new AttributeInfo( PlayerAttribute.Attack, 0, 1 ),
			new AttributeInfo( PlayerAttribute.Endurance, 0, 1 ),
			new AttributeInfo( PlayerAttribute.Spirit, 0, 1 ),
			new AttributeInfo( PlayerAttribute.Knowledge, 0, 1 ),
		};

		public static readonly BattleDangerInfo[] BattleDanger =
		{
			new BattleDangerInfo( 0.6f, "danger_low" ),
			new BattleDangerInfo( 1.0f, "danger_medium" ),
			new BattleDangerInfo( 1.5f, "danger_high" ),
			new BattleDangerInfo( float.MaxValue, "danger_deadly" ),
		};

		public static readonly DifficultyInfo[] Difficulties =
		{
			new DifficultyInfo() { armyFactor = 0.75f, armyExtraMinLeadership = 100, armyExtraMaxLeadership = 1000,
				armyExtraMinFactor = 0f, armyExtraMaxFactor = 0f, goldIncomeFactor = 0.6f, compensationFactor = 0.3f },
			new DifficultyInfo() { armyFactor = 1f, armyExtraMinLeadership = 100, armyExtraMaxLeadership = 1000,
				armyExtraMinFactor = 0f, armyExtraMaxFactor = 0f, goldIncomeFactor = 0.5f, compensationFactor = 0.2f },
			new DifficultyInfo() { armyFactor = 1.25f, armyExtraMinLeadership = 100, armyExtraMaxLeadership = 1000,
				armyExtraMinFactor = 0.15f, armyExtraMaxFactor = 0f, goldIncomeFactor = 0.4f, compensationFactor = 0.15f },
		};
	}
}
