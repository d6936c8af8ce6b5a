/*
 * The game in progress of the current save slot: the hero (one Player instance for the whole run),
 * progress counters, the world map's state and the story variables. Store() writes it to the slot;
 * SaveManager.ReloadSlotData() fills it again when the slot changes.
 */
using RalteNex;

namespace GameData
{
	public class Save : IPersistentData
	{
		public const string Id = "Save";

		private static Save current;

		public static Save Current
		{
			get { return current ?? ( current = Load() ); }
		}

		public Player Player { get; private set; }
		public Progress Progress { get; private set; }
		public WorldMapData WorldMap { get; private set; }
		public Variables Variables { get; private set; }

		public string DataId
		{
			get { return Id; }
		}

		public bool HasSlot
		{
			get { return true; }
		}

		private Save()
		{
			Player = new Player();
			Progress = new Progress();
			WorldMap = new WorldMapData();
			Variables = new Variables();
		}

		public void Store()
		{
			GlobalSingletonBehaviour<SaveManager>.current.Save( this );
		}

		public ElementaryType ToElementary()
		{
			return new ElementaryDictionary()
			{
				{ "player", Player.ToElementary() },
				{ "progress", Progress.ToElementary() },
				{ "worldMap", WorldMap.data },
				{ "variables", Variables.Data },
			};
		}

		public void FromElementary( ElementaryType data )
		{
			Player.FromElementary( data.Dictionary( "player" ) );
			Progress.FromElementary( data.Dictionary( "progress" ) );
			WorldMap.FromElementary( data.Dictionary( "worldMap" ) );
			Variables.FromElementary( data.Dictionary( "variables" ) );
		}

		/// <summary>
		/// The hero stored in a slot, read without switching to it; null for an empty slot.
		/// </summary>
		public static Player PeekPlayerAtSlot( int slot )
		{
			var data = GlobalSingletonBehaviour<SaveManager>.current.Load( SaveManager.MakeSlotName( Id, slot ) );
			if( data == null )
				return null;
			var player = new Player();
			player.FromElementary( data.Dictionary( "player" ) );
			return player;
		}

		private static Save Load()
		{
			var save = new Save();
			GlobalSingletonBehaviour<SaveManager>.current.Load( save );
			return save;
		}
	}
}
