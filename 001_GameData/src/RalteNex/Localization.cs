/*
 * The game's texts. Each locale has a strings file shipped as the resource "Localization/<code>"
 * (GetLocaleCode): a JSON object of sections, each an object of keys to texts, so the message
 * "Popups.RunTooSoon" is key "RunTooSoon" of section "Popups". A locale without a file uses English;
 * a missing message gives its own id.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace RalteNex
{
	public static class Localization
	{
		private const string DefaultCode = "en";

		private static readonly Dictionary<SystemLanguage, string> Codes = new Dictionary<SystemLanguage, string>()
		{
			{ SystemLanguage.English, "en" }, { SystemLanguage.Russian, "ru" }, { SystemLanguage.German, "de" },
			{ SystemLanguage.French, "fr" }, { SystemLanguage.Italian, "it" }, { SystemLanguage.Spanish, "es" },
			{ SystemLanguage.Japanese, "ja" }, { SystemLanguage.Chinese, "zh" }, { SystemLanguage.Portuguese, "pt" },
			{ SystemLanguage.Bulgarian, "bg" }, { SystemLanguage.Czech, "cs" }, { SystemLanguage.Danish, "da" },
			{ SystemLanguage.Dutch, "nl" }, { SystemLanguage.Finnish, "fi" }, { SystemLanguage.Hungarian, "hu" },
			{ SystemLanguage.Korean, "ko" }, { SystemLanguage.Norwegian, "no" }, { SystemLanguage.Polish, "pl" },
			{ SystemLanguage.Romanian, "ro" }, { SystemLanguage.Swedish, "sv" }, { SystemLanguage.Thai, "th" },
			{ SystemLanguage.Turkish, "tr" },
		};

		private static string loadedCode;
		private static ElementaryType strings;

		/// <summary>
		/// The game language chosen in Steam; English when Steam gives none the game knows.
		/// </summary>
		public static SystemLanguage currentLocale
		{
			get
			{
				var locale = GlobalSingletonBehaviour<SteamManager>.current.currentLocale;
				return locale != SystemLanguage.Unknown ? locale : SystemLanguage.English;
			}
		}

		public static string GetLocaleCode(SystemLanguage locale)
		{
			string code;
			return Codes.TryGetValue(locale, out code) ? code : DefaultCode;
		}

		/// <summary>
		/// Makes the texts of a section ready for the current locale; false when it has none.
		/// </summary>
		public static bool Load(string section)
		{
			var code = GetLocaleCode(currentLocale);
			if (code != loadedCode)
			{
				var file = Resources.Load("Localization/" + code) as TextAsset ?? Resources.Load("Localization/" + DefaultCode) as TextAsset;
				strings = file != null ? ElementaryType.ReadJson(new JsonReader(file.text)) : null;
				loadedCode = code;
				if (file == null)
					Debug.LogError("No strings file for locale " + code);
			}
			return strings.Dictionary(section) != null;
		}

		public static string GetMessage(string id)
		{
			if (string.IsNullOrEmpty(id))
				return id;
			var dot = id.IndexOf('.');
			var section = dot >= 0 ? id.Substring(0, dot) : id;
			Load(section);
			return strings.Dictionary(section).String(id.Substring(dot + 1)) ?? id;
		}
	}
}
