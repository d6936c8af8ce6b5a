/*
 * The world map's saved state: under "nodes", per node its config ("enabled", "events", "scripts"),
 * per event its config and the "notifications" battles leave for it; "heroNode"/"heroNodePrev".
 */
using RalteNex;

namespace GameData
{
	public class WorldMapData
	{
		public ElementaryDictionary data { get; private set; }

		public WorldMapData()
		{
			data = new ElementaryDictionary();
		}

		/// <summary>
		/// Appends a notification for an event; the world map hands it to the event when it opens.
		/// </summary>
		public void NotifyEvent( string node, string eventName, ElementaryType notification )
		{
			var eventData = data.DictionaryW( "nodes" ).DictionaryW( node ).DictionaryW( "events" ).DictionaryW( eventName );
			var notifications = eventData.List( "notifications" );
			if( notifications == null )
				eventData[ "notifications" ] = notifications = new ElementaryList();
			notifications.Add( notification );
		}

		public void FromElementary( ElementaryType data )
		{
			this.data = data.Dictionary() ?? new ElementaryDictionary();
		}
	}
}
