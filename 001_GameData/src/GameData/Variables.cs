/*
 * The story's named variables (flags such as abilities learned, see Flags), saved with the run.
 */
using RalteNex;

namespace GameData
{
	public class Variables
	{
		public ElementaryDictionary Data { get; private set; }

		public Variables()
		{
			Data = new ElementaryDictionary();
		}

		public void FromElementary( ElementaryType data )
		{
			Data = data.Dictionary() ?? new ElementaryDictionary();
		}
	}
}
