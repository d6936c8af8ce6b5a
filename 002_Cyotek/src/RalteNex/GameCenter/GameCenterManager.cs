/*
 * Scene singleton component built on GlobalSingletonBehaviour that marks itself ready when Unity
 * calls Start. The score, achievement and request methods have empty bodies, and isAuthenticated
 * always returns true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RalteNex.GameCenter
{
	public class GameCenterManager : GlobalSingletonBehaviour<GameCenterManager>
	{
		bool _isInitialized;
		Queue<Report> _reports;
		public Action onInitialized;

		public GameCenterManager()
		{
		}
		
		public static bool isAuthenticated
		{
			get { return true; }
		}

		public bool isInitialized
		{
			get { return _isInitialized; }
		}

		public override void DoAwake()
		{
		}
		
		// Use this for initialization
		public void Start ()
		{
			_isInitialized = true;
			// The callback is cleared after running, so each handler fires once; handlers attached
			// after Start are not invoked, and isInitialized shows whether that point has passed.
			if (onInitialized != null) { onInitialized(); onInitialized = null; }
		}

		public void ReportScore(string leaderboard, long value) 
		{	
		}

		public void ReportAchievement(string achievment, float progress, bool hidden)
		{	
		}
		
		public void RequestAchievements(GameCenterRequestAchievementsCallback callback)
		{	
		}

		protected override string ResolveGameObjectName()
		{
			return "PPGameCenterManager";
		}
		
		struct Report
		{
			public int Type;
			public string Id;
			public long Value;
			public float Value2;
		}
    }
}
