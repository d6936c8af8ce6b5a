/*
 * A lazily created singleton whose logging methods have empty bodies, so every call returns
 * without recording anything.
 */
using RalteNex.Flurry;

public sealed class StatisticsManager
{
	StatisticsManager()
	{
	}

	static StatisticsManager _current;
	public static StatisticsManager current { get { return _current ?? (_current = new StatisticsManager()); } }

	/// <summary>
	/// Creates the instance eagerly; it does nothing if current has already made one.
	/// </summary>
	public static void Initialize()
	{
		if (_current == null)
		{
			_current = new StatisticsManager();
		}
	}

	FlurryManager _flurry;

	public void LogBanner(string id)
	{
	}

	public void LogNewGame(int difficulty)
	{
	}

	public void LogCrossPromoTap()
	{
	}

	public void LogBannerShow(int version, string banner)
	{
	}

	public void LogBannerOpen(int version, string banner)
	{
	}

	public void LogLevel(string name, int difficulty)
	{
	}
}
