/*
 * Marks a string field that names a flag of Flags (a save variable); the editor offered them to pick.
 */
using UnityEngine;

namespace GameData
{
	public class FlagAttribute : PropertyAttribute
	{
	}
}
