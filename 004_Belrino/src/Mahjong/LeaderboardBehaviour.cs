/*
 * Tracks the player's tournament leaderboard and the popups tied to it. While AllowUpdate is set,
 * Update watches network reachability and re-reads the state every frame. The State setter reacts
 * to any change in four steps: it requests a fresh ranking, raises StateChanged, re-requests
 * server configuration when leaving a running or under-level state, and queues the status popups.
 * Ranking results fill rankingInformation and the static promotion, relegation, gift-rank and
 * target-size values. A server configuration load replaces the cached tournament data and, when
 * the tournament id grows, wipes stored progress and forces a state refresh.
 */
using CommandLibrary;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belrino.Mahjong {

	public class LeaderboardBehaviour : MonoBehaviour 
	{
		/// <summary>
		/// Backing field that UpdateStateWithForceRefresh writes directly, so the State setter
		/// always sees a change.
		/// </summary>
		LeaderboardState state;
		GameConfiguration.Leaderboard data;
		LeaderboardRanking rankingInformation = null;

		/// <summary>
		/// Set when popup commands are queued and cleared at the end of ShowPusWhenAllowed, so
		/// CheckForStatusPus keeps at most one run pending.
		/// </summary>
		bool isInPuRoutine;

		/// <summary>
		/// Becomes true on losing reachability, so Update clears rankings once when going offline
		/// and forces one refresh when the device is back online.
		/// </summary>
		bool refreshOnHittingInternet = false;

		public event EventHandler StateChanged;
		public event EventHandler TriggerFTUE;

		[Serializable]
		public class LeaderboardRanking
		{
			[Serializable]
			public class Reward
			{
				public int minRank;
				public int maxRank;
				public string productId;
			}

			public List<Reward> rewards;

			public int promotionRanks;
			public int relegationRanks;

			public List<RankingEntry> topRanks;
			public int ownRank;
			public int targetSize;
		}

		static GameConfigBehaviour GameConfig
		{
			get { return DataFramework.Instance.GameConfig; }
		}

		static UserDataBehaviour UserData
		{
			get { return DataFramework.Instance.UserData; }
		}

		static public int PromotionRanks { get; private set; }
		static public int RelegationRanks { get; private set; }
		static public List<int> DecendingGiftRanks { get; private set; }
		public bool AllowStatusPu { get; set; }
		static public int TargetSize { get; private set; }
		public bool AllowUpdate { get; set; }
		public bool IsDirty { get; set; }

		/// <summary>
		/// Returns the stored league until the loaded tournament's StartDate has passed, then
		/// copies the tournament league into settings. Example: stored 1, tournament league 2, now
		/// after start gives settings 2 and returns 2.
		/// </summary>
		public LeagueClass CurrentLeague
		{
			get 
			{
				int currentLeague = UserData.Settings.CurrentLeague;

				if (data == null || DateTime.UtcNow < data.StartDate || currentLeague == data.tournamentInfo.league) {
					return (LeagueClass)currentLeague;
				} 

				UserData.Settings.CurrentLeague = data.tournamentInfo.league;

				return (LeagueClass)data.tournamentInfo.league;
			}
		}

		public LeagueClass LoadedLeague
		{
			get 
			{
				return (LeagueClass)data.tournamentInfo.league;
			}
		}

		/// <summary>
		/// Fetches the ranking first; on success the popup opens one frame later through
		/// DelayedUpdate, and on failure the flag clears at once. The loop then yields frame by
		/// frame until the popup closes or the fetch fails.
		/// </summary>
		IEnumerator<CommandDelegate> ShowEndPu()
		{
			var currentId = Leaderboard.tournamentInfo.tournament;

			bool showingPu = true;
			System.Action puAction = () =>
			{
				var popup = PopupManager.Instance.ShowPU(PopupType.TournamentEnd, OpenFlags.None, new PopupTournamentEndData() {showGiftText = true});
				popup.OnClose = () =>
				{
					showingPu = false;
				};

				UserData.Settings.LastTournementEndedSeenFor = currentId;
			};

			UpdateLeaderboard(puAction, () =>
			{
				showingPu = false;
			});

			while (showingPu)
			{
				yield return Commands.WaitForFrames(1);
			}
		}

		IEnumerator<CommandDelegate> ShowStartPu()
		{
			var currentId = Leaderboard.tournamentInfo.tournament;

			bool showingPu = true;
			var popup = PopupManager.Instance.ShowPU(PopupType.TournamentStart, OpenFlags.None, null);
			popup.OnClose = () =>
			{
				showingPu = false;
			};
			UserData.Settings.LastTournementStartedSeen = currentId;
			UserData.Settings.LastLeagueStartedSeen = (int)LoadedLeague;

			while (showingPu)
			{
				yield return Commands.WaitForFrames(1);
			}
		}

		/// <summary>
		/// Both checks run before either popup, because ShowStartPu updates
		/// LastTournementStartedSeen, which IsEndPuAvailable reads. Example: last started 4, last
		/// end seen 4, current 5 gives the end popup, then the start popup if inside the time
		/// frame. Checking afterwards would make last started 5, and the end popup would never
		/// match.
		/// </summary>
		public IEnumerator<CommandDelegate> CheckStatusPuCommands(System.Action startAction = null)
		{
			var leaderBoardconfig = GameConfig.GameConfiguration.leaderboard;
			if (leaderBoardconfig != null)
			{
				var currentId = Leaderboard.tournamentInfo.tournament;

				var showEnd = IsEndPuAvailable(currentId);
				var showStart = IsStartPuAvailable(currentId);

				if (showEnd)
				{
					yield return Commands.Coroutine(() => ShowEndPu());
				} 

				if (showStart)
				{
					yield return Commands.Coroutine(() => ShowStartPu());
				} 

				// startAction runs only after the start popup has closed.
				if (showStart && startAction != null) {
					startAction ();
				}
			}
		}

		IEnumerator<CommandDelegate> ShowPusWhenAllowed()
		{
			bool didShowStartPu = false;
			yield return Commands.Coroutine(() => CheckStatusPuCommands(() => { didShowStartPu = true; }));

			// The tournament tutorial is triggered only when a start popup was actually shown this
			// run.
			var showFTUE = didShowStartPu && !FTUEManager.Instance.HasPlayedFTUE<TournamentFTUE>();
			if (showFTUE && TriggerFTUE != null) {
				TriggerFTUE (this, EventArgs.Empty);
			}
			isInPuRoutine = false;
		}
			
		/// <summary>
		/// Needs an id newer than the last started one, now strictly between the start and end
		/// dates, and an absolute index of the highest reached level of at least minLevel.
		/// </summary>
		bool IsStartPuAvailable(int currentId)
		{
			var lastStarted = UserData.Settings.LastTournementStartedSeen;
			var insideTimeFrame = DateTime.UtcNow > Leaderboard.StartDate && DateTime.UtcNow < Leaderboard.EndDate;
			var belowMinLevel = GameConfig.Worlds.GetAbsoluteLevelIndex(UserData.Progress.Max) < GameConfig.GameConfiguration.ui.leaderboards.minLevel;
			return currentId > lastStarted && insideTimeFrame && !belowMinLevel;
		}

		bool IsEndPuAvailable(int currentId)
		{
			var lastEndSeen = UserData.Settings.LastTournementEndedSeenFor;
			var lastStarted = UserData.Settings.LastTournementStartedSeen;
			// Matches only the tournament right after the last one whose start was seen; a
			// negative LastTournementStartedSeen blocks it.
			return lastStarted >= 0 && currentId > lastEndSeen && currentId == lastStarted + 1;
		}

		public LeaderboardState State 
		{
			get { return state; }
			set
			{
				var oldState = state;
				state = value;
				if (oldState != state)
				{
					UpdateLeaderboard ();

					if (StateChanged != null)
					{
						StateChanged(this, EventArgs.Empty);
					}

					// Configuration is re-requested only when leaving one of these four states,
					// not when entering them.
					switch (oldState) 
					{
						case LeaderboardState.UnderMinLevel:
						case LeaderboardState.RunningCachedScore:
						case LeaderboardState.RunningNoScore:
						case LeaderboardState.RunningWithScore:
							GameConfig.ConfigLoader.TryToGetConfiguration(null);
							break;
					}
						
					CheckForStatusPus ();
				}
			}
		}

		public bool CanParticipate 
		{
			get 
			{
				var now = DateTime.UtcNow;
				// Both date bounds are inclusive.
				return HasMinRequirements && now <= EndDate && now >= StartDate;
			}
		}

		public bool HasMinRequirements
		{
			get 
			{ 
				return State != LeaderboardState.NoConfig && State != LeaderboardState.UnderMinLevel; 
			}
		}

		public bool ShowLock
		{
			get
			{
				// True for a tournament id of zero or more while the highest reached level is
				// below minLevel.
				return data.tournamentInfo.tournament >= 0 && GameConfig.Worlds.GetAbsoluteLevelIndex(UserData.Progress.Max) < GameConfig.GameConfiguration.ui.leaderboards.minLevel;
			}
		}

		public int MinLevelNumber
		{
			get
			{
				// Adds one to the configured minLevel, so 9 gives 10.
				return GameConfig.GameConfiguration.ui.leaderboards.minLevel + 1;
			}
		}

		public int EventId
		{
			get
			{
				// Gives -1 when no configuration is loaded.
				return data != null ? data.tournamentInfo.tournament : -1;
			}
		}

		public GameConfiguration.Leaderboard Leaderboard
		{
			get { return data; }
		}

		public TimeSpan RemainingTimeSpan
		{
			get { return EndDate - DateTime.UtcNow; }
		}
		
		public TimeSpan UntilNextTimeSpan
		{
			get { return StartDate - DateTime.UtcNow; }
		}

		public DateTime EndDate
		{
			// With no data, EndDate and StartDate fall back to the extreme DateTime values, so the
			// time spans stay defined.
			get { return data == null ? DateTime.MaxValue : data.EndDate; }
		}

		public DateTime StartDate
		{
			get { return data == null ? DateTime.MinValue : data.StartDate; }
		}

		public bool HasRankingInformation
		{
			get { return rankingInformation != null; }
		}

		public LeaderboardRanking CurrentLeaderboard
		{
			get { return rankingInformation; }
		}

		public int CurrentScore
		{
			get
			{
				// Reads the score from the own entry in topRanks; with no such entry, First throws
				// InvalidOperationException.
				return rankingInformation.topRanks.First (r => r.isOwn).score;
			}
		}

		void CheckForStatusPus()
		{
			if (isInPuRoutine == false && HasMinRequirements)
			{
				isInPuRoutine = true;
				PopupManager.Instance.EnqueueUiBlockingCommands(ShowPusWhenAllowed());
			}
		}

		/// <summary>
		/// Collects maxRank from every reward except the last, walking from the second-to-last back
		/// to the first. Example: maxRanks [1, 3, 10] give [3, 1]; an empty or one-item list gives
		/// an empty list.
		/// </summary>
		void UpdateGiftRanks(List<LeaderboardRanking.Reward> rewards)
		{
			DecendingGiftRanks = new List<int> ();
			for (int i = rewards.Count - 2; i >= 0; i--) {
				DecendingGiftRanks.Add (rewards [i].maxRank);
			}
		}

		/// <summary>
		/// The spinner is shown only when the leaderboard page is active. On success updateAction
		/// is deferred by one frame; noUpdateAction runs on an error, on an exception, or when the
		/// minimum requirements are not met.
		/// </summary>
		public void UpdateLeaderboard(System.Action updateAction = null, System.Action noUpdateAction = null)
		{
			if (HasMinRequirements)
			{
				var hasSpinner = PageLeaderBoard.IsActive;
				PopupManager.Instance.ShowSpinner = hasSpinner;

				DataFramework.Instance.AwsLambda.GetLeaderboardRanking(
					(JsonData result) =>
					{
						IsDirty = false;

						if (hasSpinner)
						{
							PopupManager.Instance.ShowSpinner = false;
						}

						// A result that serializes to an empty string counts as no ranking and
						// clears the static values.
						var isNull = string.IsNullOrEmpty(result.ToJson());
						if (isNull)
						{
							rankingInformation = null;
							RelegationRanks = 0;
							PromotionRanks = 0;
							TargetSize = 0;
						}
						else
						{
							rankingInformation = JsonMapper.ToObject<LeaderboardRanking>(result.ToJson());
							PromotionRanks = rankingInformation.promotionRanks;
							RelegationRanks = rankingInformation.relegationRanks;
							UpdateGiftRanks (rankingInformation.rewards);
							TargetSize = rankingInformation.targetSize;

							// Ranks are overwritten with the zero-based list position, so the
							// server's order of topRanks defines rank.
							for (int i = 0; i < rankingInformation.topRanks.Count; i++)
							{
								rankingInformation.topRanks[i].rank = i;
							}
						}

						if (updateAction != null)
						{
							StartCoroutine(DelayedUpdate(updateAction));
						}
					}, 
					(JsonData error) =>
					{
						if (hasSpinner)
						{
							PopupManager.Instance.ShowSpinner = false;
						}

						if (noUpdateAction != null)
						{
							noUpdateAction();
						}
					}, (Exception e) =>
					{
						if (hasSpinner)
						{
							PopupManager.Instance.ShowSpinner = false;
						}

						if (noUpdateAction != null)
						{
							noUpdateAction();
						}
					});
			}
			else if (noUpdateAction != null)
			{
				noUpdateAction();
			}
		}
		
		IEnumerator DelayedUpdate(System.Action updateAction)
		{
			yield return null;
			updateAction();
		}

		void Start()
		{
			// Removing the handler before adding it keeps at most one subscription from this
			// instance.
			GameConfig.ConfigLoader.ServerConfigurationsLoaded -= OnServerConfigurationsLoaded;
			GameConfig.ConfigLoader.ServerConfigurationsLoaded += OnServerConfigurationsLoaded;
			data = GameConfig.GameConfiguration.leaderboard;
		}

		void OnDestroy()
		{
			// Skips unsubscribing when DataFramework is already gone during teardown.
			if (!DataFramework.IsNull)
			{
				GameConfig.ConfigLoader.ServerConfigurationsLoaded -= OnServerConfigurationsLoaded;
			}
		}

		void Update()
		{
			if (AllowUpdate)
			{
				if(!refreshOnHittingInternet && DataFramework.Instance.NetworkReachabilityChecker.LastState == NetworkReachability.NotReachable)
				{
					// No longer online, reset ranking
					ResetRankingInfo();
					refreshOnHittingInternet = true;
					UpdateStateWithForceRefresh ();
				}
				else if(refreshOnHittingInternet && DataFramework.Instance.NetworkReachabilityChecker.LastState != NetworkReachability.NotReachable)
				{
					// Device has been online again, refresh
					refreshOnHittingInternet = false;
					UpdateStateWithForceRefresh ();
				}
				else
				{
					// The State setter does work only when the value read differs.
					State = ReadState();
				}
			}
		}

		void ResetRankingInfo()
		{
			rankingInformation = null;
			RelegationRanks = 0;
			PromotionRanks = 0;
			TargetSize = 0;
		}

		/// <summary>
		/// The checks run in order: no configuration, then under the minimum level, then before the
		/// start, running, and ended. Example: ended 3 days ago gives FinishedWithScore; ended 8
		/// days ago gives NoConfig.
		/// </summary>
		public LeaderboardState ReadState()
		{
			if (data == null)
			{
				return LeaderboardState.NoConfig;
			}

			if (GameConfig.Worlds.GetAbsoluteLevelIndex (UserData.Progress.Max) < GameConfig.UI.leaderboards.minLevel) {
				return LeaderboardState.UnderMinLevel;
			}

			if (DateTime.UtcNow < StartDate) //before start of event
			{
				if (HasRankingInformation)
				{
					return LeaderboardState.FinishedWithScore;
				}
				else
				{
					return LeaderboardState.FinishedNoScore;
				}
			}
			if (DateTime.UtcNow < EndDate)
			{
				// A previous FinishedWithScore state means the ranking belongs to the earlier
				// tournament, so it is cleared and the state becomes a cached or no-score one.
				if (HasRankingInformation && State == LeaderboardState.FinishedWithScore)
				{ //user accross start - need to reset ranking information 
					ResetRankingInfo();
				}

				if (HasRankingInformation)
				{
					return LeaderboardState.RunningWithScore;
				}
				else
				{
					// Red stars recorded for this tournament id count as a locally cached score.
					if (UserData.Progress.RedStarCount(Leaderboard.tournamentInfo.tournament) > 0)
					{
						return LeaderboardState.RunningCachedScore;
					}
					return LeaderboardState.RunningNoScore;

				}
			} 
			
			//after end of event
			if (DateTime.UtcNow > EndDate)
			{
				// When UtcNow equals EndDate exactly, neither comparison holds, so the method
				// falls through to NoConfig.
				var diff = (DateTime.UtcNow - EndDate).TotalDays;
				if (diff <= 7)
				{
					return LeaderboardState.FinishedWithScore;
				}
			} 

			return LeaderboardState.NoConfig;
		}

		void OnServerConfigurationsLoaded(object sender, EventArgs e) 
		{
			var gameData = GameConfig.GameConfiguration.leaderboard;

			var oldTournament = UserData.Settings.CurrentTournament;
			// Without a configuration the new id equals the old one, so a missing configuration
			// never wipes progress, though data still becomes null.
			var newTournament = gameData != null ? gameData.tournamentInfo.tournament : oldTournament;

			data = gameData;

			if (newTournament > oldTournament)
			{
				UserData.Settings.CurrentTournament = gameData.tournamentInfo.tournament;
				UserData.WipeLeaderboardProgress();
				UpdateStateWithForceRefresh ();
			}
		}

		void UpdateStateWithForceRefresh()
		{
			var newState = ReadState ();
			// ReadState never returns Refresh, so this write guarantees the setter below sees a
			// change.
			state = LeaderboardState.Refresh;
			State = newState;
		}
	}
}
