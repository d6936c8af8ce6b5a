/*
 * Keeps the game's records as JSON files in the data folder (Application.persistentDataPath), one
 * file per record name. Data with a slot (IPersistentData.HasSlot) is stored per save slot under
 * MakeSlotName(DataId, currentSlot); the rest (Achievements) is shared by all slots. Saving a null
 * record deletes it.
 */
using System.Collections.Generic;
using System.IO;
using LitJson;
using RalteNex;
using UnityEngine;

namespace GameData
{
	public class SaveManager : GlobalSingletonBehaviour<SaveManager>
	{
		public const int SlotCount = 3;

		// Static, like the data they serve (Save.Current, Achievements.Current).
		private static int slot;
		private static readonly List<IPersistentData> slotData = new List<IPersistentData>();

		public int currentSlot
		{
			get { return slot; }
			set { slot = Mathf.Clamp( value, 0, SlotCount - 1 ); }
		}

		public static string MakeSlotName( string name, int slot )
		{
			return name + "_" + slot;
		}

		public void Save( string name, ElementaryType data )
		{
			var path = GetPath( name );
			if( data == null )
			{
				if( File.Exists( path ) )
					File.Delete( path );
				return;
			}
			var writer = new JsonWriter() { PrettyPrint = true };
			data.WriteJson( writer );
			Directory.CreateDirectory( Application.persistentDataPath );
			File.WriteAllText( path, writer.ToString() );
		}

		public ElementaryType Load( string name )
		{
			var path = GetPath( name );
			return File.Exists( path ) ? ElementaryType.ReadJson( new JsonReader( File.ReadAllText( path ) ) ) : null;
		}

		public void Save( IPersistentData data )
		{
			Save( GetName( data ), data.ToElementary() );
		}

		/// <summary>
		/// Fills data from its record; data with a slot is filled again by ReloadSlotData.
		/// </summary>
		public void Load( IPersistentData data )
		{
			if( data.HasSlot && !slotData.Contains( data ) )
				slotData.Add( data );
			data.FromElementary( Load( GetName( data ) ) );
		}

		/// <summary>
		/// Fills the loaded slot data again from the records of the current slot.
		/// </summary>
		public void ReloadSlotData()
		{
			foreach( var data in slotData )
				data.FromElementary( Load( GetName( data ) ) );
		}

		private string GetName( IPersistentData data )
		{
			return data.HasSlot ? MakeSlotName( data.DataId, slot ) : data.DataId;
		}

		private static string GetPath( string name )
		{
			return Path.Combine( Application.persistentDataPath, name + ".json" );
		}
	}
}
