/*
 * Stores one progress value in the range 0 to 1 for each achievement id and persists it through
 * SaveManager. The first read of Current loads the process-wide instance. AddAchievement and
 * FromElementary merge the same way: entries are matched by id, and progress only ever rises. The
 * list is written as id/progress dictionaries, and an empty list is written as null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RalteNex;

namespace GameData
{
	public class Achievements : IPersistentData
	{
		public const string Id = "Achievements";
		
		private static Achievements current;
		
		public List<AchievementData> data { get; private set; }
		
		public static Achievements Current
		{
			get { return current ?? ( current = Load() ); }
		}
		
		public string DataId
		{
			get { return Id; }
		}
		
		public bool  HasSlot
		{
			get { return false; }
		}
		
		private Achievements()
		{
			data = new List<AchievementData>();
		}
		
		public bool AddAchievement( string id, float progress )
		{
			if( string.IsNullOrEmpty( id ) )
				return false;
			
			// Out-of-range input is clamped, so −0.5 is stored as 0 and 2 as 1.
			progress = Mathf.Clamp01( progress );
			
			for( int idx = data.Count - 1; idx >= 0; --idx )
			{
				AchievementData ad = data[idx];
				
				// For an existing id, the result is true only if progress rises: stored 0.5 with
				// new 0.8 is written back and returns true, while new 0.3 returns false.
				if( ad.id == id )
				{
					if( progress > ad.progress )
					{
						ad.progress = progress;
						data[idx] = ad;
						return true;
					}
					return false;
				}
			}

			data.Add( new AchievementData(){ id = id, progress = progress } );
			
			return true;
		}
		
		public void Save()
		{
			GlobalSingletonBehaviour<SaveManager>.current.Save( this );
		}
		
		public ElementaryType ToElementary()
		{
			if( data.Count > 0 )
			{
				var ed = new ElementaryList( data.Count );
				foreach( var achievement in data )
				{
					ed.Add( new ElementaryDictionary()
					       {
							{ "id", achievement.id },
							{ "progress", achievement.progress },
						} );
				}
				
				if( ed.Count > 0 )
					return ed;
			}
			
			return null;
		}
		
		/// <summary>
		/// The list is cleared first, so the loaded data replaces the current list. Ids that are
		/// empty or whitespace are skipped, and duplicate ids in the data collapse to a single
		/// entry holding the highest progress.
		/// </summary>
		public void FromElementary( ElementaryType data ) {
			this.data.Clear();
			if( data != null )
			{
				if( this.data.Capacity < data.Count() )
					this.data.Capacity = data.Count();
				for( int idx = 0; idx < data.Count(); ++idx )
				{
					var ed = data.Dictionary( idx );
					
					var id = ed.String( "id" );
					
					if( id.IsNullOrWhiteSpace() )
						continue;
					
					var progress = Mathf.Clamp01( ed.Float( "progress" ) );
					
					bool found = false;
					for( int jdx = this.data.Count - 1; jdx >= 0; --jdx )
					{
						AchievementData ad = this.data[jdx];
						
						if( ad.id == id )
						{
							if( progress > ad.progress )
							{
								ad.progress = progress;
								this.data[jdx] = ad;
							}
							found = true;
							break;
						}
					}
					
					if( !found )
					{
						this.data.Add( new AchievementData(){ id = id, progress = progress } );
					}
				}
			}
		}
	
		/// <summary>
		/// Builds an empty instance and asks SaveManager to fill it.
		/// </summary>
		private static Achievements Load()
		{
			var achievements = new Achievements();
			GlobalSingletonBehaviour<SaveManager>.current.Load( achievements );
			return achievements;
		}
	}
}
