using System;
using System.Linq;
using Belrino.Mahjong;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Social
{
    /// <summary>
    /// The daily spin and the slot machine handing out their prizes through the gift popup.
    /// </summary>
    [Collection("Engine")]
    public class SpinTests : IDisposable
    {
        public void Dispose()
        {
            Data.DataFrameworkSetup.Stop();
        }

        [Fact]
        public void TheDailySpinIsClaimedOnOpeningAndItsPrizeIsGranted()
        {
            var framework = SocialSetup.Start(p => Engine.RegisterPrefab("Popups/" + PopupType.DailySpin, () =>
            {
                var popup = Engine.BuildRoot(typeof(PopupDailySpin));
                SocialSetup.Set(popup.GetComponent<PopupDailySpin>(), "goodPrefab", Engine.BuildRoot(typeof(InterfaceReward)));
                return popup;
            }));
            var prices = framework.GameConfig.GameConfiguration.ui.dailySpin.availablePrices;
            string prize = prices[0];
            for (int i = 0; i < prices.Count; i++)
            {
                prices[i] = prize;
            }

            int gold = framework.UserData.Consumables.Gold;
            int prizeGold = framework.GameConfig.GameConfiguration.GetProductById(prize).goods.gold.count;
            var challenges = framework.Challenges;
            framework.GameConfig.UI.dailySpin.minLevel = 0;
            framework.UserData.Settings.SpinStarsCollected = framework.GameConfig.UI.dailySpin.minStars;
            Assert.Equal(Challenges.SpinState.Claimable, challenges.SpinAvailableState);

            var spin = (PopupDailySpin)PopupManager.Instance.ShowPU(PopupType.DailySpin, OpenFlags.None, new DailySpinPUData());
            Assert.Equal(Challenges.SpinState.ClaimedToday, challenges.SpinAvailableState);
            spin.OnSpin();

            Assert.True(SocialSetup.StepUntil(() => framework.UserData.Consumables.Gold != gold));
            Assert.Equal(gold + prizeGold, framework.UserData.Consumables.Gold);
        }
    }
}
