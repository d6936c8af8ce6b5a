/*
 * Progress of a run: the chosen difficulty and the lowest one a battle was won at, the losing streak
 * behind the offer to lower the difficulty, tutorials done, creatures met and achievement counters.
 */
using System.Collections.Generic;
using RalteNex;

namespace GameData
{
	public class Progress
	{
		public int difficulty;
		/// <summary>
		/// Lowest difficulty recorded so far; UpdateMinDifficulty only lowers it, so difficulty 2,
		/// then 1, then 2 again leaves it at 1.
		/// </summary>
		public int minDifficulty;
		public int consecutiveLosses;
		public int difficultyFallbackSkipped;
		public bool disableTutorial;
		public int chestsPicked;
		public int unitsInspired;
		public int fireArrowDamageDealt;
		public int armorUsed;
		public int speedUsed;
		public readonly List<string> completedTutorials = new List<string>();
		public readonly List<string> encounteredCreatures = new List<string>();

		/// <summary>
		/// Both difficulty fields take the chosen value and the two loss counters restart at zero.
		/// </summary>
		public void InitializeDifficulty( int difficulty )
		{
			this.difficulty = minDifficulty = difficulty;
			consecutiveLosses = 0;
			difficultyFallbackSkipped = 0;
		}

		public void UpdateMinDifficulty()
		{
			if( difficulty < minDifficulty )
				minDifficulty = difficulty;
		}

		public ElementaryType ToElementary()
		{
			// Writes every field under its own key; the string lists are copied through arrays
			// into new ElementaryLists.
			return new ElementaryDictionary()
			{
				{ "difficulty", difficulty },
				{ "minDifficulty", minDifficulty },
				{ "consecutiveLosses", consecutiveLosses },
				{ "difficultyFallbackSkipped", difficultyFallbackSkipped },
				{ "disableTutorial", disableTutorial },
				{ "chestsPicked", chestsPicked },
				{ "unitsInspired", unitsInspired },
				{ "fireArrowDamageDealt", fireArrowDamageDealt },
				{ "armorUsed", armorUsed },
				{ "speedUsed", speedUsed },
				{ "completedTutorials", new ElementaryList( completedTutorials.Count ).AddArray( completedTutorials.ToArray(), x => x ) },
				{ "encounteredCreatures", new ElementaryList( encounteredCreatures.Count ).AddArray( encounteredCreatures.ToArray(), x => x ) },
			};
		}

		public void FromElementary( ElementaryType data )
		{
			difficulty = data.Int( "difficulty", 0 );
			// A record without minDifficulty takes the difficulty just read, so difficulty has to
			// be read first.
			minDifficulty = data.Int( "minDifficulty", difficulty );
			consecutiveLosses = data.Int( "consecutiveLosses", 0 );
			difficultyFallbackSkipped = data.Int( "difficultyFallbackSkipped", 0 );
			disableTutorial = data.Bool( "disableTutorial", false );
			chestsPicked = data.Int( "chestsPicked", 0 );
			unitsInspired = data.Int( "unitsInspired", 0 );
			fireArrowDamageDealt = data.Int( "fireArrowDamageDealt", 0 );
			armorUsed = data.Int( "armorUsed", 0 );
			speedUsed = data.Int( "speedUsed", 0 );
			ReadStrings( data.List( "completedTutorials" ), completedTutorials );
			ReadStrings( data.List( "encounteredCreatures" ), encounteredCreatures );
		}

		/// <summary>
		/// Replaces the contents of strings in place, keeping the same readonly list object;
		/// entries are read by index as strings.
		/// </summary>
		private static void ReadStrings( ElementaryList list, List<string> strings )
		{
			strings.Clear();
			for( int i = 0; i < list.Count(); ++i )
				strings.Add( list.String( i ) );
		}
	}
}
