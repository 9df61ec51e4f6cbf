/*
 * Renders the tournament leaderboard page and keeps it in step with the shared leaderboard data.
 * Awake creates the status box and subscribes to the leaderboard's StateChanged and TriggerFTUE
 * events. State changes, scroll-ins and refreshes all go through UpdateLeaderboard, which sets the
 * blocker, result button, rank list and bottom bubble for each state. It calls UpdateMe for the
 * player's own stars and rank, and UpdateRanks to rebuild the entry list. Update refreshes the
 * countdown texts every frame in tournament states, and resultButtonPressed records across calls
 * whether finished results were revealed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belrino.Extension;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class PageLeaderBoard : UIPageBase
	{
		#region Constants

		private static readonly string TournamentOverLocTag = "tournament_over";
		private static readonly string TournamentNextLocTag = "tournament_next";
		private static readonly string TournamentLeftLocTag = "tournament_left";
		private static readonly string TournamentRunningTag = "pa_leaderboard_header";

		#endregion

		#region Fields

		[SerializeField]
		private LeagueBadge ownBadge;

		// entry prefabs
		[SerializeField]
		private LeaderboardProfileContainer rankEntryPrefab;

		// only needed for content height change
		[SerializeField]
		private RectTransform contentRect;

		// anchor that holds the entries
		[SerializeField]
		private GameObject rankEntriesAnchor;

		// rank entry objects (consisting of anchor and bg pics)
		[SerializeField]
		private GameObject rankObject;

		[SerializeField]
		private GameObject topContent;

		[SerializeField]
		private Button resultButton;

		[SerializeField]
		private TMP_Text headerText;

		[SerializeField]
		private TMP_Text leagueHeaderText;

		[SerializeField]
		private float baseViewportSize;

		[SerializeField]
		private float spacingBetweenEntries;

		[SerializeField]
		private TournamentStatusBox statusPrefab;
		private TournamentStatusBox statusBox;

		/// <summary>
		/// Entry objects in display order. Each is positioned by its index and receives the
		/// previous entry, so UpdateRanks rebuilds the whole list rather than patching it.
		/// </summary>
		private List<LeaderboardProfileContainer> rankEntries = new List<LeaderboardProfileContainer>();
		[SerializeField]
		private BottomUiEventContainer uiEventBubble;

		/// <summary>
		/// Becomes true once the player reveals finished results. Every state branch except
		/// FinishedWithScore resets it, and so does scrolling out of a finished page.
		/// </summary>
		private bool resultButtonPressed;
		/// <summary>
		/// Extra content height for entries beyond the first four. UpdateRanks computes it, and
		/// OnResultButtonPressed applies it again when results are revealed.
		/// </summary>
		private float extraSize;

		private string leftTag;
		private string overTag;
		private string nextTag;
		private string runningTag;

		#endregion

		#region Properties

		/// <summary>
		/// Static, so it can be read without a page reference. Only the scroll-in and scroll-out
		/// handlers set it.
		/// </summary>
		public static bool IsActive { get; private set; }

		private static LeaderboardBehaviour Leaderboard
		{
			get { return DataFramework.Instance.Leaderboard; }
		}

		private static FBHandler FbHandler
		{
			get { return DataFramework.Instance.FBHandler; }
		}

		#endregion

		#region Methods

		protected override string BlockText
		{
			get { return string.Format(I2.Loc.ScriptLocalization.Get("pa_tournament_unlock"), MinAbsLevel); }
		}

		protected override int MinAbsLevel
		{
			// The page unlocks one level above the configured minimum, and BlockText shows this
			// same number.
			get { return GameConfig.GameConfiguration.ui.leaderboards.minLevel + 1; }
		}

		public bool CanParticipate
		{
			get { return Leaderboard.CanParticipate && Leaderboard.HasRankingInformation; }
		}

		public void OnRulesClicked()
		{
			PopupManager.ShowPU(PopupType.LeaderboardHelp, OpenFlags.None, null);
		}

		public override void OnScreenScrolledOut()
		{
			IsActive = false;
			// Scrolling away after revealing finished results hides the ranks and restores the
			// result button and base height for the next visit.
			if (resultButtonPressed && Leaderboard.State == LeaderboardState.FinishedWithScore)
			{
				resultButtonPressed = false;
				rankObject.SetActive(false);
				SetActiveResultButton(true);
				ResetViewPort();
			}
		}

		private void ResetViewPort()
		{
			contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, baseViewportSize);
		}

		public override void OnScreenScrolledIn()
		{
			IsActive = true;

			if (FTUEManager.IsRunningFTUE<TournamentFTUE>())
			{
				FTUEManager.StepCurrentFTUE<TournamentFTUE>(new TournamentFTUEData {infoButton = statusBox.HelpButton});
			}

			// Redraws from current data without rebuilding ranks, then fetches fresh data only
			// when the leaderboard is marked dirty. Clearing the flag before the request means
			// later scroll-ins don't request again.
			UpdateLeaderboard(true);
			if (Leaderboard.IsDirty)
			{
				Leaderboard.IsDirty = false;
				Leaderboard.UpdateLeaderboard(() => { UpdateLeaderboard(); }, null);
			}
		}

		public void OnPricesClicked()
		{
			PopupManager.ShowPU(PopupType.LeaderboardPrices, OpenFlags.None, null);
		}

		private void OnSyncSuccess(object sender, EventArgs e)
		{
			// Removes itself first, so the handler runs for a single sync.
			UserData.SyncSuccess -= OnSyncSuccess;
			var curLevel = Leaderboard.EventId;
			// Compares local stars against the server score when rankings exist. Otherwise it
			// compares them against themselves, so the refetch always happens.
			var starCount = Leaderboard.HasRankingInformation
				? Leaderboard.CurrentScore
				: UserData.Progress.RedStarCount(curLevel);
			// Refetch when local stars are at least the score the server last knew, since the
			// sync has brought them over.
			if (UserData.Progress.RedStarCount(curLevel) >= starCount)
			{
				Leaderboard.UpdateLeaderboard(() => { UpdateLeaderboard(); }, null);
			}
		}

		private void UpdateMe()
		{
			var curLevel = Leaderboard.EventId;
			// Sets the star count to show. While running with a score, it is the larger of the
			// server score and local stars, so server 12 and local 15 give 15. Other ranked states
			// use the server score, and without ranking information the local stars are used.
			var starCount = Leaderboard.HasRankingInformation
				? Leaderboard.State == LeaderboardState.RunningWithScore
					? Mathf.Max(Leaderboard.CurrentScore, UserData.Progress.RedStarCount(curLevel))
					: Leaderboard.CurrentScore
				: UserData.Progress.RedStarCount(curLevel);
			// Requests a sync when local stars exceed the server score, or when there is no
			// ranking yet but the player has stars. Removing the handler before adding it keeps
			// repeated calls to a single subscription.
			if ((Leaderboard.HasRankingInformation && UserData.Progress.RedStarCount(curLevel) > Leaderboard.CurrentScore)
			    || (!Leaderboard.HasRankingInformation && starCount > 0))
			{
				UserData.SyncSuccess -= OnSyncSuccess;
				UserData.SyncSuccess += OnSyncSuccess;

				// Offline, a reachability check is forced instead of a sync.
				if (Application.internetReachability == NetworkReachability.NotReachable)
					DataFramework.Instance.NetworkReachabilityChecker.ForceCheck();
				else
					UserData.SyncProgress();
			}

			// The stored ownRank is shifted by one for display, so 0 becomes 1. States without a
			// score pass -1.
			var ownRank = Leaderboard.State == LeaderboardState.RunningWithScore ||
			              Leaderboard.State == LeaderboardState.FinishedWithScore
				? Leaderboard.CurrentLeaderboard.ownRank + 1
				: -1;
			statusBox.SetRankInformation(Leaderboard.LoadedLeague, starCount, ownRank, false, -1);
			if (Leaderboard.CanParticipate && !Leaderboard.HasRankingInformation)
			{
				statusBox.Description = I2.Loc.ScriptLocalization.Get("pu_tournamentStart_text");
				statusBox.ShowEmptyStar = true;
			}
			else
			{
				statusBox.Description = string.Empty;
				statusBox.ShowEmptyStar = false;
			}

			ownBadge.Init(Leaderboard.HasRankingInformation ? Leaderboard.CurrentLeague : LeagueClass.None, -1);
		}

		private void SetActiveBlocker(bool active)
		{
			// Blocker and scroll content are always toggled as opposites, and only when the
			// blocker's state actually changes.
			if (blockObject.activeSelf != active)
			{
				blockObject.SetActive(active);
				scrollContent.gameObject.SetActive(!active);
			}
		}

		private void SetActiveResultButton(bool active)
		{
			if (resultButton.gameObject.activeSelf != active)
			{
				resultButton.gameObject.SetActive(active);
			}
		}

		/// <summary>
		/// keepRanks skips rebuilding the entry list. Scroll-in passes true to reuse the entries
		/// already built.
		/// </summary>
		private void UpdateLeaderboard(bool keepRanks = false)
		{
			switch (Leaderboard.State)
			{
				case LeaderboardState.NoConfig:
					SetActiveBlocker(true);
					SetActiveResultButton(false);
					resultButtonPressed = false;
					ResetViewPort();
					blockText.text = I2.Loc.ScriptLocalization.Get("tournament_noConfig");
					uiEventBubble.SetUpEvent(new BottomUiEventContainer.EventConfig
					{
						hasBubble = false,
						hasTime = false
					});
					break;
				case LeaderboardState.UnderMinLevel:
					SetActiveBlocker(true);
					SetActiveResultButton(false);
					resultButtonPressed = false;
					blockText.text = BlockText;
					ResetViewPort();
					uiEventBubble.SetUpEvent(new BottomUiEventContainer.EventConfig
					{
						hasBubble = false,
						hasTime = false
					});
					break;
				case LeaderboardState.FinishedNoScore:
					// True when the last reachability check found no network. In that case the
					// blocker object is shown directly, without hiding the scroll content, and
					// carries the no-config text.
					var noConfig = DataFramework.Instance.NetworkReachabilityChecker.LastState ==
					               NetworkReachability.NotReachable;
					SetActiveBlocker(false);
					if (noConfig)
					{
						blockObject.SetActive(true);
						blockText.text = I2.Loc.ScriptLocalization.Get("tournament_noConfig");
					}
					SetActiveResultButton(false);
					resultButtonPressed = false;
					rankObject.SetActive(false);
					UpdateMe();
					ResetViewPort();
					uiEventBubble.SetUpEvent(new BottomUiEventContainer.EventConfig
					{
						hasBubble = false,
						hasTime = false
					});
					break;
				case LeaderboardState.RunningNoScore:
					SetActiveBlocker(false);
					SetActiveResultButton(false);
					resultButtonPressed = false;
					rankObject.SetActive(false);
					UpdateMe();
					ResetViewPort();
					uiEventBubble.SetUpEvent(new BottomUiEventContainer.EventConfig
					{
						hasBubble = false,
						hasTime = true,
						expiration = Leaderboard.EndDate
					});
					break;
				case LeaderboardState.RunningWithScore:
					SetActiveBlocker(false);
					SetActiveResultButton(false);
					resultButtonPressed = false;
					rankObject.SetActive(true);
					UpdateMe();
					if (!keepRanks)
					{
						UpdateRanks();
					}
					uiEventBubble.SetUpEvent(new BottomUiEventContainer.EventConfig
					{
						hasBubble = false,
						hasTime = true,
						expiration = Leaderboard.EndDate
					});
					break;
				case LeaderboardState.RunningCachedScore:
					SetActiveBlocker(false);
					SetActiveResultButton(false);
					resultButtonPressed = false;
					rankObject.SetActive(false);
					UpdateMe();
					if (!keepRanks)
					{
						UpdateRanks();
					}
					uiEventBubble.SetUpEvent(new BottomUiEventContainer.EventConfig
					{
						hasBubble = false,
						hasTime = true,
						expiration = Leaderboard.EndDate
					});
					break;
				// Finished results stay behind the result button until it is pressed. After that
				// the ranks show instead.
				case LeaderboardState.FinishedWithScore:
					SetActiveBlocker(false);
					SetActiveResultButton(!resultButtonPressed);
					rankObject.SetActive(resultButtonPressed);
					UpdateMe();
					if (!keepRanks)
					{
						UpdateRanks();
					}
					uiEventBubble.SetUpEvent(new BottomUiEventContainer.EventConfig
					{
						hasBubble = false,
						hasTime = false
					});
					break;
			}
		}

		private void UpdateRanks()
		{
			if (Leaderboard.HasMinRequirements && Leaderboard.HasRankingInformation)
			{
				// Old entries are destroyed before new ones are created, so the list holds only
				// the current top ranks.
				rankEntries.ForEach(r => Destroy(r.gameObject));
				rankEntries.Clear();
				// The localization key is league_ followed by the lower-cased league enum name.
				leagueHeaderText.text =
					I2.Loc.ScriptLocalization.Get(
						string.Format("league_{0}", Leaderboard.CurrentLeague.ToString().ToLower()));
				foreach (var entry in Leaderboard.CurrentLeaderboard.topRanks)
				{
					var clone = Instantiate(rankEntryPrefab, rankEntriesAnchor.transform, false);
					// Each entry receives the entry before it, or null for the first one.
					clone.UpdateWithData(entry, rankEntries.IsEmpty() ? null : rankEntries.Last());
					// Entries stack at multiples of spacingBetweenEntries from the anchor, so
					// index 3 with spacing 1.2 sits at y 3.6.
					clone.transform.SetLocalY(rankEntries.Count * spacingBetweenEntries);
					rankEntries.Add(clone);
				}

				extraSize = 0f;
				if (rankEntries.Count > 4)
				{
					// Beyond four entries, the content grows by 82 plus one step for each entry
					// past the fifth, with the step being the spacing scaled by 100. For example,
					// 7 entries with spacing 1.2 give 2*120 + 82 = 322, and 5 entries give just
					// 82.
					extraSize += Math.Max(rankEntries.Count - 5, 0)*Math.Abs(spacingBetweenEntries*100f);
					extraSize += 82f;
				}
				// While finished results are still hidden, the content keeps its base height.
				// OnResultButtonPressed adds the extra height later.
				contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x,
					baseViewportSize +
					(Leaderboard.State == LeaderboardState.FinishedWithScore && !resultButtonPressed ? 0f : extraSize));
			}
		}

		protected override void Awake()
		{
			Assert.IsTrue(statusPrefab != null, "statusPrefab != null");
			Assert.IsTrue(rankEntryPrefab != null, "rankEntryPrefab != null");
			Assert.IsTrue(contentRect != null, "contentRect != null");
			Assert.IsTrue(rankEntriesAnchor != null, "rankEntriesAnchor != null");
			Assert.IsTrue(topContent != null, "topContent != null");
			Assert.IsTrue(resultButton != null, "resultButton != null");
			Assert.IsTrue(uiEventBubble != null, "uiEventBubble != null");
			
			base.Awake();

			// The status box is created only here, and UpdateMe, UpdateTimers and the FTUE
			// handlers all use it, so Awake must run before them.
			statusBox = Instantiate(statusPrefab, topContent.transform);
			statusBox.transform.localPosition = new Vector3(0f, -1.45f, 0f);
			// Refresh refetches the leaderboard, redraws when the fetch is done, and also retries
			// loading the game configuration.
			statusBox.RefreshAction = () =>
			{
				Leaderboard.UpdateLeaderboard(() => { UpdateLeaderboard(); }, null);
				DataFramework.Instance.GameConfig.ConfigLoader.TryToGetConfiguration();
			};

			// Localized strings are read once here and reused by the per-frame timer texts.
			leftTag = I2.Loc.ScriptLocalization.Get(TournamentLeftLocTag);
			overTag = I2.Loc.ScriptLocalization.Get(TournamentOverLocTag);
			nextTag = I2.Loc.ScriptLocalization.Get(TournamentNextLocTag);
			runningTag = I2.Loc.ScriptLocalization.Get(TournamentRunningTag);

			Leaderboard.StateChanged += OnLeaderboardStateChanged;
			Leaderboard.TriggerFTUE += TriggerFTUE;
		}

		private void TriggerFTUE(object sender, EventArgs e)
		{
			FTUEManager.Instance.StartFTUE<TournamentFTUE>(new TournamentFTUEData
			{
				infoButton = statusBox.HelpButton, 
				tournamentButton = BottomUi.Instance.TournamentButton
			});
		}

		private void UpdateTimers()
		{
			// Running with time left shows the remaining time followed by the left suffix.
			// Otherwise it shows the over header and the time until the next tournament, prefixed
			// by the next text.
			if (Leaderboard.CanParticipate && Leaderboard.RemainingTimeSpan.TotalSeconds > 0)
			{
				headerText.text = runningTag;
				var remainingTime = Leaderboard.RemainingTimeSpan;
				statusBox.HeaderText = TimeHelper.GenerateTimeString(string.Empty, remainingTime, " " + leftTag);
			}
			else
			{
				headerText.text = overTag;
				var untilNextTime = Leaderboard.UntilNextTimeSpan;
				statusBox.HeaderText = TimeHelper.GenerateTimeString(nextTag + " ", untilNextTime, string.Empty);
			}
		}

		public void OnResultButtonPressed()
		{
			resultButtonPressed = true;
			SetActiveResultButton(false);
			rankObject.SetActive(true);
			// Uses extraSize from the last UpdateRanks, so ranks need to have been built before
			// results are revealed.
			contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, baseViewportSize + extraSize);
		}

		private void OnLeaderboardStateChanged(object sender, EventArgs e)
		{
			UpdateLeaderboard();
		}

		private void Update()
		{
			// Timer texts update every frame only in tournament states. NoConfig and UnderMinLevel
			// leave them unchanged.
			switch (Leaderboard.State)
			{
				case LeaderboardState.RunningCachedScore:
				case LeaderboardState.RunningNoScore:
				case LeaderboardState.RunningWithScore:
				case LeaderboardState.FinishedNoScore:
				case LeaderboardState.FinishedWithScore:
					UpdateTimers();
					break;
			}
		}

		#endregion
	}
}
