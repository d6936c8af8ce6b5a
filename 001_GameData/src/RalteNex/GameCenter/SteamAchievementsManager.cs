/*
 * Unlocks Steam achievements once the user's stats have arrived. Start polls until a stats request
 * succeeds. OnUserStatsReceived then marks the manager initialized and replays reports queued
 * before that point. LateUpdate stores the stats at most once per frame after any unlock.
 * RequestAchievements separately reads every achievement through a one-shot handler and passes the
 * list to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Steamworks;

namespace RalteNex.GameCenter
{
	public class SteamAchievementsManager : GlobalSingletonBehaviour<SteamAchievementsManager>
	{
		public bool isInitialized { get; private set; }

		public bool isAvailable { get { return SteamManager.current.isAvailable; } }

		Queue<Report> _reports = new Queue<Report>();
		CGameID _gameId;
		Callback<UserStatsReceived_t> _userStatsReceivedCallback;
		/// <summary>
		/// Each unlock sets this and LateUpdate clears it, so several unlocks in one frame share a
		/// single StoreStats call.
		/// </summary>
		bool _store;

		public Action onInitialized;

		public override void DoAwake()
		{
			if (SteamManager.current.isAvailable)
			{
				_gameId = new CGameID(SteamUtils.GetAppID());
			}
		}

		IEnumerator Start()
		{
			// Without Steam the manager counts as initialized at once, so onInitialized still
			// runs.
			if (!SteamManager.current.isAvailable)
			{
				this.isInitialized = true;
				if (this.onInitialized != null)
				{
					this.onInitialized.Invoke();
					this.onInitialized = null;
				}
				yield break;
			}
			this._userStatsReceivedCallback = Callback<UserStatsReceived_t>.Create(this.OnUserStatsReceived);
			// Retries each frame until the user is logged on and the request is accepted;
			// initialization itself finishes in OnUserStatsReceived.
			while (!this.isInitialized)
			{
				if (SteamUser.BLoggedOn())
				{
					if (SteamUserStats.RequestCurrentStats())
					{
						break;
					}
				}
				yield return null;
			}
		}

		void LateUpdate()
		{
			if (_store)
			{
				SteamUserStats.StoreStats();
				_store = false;
			}
		}

		public void ReportAchievement(string achievement, float progress)
		{
			float percentage;
			if (progress <= 0)
			{
				percentage = 0;
			}
			else if (progress >= 100)
			{
				percentage = 100;
			}
			else
			{
				// Values strictly between 0 and 100 are multiplied by 100, so a fraction such as
				// 0.5 becomes 50.
				percentage = progress * 100;
			}
			// Before initialization the clamped value is queued, to be replayed in order once
			// stats arrive.
			if (!isInitialized)
			{
				this._reports.Enqueue(new Report { Id = achievement, Percentage = percentage });
			}
			else
			{
				this.ReportAchievementInternal(achievement, percentage);
			}
		}

		public bool RequestAchievements(SteamRequestAchievementsCallback callback)
		{
			if (callback == null)
				return false;
			if (!SteamManager.current.isAvailable || !SteamUser.BLoggedOn())
				return false;
			bool result = SteamUserStats.RequestCurrentStats();
			if (result)
			{
				// The handler registers its own Steam callback, disposes it after the first
				// matching result and then calls the caller back.
				new UserStatsReceivedCallback(this._gameId, callback);
			}
			return result;
		}

		void OnUserStatsReceived(UserStatsReceived_t data)
		{
			// Stats events for other game ids are ignored; a matching event disposes the callback
			// whatever its result.
			if ((ulong)this._gameId != data.m_nGameID)
				return;

			if (this._userStatsReceivedCallback != null)
			{
				this._userStatsReceivedCallback.Dispose();
				this._userStatsReceivedCallback = null;
			}
			if (this.isInitialized)
				return;

			this.isInitialized = true;
			if (this.onInitialized != null)
			{
				this.onInitialized.Invoke();
				this.onInitialized = null;
			}

			// Queued reports are replayed only on a successful result, and the queue is then
			// dropped because later reports go straight through.
			if (SteamManager.current.isAvailable && data.m_eResult == EResult.k_EResultOK)
			{
				if (this._reports != null)
				{
					while (_reports.Count > 0)
					{
						var report = this._reports.Dequeue();
						this.ReportAchievementInternal(report.Id, report.Percentage);
					}
					this._reports = null;
				}
			}
		}

		void ReportAchievementInternal(string id, float percentage)
		{
			// Only a full 100 unlocks an achievement; lower values have no effect here.
			if (percentage >= 100)
			{
				SteamUserStats.SetAchievement(id);
				_store = true;
			}
		}

		struct Report
		{
			public string Id;
			public float Percentage;
		}

		class UserStatsReceivedCallback
		{
			public readonly Callback<UserStatsReceived_t> steamCallback;
			public readonly CGameID gameId;
			public readonly SteamRequestAchievementsCallback gameCallback;

			public UserStatsReceivedCallback(CGameID gameId, SteamRequestAchievementsCallback callback)
			{
				this.steamCallback = Callback<UserStatsReceived_t>.Create(this.Handle);
				this.gameCallback = callback;
				this.gameId = gameId;
			}

			public void Handle(UserStatsReceived_t data)
			{
				if ((ulong)this.gameId != data.m_nGameID)
					return;

				SteamAchievementData[] achievements = null;

				// On a failed result the callback receives null rather than an empty array.
				if (SteamManager.current.isAvailable && data.m_eResult == EResult.k_EResultOK)
				{
					achievements = new SteamAchievementData[SteamUserStats.GetNumAchievements()];
					for (uint index = 0; index < achievements.Length; index++)
					{
						var achievementData = new SteamAchievementData();
						achievementData.id = SteamUserStats.GetAchievementName(index);
						float progress;
						if (!SteamUserStats.GetAchievement(achievementData.id, out bool achieved))
							progress = 0;
						else if (achieved)
						{
							progress = 100;
						}
						else
						{
							SteamUserStats.GetAchievementAchievedPercent(achievementData.id, out progress);
						}
						// Progress is scaled to 0–1: an achieved entry gives 1, a reported 40
						// gives 0.4, and a failed lookup gives 0.
						achievementData.progress = progress <= 0
							? 0
							: (progress >= 100 ? 1 : (progress * 0.01f));
						achievements[index] = achievementData;
					}
				}

				this.steamCallback.Dispose();
				this.gameCallback.Invoke(achievements);
			}
		}
	}
}
