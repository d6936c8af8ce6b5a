/*
 * Names of the save variables (Save.Current.Variables.Data) that act as flags. Abilities: the
 * creature special abilities the hero can learn, one flag each (the "skill" achievements count them).
 */
namespace GameData
{
	public static class Flags
	{
		public const string PeasantSpecialEnabled = "PeasantSpecialEnabled";
		public const string ArcherSpecialEnabled = "ArcherSpecialEnabled";
		public const string ScoutSpecialEnabled = "ScoutSpecialEnabled";
		public const string HealerSpecialEnabled = "HealerSpecialEnabled";
		public const string FootmanSpecialEnabled = "FootmanSpecialEnabled";

		public static readonly string[] Abilities =
		{
			PeasantSpecialEnabled, ArcherSpecialEnabled, ScoutSpecialEnabled, HealerSpecialEnabled, FootmanSpecialEnabled,
		};
	}
}
