/*
 * Contract for data keyed by DataId that converts itself to and from ElementaryType.
 */
using UnityEngine;

using RalteNex;

namespace GameData
{
	public interface IPersistentData
	{
		string DataId { get; }
		bool HasSlot { get; }
		
		ElementaryType ToElementary();
		void FromElementary(ElementaryType data);
	}
}
