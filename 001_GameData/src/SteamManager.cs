/*
 * Starts Steam when the game loads. It quits the application if Steam must relaunch it, if the
 * Steam library is missing or if initialization fails. Afterwards it pumps Steam callbacks roughly
 * once a second and maps the game's Steam language to a SystemLanguage. It shuts Steam down on
 * destroy.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

public class SteamManager : GlobalSingletonBehaviour<SteamManager>
{
	const float UpdateDelta = 0.95f;
	const uint AppId = 0;

	/// <summary>
	/// Keys match Steam language names case-insensitively; both Chinese variants map to Chinese,
	/// and brazilian maps to Portuguese.
	/// </summary>
	static readonly Dictionary<string, SystemLanguage> Languages = new Dictionary<string, SystemLanguage>(24, System.StringComparer.OrdinalIgnoreCase)
	{
		{ "english", SystemLanguage.English },
		{ "russian", SystemLanguage.Russian },
		{ "german", SystemLanguage.German },
		{ "french", SystemLanguage.French },
		{ "italian", SystemLanguage.Italian },
		{ "spanish", SystemLanguage.Spanish },
		{ "japanese", SystemLanguage.Japanese },
		{ "tchinese", SystemLanguage.Chinese },
		{ "schinese", SystemLanguage.Chinese },
		{ "brazilian", SystemLanguage.Portuguese },
		{ "bulgarian", SystemLanguage.Bulgarian },
		{ "czech", SystemLanguage.Czech },
		{ "danish", SystemLanguage.Danish },
		{ "dutch", SystemLanguage.Dutch },
		{ "finnish", SystemLanguage.Finnish },
		{ "hungarian", SystemLanguage.Hungarian },
		{ "koreana", SystemLanguage.Korean },
		{ "norwegian", SystemLanguage.Norwegian },
		{ "polish", SystemLanguage.Polish },
		{ "portuguese", SystemLanguage.Portuguese },
		{ "romanian", SystemLanguage.Romanian },
		{ "swedish", SystemLanguage.Swedish },
		{ "thai", SystemLanguage.Thai },
		{ "turkish", SystemLanguage.Turkish }
	};

	float _delta;

	public bool isAvailable { get; private set; }

	public SystemLanguage currentLocale
	{
		get
		{
			if (!this.isAvailable)
				return SystemLanguage.Unknown;
			string language = SteamApps.GetCurrentGameLanguage();
			// A missing or unlisted language, like any call made without Steam, gives
			// SystemLanguage.Unknown.
			if (string.IsNullOrEmpty(language) || !Languages.TryGetValue(language, out var locale))
				return SystemLanguage.Unknown;
			return locale;
		}
	}

	public override void DoAwake()
	{
		try
		{
			// True when the game was not started through Steam; Steam then relaunches it, so this
			// instance quits.
			if (SteamAPI.RestartAppIfNecessary(new AppId_t(AppId)))
			{
				Application.Quit();
				return;
			}
		}
		catch (System.DllNotFoundException e)
		{
			Debug.LogError("[Steamworks] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);
			Application.Quit();
			return;
		}

		this.isAvailable = SteamAPI.Init();

		if (!this.isAvailable)
		{
			Debug.LogError("[Steamworks] SteamAPI_Init() failed", this);
			Application.Quit();
			return;
		}

		// Routes Steam's warning text to the Unity console.
		SteamClient.SetWarningMessageHook(SteamApiDebugTextHook);
	}

	public override void DoDestroy()
	{
		// Shuts Steam down only once, because the flag is cleared afterwards.
		if (this.isAvailable)
		{
			SteamAPI.Shutdown();
			this.isAvailable = false;
		}
	}

	static void SteamApiDebugTextHook(int nSeverity, System.Text.StringBuilder pchDebugText)
	{
		Debug.LogWarning(pchDebugText);
	}

	void Update()
	{
		if (!this.isAvailable)
			return;

		_delta += Time.deltaTime;
		// Steam callbacks, including those the achievement manager registers, fire only here.
		// Resetting to 0 drops the leftover time, so at 60 FPS they run about every 0.95–0.97 s.
		if (_delta >= UpdateDelta)
		{
			_delta = 0;
			SteamAPI.RunCallbacks();
		}
	}
}
