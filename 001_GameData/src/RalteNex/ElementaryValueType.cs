/*
 * What an ElementaryType node holds: a scalar of one of four kinds, a list or a dictionary.
 */
namespace RalteNex
{
	public enum ElementaryValueType
	{
		Bool, Int, Float, String, List, Dictionary
	}
}
