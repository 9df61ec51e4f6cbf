using System;
using System.Collections.Generic;
using System.Linq;
using Belrino.Extension;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	/// <summary>
	/// Daily challenges and the daily spin. Once the player reaches the goals' minimum level, a
	/// set of challenges starts each day: one per slot, of different types, the slot's index
	/// choosing the goal amount. Won levels add to the challenges of their type. The spin is
	/// claimable once a day after enough stars were won.
	/// </summary>
	public class Challenges : MonoBehaviour
	{
		public enum SpinState
		{
			Claimable,
			UnderMinLevel,
			ClaimedToday,
			StarsNeeded
		}

		private const int DailyChallengeCount = 3;
		private const float SecondsPerDay = 24f * 60f * 60f;

		[SerializeField]
		private ChallengeGoals challengeGoals;
		[SerializeField]
		private UserDataBehaviour userData;
		[SerializeField]
		private GameConfigBehaviour gameConfig;
		[SerializeField]
		private AnalyticsDataDispatcher analytics;

		private readonly Challenge[] dailyChallenges = Enumerable.Range(0, DailyChallengeCount).Select(i => new Challenge(i)).ToArray();
		private SpinState lastSpinState;

		/// <summary>
		/// While set, won levels add nothing to the challenges.
		/// </summary>
		public static bool BlockDailyChallengeProgress { get; set; }

		public static bool IsInitialized { get; private set; }

		public event EventHandler DailyChallengesChanged;
		public event EventHandler DailySpinChanged;

		/// <summary>
		/// True once a set of challenges was started.
		/// </summary>
		public bool StartedDailies
		{
			get { return dailyChallenges.Any(c => c.GoalAmount > 0); }
		}

		public SpinState SpinAvailableState
		{
			get
			{
				var dailySpin = gameConfig.UI.dailySpin;
				if (gameConfig.Worlds.GetAbsoluteLevelIndex(userData.Progress.Max) < dailySpin.minLevel)
				{
					return SpinState.UnderMinLevel;
				}

				if (userData.Settings.DailySpinCooldownSecs > 0f)
				{
					return SpinState.ClaimedToday;
				}

				return userData.Settings.SpinStarsCollected < dailySpin.minStars ? SpinState.StarsNeeded : SpinState.Claimable;
			}
		}

		public Challenge[] GetDailyChallenges()
		{
			return dailyChallenges;
		}

		/// <summary>
		/// Uses the spin of today: the stars start again and the next spin comes tomorrow.
		/// </summary>
		public void ClaimSpin()
		{
			userData.Settings.SpinStarsCollected = 0;
			userData.Settings.DailySpinCooldownSecs = (float)(DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds;
			UpdateSpinState();
		}

		public void DailyChallengeClaimed()
		{
			FireDailyChallengesChanged();
		}

		/// <summary>
		/// Challenges whose goal is reached and that are not claimed yet.
		/// </summary>
		public int ClaimableDailyChallangeCount()
		{
			return dailyChallenges.Count(c => !c.Claimed && c.Collected >= c.GoalAmount);
		}

		public bool MinDailyChallengesLevelReached()
		{
			return userData.Progress.Max >= challengeGoals.MinLevel;
		}

		public int MinDailyChallengesAbsLevelIndex()
		{
			return gameConfig.Worlds.GetAbsoluteLevelIndex(challengeGoals.MinLevel);
		}

		public void TrackDailyChallengeProgresses()
		{
			Array.ForEach(dailyChallenges, c => c.TrackCurrentProgress());
		}

		private void Awake()
		{
			Assert.IsTrue(challengeGoals != null, "challengeGoals != null");
			Assert.IsTrue(userData != null, "userData != null");
			Assert.IsTrue(gameConfig != null, "gameConfig != null");
			Assert.IsTrue(analytics != null, "analytics != null");
		}

		private void Start()
		{
			analytics.LevelWon += OnLevelWon;
			lastSpinState = SpinAvailableState;
			IsInitialized = true;
		}

		private void Update()
		{
			if (MinDailyChallengesLevelReached() && userData.Settings.DailyChallengeSecondsLeft <= 0f)
			{
				StartDailyChallenges();
			}

			UpdateSpinState();
		}

		private void OnDestroy()
		{
			IsInitialized = false;
		}

		/// <summary>
		/// Every slot gets a challenge of another possible type, with the goal of the slot's index.
		/// </summary>
		private void StartDailyChallenges()
		{
			var goals = challengeGoals.Goals.Where(g => g.IsCurrentlyPossible()).ToList().Shuffle();
			for (int i = 0; i < dailyChallenges.Length && i < goals.Count; i++)
			{
				dailyChallenges[i].Init(goals[i].type, goals[i].goals[i]);
				analytics.FireChallengeStarted(new AnalyticsChallengeData
				{
					ChallengeType = goals[i].type.ToString(),
					ChallengeLevel = i,
					ChallengeProgress = 0,
					ChallengeGoalAmount = goals[i].goals[i]
				});
			}

			userData.Settings.SetDailyChallengeSeconds(SecondsPerDay);
			FireDailyChallengesChanged();
		}

		private void OnLevelWon(LevelEventArgs e)
		{
			var level = e.LevelData;
			var progress = new Dictionary<ChallengeType, int>
			{
				{ ChallengeType.WinLevels, 1 },
				{ ChallengeType.Score, level.Score ?? 0 },
				{ ChallengeType.Stars, level.Starred ?? 0 },
				{ ChallengeType.BlueStars, level.RedStarCount ?? 0 },
				{ ChallengeType.Matches, level.MatchesDone ?? 0 }
			};

			foreach (var challenge in dailyChallenges.Where(c => !c.Claimed))
			{
				progress.Foreach(p => challenge.IncreaseProgress(p.Key, p.Value));
			}

			userData.Settings.SpinStarsCollected += level.Starred ?? 0;
			FireDailyChallengesChanged();
		}

		private void UpdateSpinState()
		{
			var spinState = SpinAvailableState;
			if (spinState != lastSpinState)
			{
				lastSpinState = spinState;
				if (DailySpinChanged != null)
				{
					DailySpinChanged(this, EventArgs.Empty);
				}
			}
		}

		private void FireDailyChallengesChanged()
		{
			if (DailyChallengesChanged != null)
			{
				DailyChallengesChanged(this, EventArgs.Empty);
			}
		}
	}
}
