/*
 * Runs three ad flows: the interstitial shown when a lost level is retried, the comeback popup's
 * claim, and AdColony standing in for AdMob rewarded videos. The first test drives the full player
 * through taps from the title. The other two start through SocialSetup.Start, whose callback
 * registers a popup prefab or writes the ads configuration. SocialSetup.StepUntil steps the engine
 * until a condition holds and its result is asserted true, and Dispose stops the data framework.
 */
using System;
using Belrino.Mahjong;
using LitJson;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Social
{
    /// <summary>
    /// The interstitial between a lost level and its play popup, the plain comeback claim and the
    /// AdColony rewarded integration.
    /// </summary>
    [Collection("Engine")]
    public class AdFlowTests : IDisposable
    {
        public void Dispose()
        {
            Data.DataFrameworkSetup.Stop();
        }

        [Fact]
        public void RetryingALostLevelShowsTheInterstitialThenThePlayPopupWhosePlayStartsTheLevelAgain()
        {
            Startup.Setup(Screens.PopupManagerTests.DataFolder(), Data.DataFrameworkSetup.NewFolder("interstitial"));
            // The ads configuration names only an AdMob interstitial unit.
            PlayerPrefs.SetString("AdsConfiguration", "{\"admob\":{\"interstitial\":\"interstitial\"}}");
            // An ad request reads the hidden credentials: the test hands in its own.
            Data.DataFrameworkSetup.HandInServer();
            Engine.LoadScene(Startup.FirstScene);
            Assert.True(Startup.TapWhenThere("playButtonObject"), "playButtonObject");
            Assert.True(Startup.TapWhenThere("Level1/button"), "Level1/button");
            Assert.True(Startup.TapWhenThere("Play/playButton"), "Play/playButton");
            var controller = MahjongSceneManager.Instance.GameController;
            var model = controller.Model;
            // Declining the continue offer loses the level and leads to the fail popup.
            controller.OnContinueDeclined();
            // The test waits for the interstitial to load so that the retry can show it.
            Assert.True(SocialSetup.StepUntil(() => DataFramework.Instance.AdMobInterstitial.AdState == AdState.Loaded));
            // The flag is reset so that the later true proves this retry showed the interstitial.
            AdMobIntegrationInterstitial.HasSeenInterstitial = false;

            Assert.True(Engine.Tap("againButton"));
            Assert.Equal("GameBoard [PopupFail]", Startup.Screen());
            // After one second of run time, the interstitial has been seen and the play popup has
            // replaced the fail popup.
            Startup.Run(1f);
            Assert.True(AdMobIntegrationInterstitial.HasSeenInterstitial);
            Assert.Equal("GameBoard [PopupPlay]", Startup.Screen());

            Assert.True(Startup.TapWhenThere("Play/playButton"), "Play/playButton");
            // Starting the level again clears the seen flag.
            Assert.False(AdMobIntegrationInterstitial.HasSeenInterstitial);
            Assert.Equal("GameBoard []", Startup.Screen());
            // A new model object shows that the level really started over.
            Assert.NotSame(model, controller.Model);
        }

        [Fact]
        public void ClaimingTheComebackDayGrantsItsGoldAndCountsTheDay()
        {
            // Popups/Comeback is registered as a root object built with a PopupComeBack component.
            var framework = SocialSetup.Start(p => Engine.RegisterPrefab("Popups/" + PopupType.Comeback, () => Engine.BuildRoot(typeof(PopupComeBack))));
            // The first comeback streak product sets how much gold the claim should add.
            var product = framework.GameConfig.GameConfiguration.GetProductById(framework.GameConfig.UI.comebackStreakProducts[0]);
            int gold = framework.UserData.Consumables.Gold;
            bool claimed = false;
            var popup = (PopupComeBack)PopupManager.Instance.ShowPU(PopupType.Comeback, OpenFlags.None, new ComebackPopupData { claimAction = () => claimed = true });

            popup.OnClaim();

            Assert.True(claimed);
            // One claim sets the count of claimed streak days to 1.
            Assert.Equal(1, framework.UserData.Settings.CombebackStreakDaysClaimed);
            // The gold arrives over later steps, so the test waits for the balance to reach the
            // start value plus the product's gold.
            Assert.True(SocialSetup.StepUntil(() => framework.UserData.Consumables.Gold == gold + product.goods.gold.count));
        }

        [Fact]
        public void AnAdColonyVideoConfiguresItsZoneLoadsAndRewards()
        {
            var framework = SocialSetup.Start(p => PlayerPrefs.SetString("AdsConfiguration", "{\"adcolony\":{\"appId\":\"app\",\"rewardedVideo\":\"zone\"}}"));
            var adColony = framework.GetComponentInChildren<AdColonyRewarded>(true);
            // One rewarded provider at a time: AdColony takes AdMob's place.
            framework.RewardedIntegration.enabled = false;
            framework.GoogleBackButtonManager.RemoveListener(BackButtonListener.AdmobRewarded);
            adColony.enabled = true;
            // Forces a load now instead of waiting for the integration to load by itself.
            adColony.TriggerForceLoad();
            Assert.True(SocialSetup.StepUntil(() => adColony.AdState == AdState.Loaded));
            // The configured zone is the only zone id passed to AdColony.
            Assert.Equal(new[] { "zone" }, AdColony.Ads.StandInZoneIds);
            RewardedVideoType? rewarded = null;
            adColony.RewardedVideoShown += (sender, e) => rewarded = e.RewardedVideoType;

            // Show returns true once a loaded ad starts playing. The reward comes later through
            // RewardedVideoShown with the video type that was passed in.
            Assert.True(adColony.Show(RewardedVideoType.FreeGold));

            Assert.True(SocialSetup.StepUntil(() => rewarded != null));
            Assert.Equal(RewardedVideoType.FreeGold, rewarded);
        }
    }
}
