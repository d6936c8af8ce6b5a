/*
 * Static TestFlight entry points whose bodies are all empty, so each call returns at once and has
 * no effect.
 */
namespace TestFlightUnity
{
	public static class TestFlight
	{
		public static void TakeOff(string token)
		{
		}

		public static void PassCheckpoint(string checkpoint)
		{
		}

		public static void AddCustomEnvironmentInformation(string info, string key)
		{
		}

		public static void SendFeedback(string feedback)
		{
		}

		public static void Log(string msg)
		{
		}

		public static void Crash()
		{
		}
	}
}
