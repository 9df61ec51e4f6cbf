/*
 * Drives the shared AdMob rewarded video: it loads with an ad id from the game config, shows it
 * through Show(RewardedVideoType) and reports analytics along the way. SDK callbacks are queued
 * onto mainThreadDispatcher, where OnAdRewarded moves AdState to Rewarded and OnAdClosed turns
 * that state into wasRewarded. AfterAdClosed then raises RewardedVideoShown or
 * RewardedVideoSkipped with the recorded video type. The typed Show sets that type and clears the
 * flag before the show starts.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using GoogleMobileAds.Api;
using GoogleMobileAds.Api.Mediation.Vungle;

using Belrino.Mahjong;
using Belrino.Mahjong.AnalyticsDataDispatching;

namespace Belrino
{
	public class AdMobIntegrationRewarded : AdMobIntegration
	{
		/// <summary>
		/// Every instance reads and subscribes to the same RewardBasedVideoAd.Instance singleton.
		/// </summary>
		private static RewardBasedVideoAd RewardedVideoAdInstance
		{
			get{ return RewardBasedVideoAd.Instance; }
		}

		/// <summary>
		/// Set by Show(RewardedVideoType); StartAd reads it for analytics and AfterAdClosed puts it
		/// in the event args.
		/// </summary>
		private RewardedVideoType ShownRewardedVideoType { get; set; }

		/// <summary>
		/// Cleared on every typed Show so an earlier reward never carries over to the next close.
		/// </summary>
		private bool wasRewarded = false;

		public override AdType AdType
		{
			get{ return AdType.RewardedVideo; }
		}

		protected override void CreateAd()
		{
			// The asserts flag a load request made in any state other than NotLoaded.
			Assert.IsTrue (AdState == AdState.NotLoaded, "AdState == AdState.NotLoaded (Value:" + AdState + ")");
			Assert.IsTrue (!IsLoaded (), "!IsLoaded()");

			string adId = gameConfig.AdsConfiguration.GetAdId (AdNetworkType.AdMob, AdType);

			AdRequest request = GenerateAdRequest ();

			RewardedVideoAdInstance.LoadAd (request, adId);
		}

		protected override void DestroyAd ()
		{
		}

		protected override bool IsLoaded()
		{
			return RewardedVideoAdInstance.IsLoaded ();
		}

		protected override string GetClassName()
		{
			// Null when nothing is loaded.
			return IsLoaded() ? RewardedVideoAdInstance.MediationAdapterClassName() : null;
		}

		protected override GoogleMobileAds.Api.Mediation.MediationExtras GetVungleMediationExtras()
		{
			VungleRewardedVideoMediationExtras extras = new VungleRewardedVideoMediationExtras ();
			// Registers every Vungle placement id configured for rewarded video.
			extras.SetAllPlacements (gameConfig.AdsConfiguration.GetAdIds (AdNetworkType.Vungle, AdType));

			return extras;
		}

		protected override void StartAd()
		{
			// Fire play on admob
			AnalyticsAdData data = new AnalyticsAdData
			{
				AdType = this.AdType.ToString(), 
				AdRewardType = ShownRewardedVideoType.ToString(), 
				ClassName = this.GetClassName()
			};
			// Sent instantly, before the SDK show call.
			analytics.FireAdShowAttempt (data, AnalyticsFireMode.Instant);

			RewardedVideoAdInstance.Show ();
		}

		public void Show(RewardedVideoType rewardedVideoType)
		{
			// Must be stored before Show, since StartAd reads it for the show-attempt event.
			ShownRewardedVideoType = rewardedVideoType;

			wasRewarded = false;

			Show ();
		}

		protected override void Start()
		{
			base.Start ();

			// Attaches handlers to the shared singleton's events so its callbacks reach this
			// component.
			RewardedVideoAdInstance.OnAdLoaded += OnAdLoaded;
			RewardedVideoAdInstance.OnAdFailedToLoad += OnAdFailedToLoad;
			RewardedVideoAdInstance.OnAdOpening += OnAdOpening;
			RewardedVideoAdInstance.OnAdStarted += OnAdStarted;
			RewardedVideoAdInstance.OnAdRewarded += OnAdRewarded;
			RewardedVideoAdInstance.OnAdClosed += OnAdClosed;
			RewardedVideoAdInstance.OnAdLeavingApplication += OnAdLeavingApplication;

			DataFramework.Instance.GoogleBackButtonManager.RegisterListener (this, BackButtonListener.AdmobRewarded);
		}

		private void OnAdRewarded(object sender, Reward e)
		{
			// Queued so the state change, log and analytics run on the dispatcher instead of
			// inside the SDK callback.
			mainThreadDispatcher.Enqueue(
				() => 
				{
					// Rewarded is the state OnAdClosed later checks to decide between the shown
					// and skipped events.
					Assert.IsTrue (AdState == AdState.Started  || AdState == AdState.Opening, "AdState == AdState.Started  || AdState == AdState.Opening (Value:" + AdState + ", AdType: " + AdType +")");
					AdState = AdState.Rewarded;

					Debug.Log(string.Format("{0}: {1} with {2}: {3}", 
						"AdMob::OnAdRewarded",
						sender, 
						e.Type, 
						e.Amount)
					);

					// Send event
					analytics.FireAdRewarded (new AnalyticsAdData { AdType = AdType.ToString(), ClassName = GetClassName() }, AnalyticsFireMode.Instant);
				}
			);
		}

		protected override void OnAdClosed (object sender, EventArgs args)
		{
			// Queued ahead of base.OnAdClosed, so that on the same dispatcher the flag is set
			// before later close work reads it.
			mainThreadDispatcher.Enqueue (
				() =>
				{
					wasRewarded = AdState == AdState.Rewarded;
				}
			);
			
			base.OnAdClosed (sender, args);
		}

		protected override void AfterAdClosed(EventArgs args)
		{
			RewardedVideoEventArgs newArgs = new RewardedVideoEventArgs ();
			newArgs.BaseEventArgs = args;
			newArgs.RewardedVideoType = ShownRewardedVideoType;

			// A close after a reward raises RewardedVideoShown; any other close raises
			// RewardedVideoSkipped. The null checks skip raising when nothing is subscribed.
			if (wasRewarded)
			{
				if (RewardedVideoShown != null)
				{
					RewardedVideoShown.Invoke (this, newArgs);
				}
			}
			else
			{
				if (RewardedVideoSkipped != null)
				{
					RewardedVideoSkipped.Invoke (this, newArgs);
				}
			}
		}

		public delegate void RewardedVideoEventHandler (object sender, RewardedVideoEventArgs e);

		public event RewardedVideoEventHandler RewardedVideoShown;
		public event RewardedVideoEventHandler RewardedVideoSkipped;
	}
}
