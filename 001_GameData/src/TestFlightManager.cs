/*
 * A global singleton whose checkpoint and crash hooks have empty bodies.
 */
using System;
using TestFlightUnity;
using UnityEngine;

using Environment = System.Environment;

public class TestFlightManager : GlobalSingletonBehaviour<TestFlightManager>
{
	public override void DoAwake()
	{
	}

	public override void DoDestroy()
	{
		base.DoDestroy();
	}

	/// <summary>
	/// Formats an entry as type, colon, condition, newline and stack trace, then passes it to
	/// TestFlight.Log.
	/// </summary>
	static void LogCallback(string condition, string stackTrace, LogType type)
	{
		TestFlight.Log(type + ": " + condition + Environment.NewLine + stackTrace);
	}

	public void Checkpoint(string name)
	{
	}

	public void Crash()
	{
	}
}
