/*
 * Platform services: opening a web page and the game's version, both through the engine.
 */
using UnityEngine;

namespace RalteNex
{
	public static class PlatformUtilities
	{
		/// <summary>
		/// Opens url in the browser; false when there is no url to open.
		/// </summary>
		public static bool OpenUrl(string url)
		{
			if (string.IsNullOrEmpty(url))
				return false;
			Application.OpenURL(url);
			return true;
		}

		public static string GetVersion()
		{
			return Application.version;
		}
	}
}
