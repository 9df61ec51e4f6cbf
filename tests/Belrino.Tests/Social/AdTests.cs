/*
 * Checks rewarded-video managers and the interstitial against ads that either load or fail to
 * fill. Each test starts the framework with SocialSetup.Start and waits with SocialSetup.StepUntil
 * until an integration reaches the state it needs. It then triggers a manager and waits again for
 * the grant to arrive. LockButton records the lock state that FreeHeartAdManager sets,
 * LevelStarter records how a fail popup leaves its level, and Dispose stops the data framework.
 */
using System;
using Belrino.Mahjong;
using GoogleMobileAds.Api;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Belrino.Tests.Social
{
    /// <summary>
    /// Rewarded videos granting their reward through the ad stand-in, the no-ad error path and
    /// the interstitial.
    /// </summary>
    [Collection("Engine")]
    public class AdTests : IDisposable
    {
        public void Dispose()
        {
            Data.DataFrameworkSetup.Stop();
        }

        /// <summary>
        /// A lockable button with no real Button; it only keeps the Locked flag that the manager
        /// sets.
        /// </summary>
        private sealed class LockButton : ILockableSpriteButton
        {
            public Button Button { get { return null; } }

            public bool Locked { get; set; }
        }

        private static FreeHeartAdManager FreeHeartButton(out LockButton locker)
        {
            var manager = new GameObject("FreeHeart").AddComponent<FreeHeartAdManager>();
            locker = new LockButton();
            // New text components and the lock button are injected in place of the manager's scene
            // references.
            manager.Inject(new GameObject("Text").AddComponent<TextMeshProUGUI>(), new GameObject("Amount").AddComponent<TextMeshProUGUI>(), locker);
            return manager;
        }

        [Fact]
        public void AFreeHeartVideoGrantsAHeartAndStartsTheCooldown()
        {
            var framework = SocialSetup.Start();
            var consumables = framework.UserData.Consumables;
            // Hearts are set to 2 so that a granted heart shows up as more than 2.
            consumables.Hearts = 2;
            LockButton locker;
            var manager = FreeHeartButton(out locker);
            Assert.True(SocialSetup.StepUntil(() => framework.RewardedIntegration.AdState == AdState.Loaded));
            // The manager unlocks the button only once an ad has loaded.
            Assert.True(SocialSetup.StepUntil(() => !locker.Locked), "the button unlocks once the ad is loaded");

            manager.OnFreeHeartButtonPressed();
            Assert.True(SocialSetup.StepUntil(() => consumables.Hearts > 2));

            // After the grant, a cooldown is running and the button is locked again.
            Assert.True(consumables.FreeHeartCooldownLeft > 0);
            Assert.True(locker.Locked);
        }

        [Fact]
        public void AHighlightVideoOnThePlayPopupGrantsTheHighlightBoost()
        {
            var framework = SocialSetup.Start();
            var button = Engine.BuildRoot(typeof(PlayPUHighlightBoost)).GetComponent<PlayPUHighlightBoost>();
            var consumables = framework.UserData.Consumables;
            int highlights = consumables.GetBoostAmount(BoostTypes.HighlightPlayableTiles);
            // AdAvailable becomes true once the rewarded ad has loaded.
            Assert.True(SocialSetup.StepUntil(() => button.AdAvailable));

            button.OnVideoHighlightPressed();

            Assert.True(SocialSetup.StepUntil(() => consumables.GetBoostAmount(BoostTypes.HighlightPlayableTiles) > highlights));
        }

        [Fact]
        public void WithoutAnAdTheButtonShowsTheNoAdError()
        {
            var framework = SocialSetup.Start();
            // RewardBasedVideoAd.StandInNoFill makes rewarded requests fail to fill, so the
            // integration ends in FailedToLoad.
            RewardBasedVideoAd.StandInNoFill = true;
            framework.UserData.Consumables.Hearts = 2;
            LockButton locker;
            var manager = FreeHeartButton(out locker);
            Assert.True(SocialSetup.StepUntil(() => framework.RewardedIntegration.AdState == AdState.FailedToLoad));
            string error = null;
            // The manager is injected again, this time with an error callback, so the test can
            // capture the message it would show.
            manager.Inject(new GameObject("Text").AddComponent<TextMeshProUGUI>(), new GameObject("Amount").AddComponent<TextMeshProUGUI>(), locker, e => error = e);

            manager.OnFreeHeartButtonPressed();

            // The error is the localized no-ad message, and the hearts stay at 2.
            Assert.Equal(I2.Loc.ScriptLocalization.Get(PopupMessage.ErrorMessages[ErrorType.NoAdAvailable]), error);
            Assert.Equal(2, framework.UserData.Consumables.Hearts);
        }

        [Fact]
        public void FreeGoldSumsTheWatchedVideosAndGrantsThemOnCollect()
        {
            var framework = SocialSetup.Start();
            var config = framework.GameConfig.UI.freeGoldAdManager;
            int configuredGold = framework.GameConfig.GameConfiguration.GetProductById(config.freeGoldProductId).goods.gold.count;
            // The expected total comes from two products: the regular free gold product and the
            // first free gold product.
            int additionalGold = framework.GameConfig.GameConfiguration.GetProductById(config.firstFreeGoldProductId).goods.gold.count;
            int gold = framework.UserData.Consumables.Gold;
            var manager = new GameObject("FreeGold").AddComponent<FreeGoldAdManager>();
            Assert.True(SocialSetup.StepUntil(() => framework.RewardedIntegration.AdState == AdState.Loaded));

            // Pressing the button plays the first video; once it is rewarded, CurrentProduct is
            // set and the more-ads popup is open.
            manager.OnFreeGoldButtonPressed();
            Assert.True(SocialSetup.StepUntil(() => manager.CurrentProduct != null));
            var popup = UnityEngine.Object.FindObjectOfType<PopupMoreAds>();
            Assert.True(popup != null && popup.gameObject.activeInHierarchy, "the more-ads popup is open");
            Assert.True(SocialSetup.StepUntil(() => framework.RewardedIntegration.AdState == AdState.Loaded));
            // OnIncrease plays another video, and CurrentProduct's gold becomes the sum of both
            // products, for example 20 + 10 = 30.
            popup.OnIncrease();
            Assert.True(SocialSetup.StepUntil(() => manager.CurrentProduct.goods.gold.count == configuredGold + additionalGold));
            // Collecting grants the summed gold and starts a free gold timeout.
            popup.OnCollect();
            Assert.True(SocialSetup.StepUntil(() => framework.UserData.Consumables.Gold == gold + configuredGold + additionalGold));

            Assert.True(framework.UserData.Settings.FreeGoldTimeoutSecondsLeft > 0);
            // The configured product still holds its own amount, so CurrentProduct is a separate
            // object whose gold was increased.
            Assert.Equal(configuredGold, framework.GameConfig.GameConfiguration.GetProductById(config.freeGoldProductId).goods.gold.count);
        }

        [Fact]
        public void TheComebackVideoDoublesTheGiftButNotTheConfiguredProduct()
        {
            var framework = SocialSetup.Start();
            var product = framework.GameConfig.GameConfiguration.GetProductById(framework.GameConfig.UI.comebackStreakProducts[0]);
            int configuredGold = product.goods.gold.count;
            int gold = framework.UserData.Consumables.Gold;
            var manager = Engine.BuildRoot(typeof(DoubleComebackRewardAdManager)).GetComponent<DoubleComebackRewardAdManager>();
            // The manager is given the configured product object itself.
            manager.CurrentProduct = product;
            Assert.True(SocialSetup.StepUntil(() => framework.RewardedIntegration.AdState == AdState.Loaded));
            bool finished = false;

            manager.StartAd(() => finished = true, new Mahjong.AnalyticsDataDispatching.AnalyticsComebackData());

            // The video doubles the gift, so a product worth 50 gold adds 100.
            Assert.True(SocialSetup.StepUntil(() => framework.UserData.Consumables.Gold == gold + 2 * configuredGold));
            // The configured product keeps its amount, so the doubling does not write into it.
            Assert.Equal(configuredGold, product.goods.gold.count);
            // The finish callback has not run by the time the doubled gold has arrived.
            Assert.False(finished);
        }

        [Fact]
        public void WithoutAnInterstitialItsCallbackRunsAtOnce()
        {
            var framework = SocialSetup.Start();
            // InterstitialAd.StandInNoFill makes the interstitial fail to load.
            InterstitialAd.StandInNoFill = true;
            Assert.True(SocialSetup.StepUntil(() => framework.AdMobInterstitial.AdState == AdState.FailedToLoad));
            bool closed = false;

            // With no loaded interstitial, Show runs the callback before it returns.
            framework.AdMobInterstitial.Show(() => closed = true);

            Assert.True(closed);
        }

        /// <summary>
        /// Records the leave type that the fail popup passes on; ShowPlayPU does nothing in this
        /// class.
        /// </summary>
        private sealed class LevelStarter : ILevelStartLocation
        {
            public LeaveLevelType? Left;

            public void LeaveLevel(LeaveLevelType leaveType, UserProgress.ProgressStruct progress)
            {
                Left = leaveType;
            }

            public void ShowPlayPU(LevelData level, LevelContext context)
            {
            }
        }

        [Fact]
        public void ClosingTheFailPopupLeavesTheLevelAfterTheInterstitial()
        {
            // Popups/Fail is registered as a root object built with a PopupFail component.
            var framework = SocialSetup.Start(p => Engine.RegisterPrefab("Popups/" + PopupType.Fail, () => Engine.BuildRoot(typeof(PopupFail))));
            Assert.True(SocialSetup.StepUntil(() => framework.AdMobInterstitial.AdState == AdState.Loaded));
            var starter = new LevelStarter();
            // The fail popup's data uses an empty LevelData, a new context and a new result.
            var fail = PopupManager.Instance.ShowPU(PopupType.Fail, OpenFlags.None, new FailPUData
            {
                levelStarter = starter,
                level = ScriptableObject.CreateInstance<LevelData>(),
                levelContext = new LevelContext(),
                levelResult = new LevelResultData()
            });
            // The flag is reset so that the later true proves the close showed the interstitial.
            AdMobIntegrationInterstitial.HasSeenInterstitial = false;

            fail.ClosePU(false);

            // ClosePU does not leave the level directly; the leave comes in a later step, after
            // the interstitial, and is of type Lose.
            Assert.Null(starter.Left);
            Assert.True(SocialSetup.StepUntil(() => starter.Left != null));
            Assert.Equal(LeaveLevelType.Lose, starter.Left);
            Assert.True(AdMobIntegrationInterstitial.HasSeenInterstitial);
        }
    }
}
