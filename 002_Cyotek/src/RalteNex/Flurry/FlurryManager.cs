/*
 * Holds a single lazily created instance reached through current, and the private constructor
 * blocks any other instance. StartSession and both LogEvent overloads have empty bodies, so every
 * call returns without effect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RalteNex.Flurry
{
    public sealed class FlurryManager
    {
        private static FlurryManager _current = null;
        private bool _started = false;

        private FlurryManager()
        {
        }

        public static FlurryManager current
        {
            get { return _current ?? (_current = new FlurryManager()); }
        }
		
		public void StartSession(string appId, bool enableCrashAnalytics)
		{
		}

        public void LogEvent(string eventName, Dictionary<string,string> parameters)
        {
        }

        public void LogEvent(string eventName, params string[] parameters)
        {
        }
    }
}
