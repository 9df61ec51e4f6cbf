/*
 * Plays the daily spin and the slot machine on a player started from its own empty temp save
 * folder. Each test first taps through the start screen to the map, then opens the popup directly
 * through PopupManager.Instance.ShowPU and checks the consumables and spin state before and after
 * its taps.
 */
using System;
using System.IO;
using Belrino.Mahjong;
using Belrino.Tests.Screens;
using Player;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Social
{
    /// <summary>
    /// The daily spin and the slot machine handing out their prizes through the gift popup, as the player's
    /// set-up holds their prefabs.
    /// </summary>
    [Collection("Engine")]
    public class SpinTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own uniquely named
        /// folder, and Dispose deletes that folder with everything in it.
        /// </summary>
        private readonly string save = Path.Combine(Path.GetTempPath(), "belrino-spin-" + Guid.NewGuid().ToString("N"));
        private readonly DataFramework framework;

        public SpinTests()
        {
            framework = PlayerStart.Start(save);
        }

        public void Dispose()
        {
            Directory.Delete(save, true);
        }

        [Fact]
        public void TheDailySpinIsClaimedOnOpeningAndItsPrizeIsGranted()
        {
            Assert.True(Startup.TapWhenThere("playButtonObject"));
            // The list is changed in place: every slot gets the first entry's product id, so the
            // wheel grants that prize wherever it stops.
            var prices = framework.GameConfig.GameConfiguration.ui.dailySpin.availablePrices;
            string prize = prices[0];
            for (int i = 0; i < prices.Count; i++)
            {
                prices[i] = prize;
            }

            int gold = framework.UserData.Consumables.Gold;
            // The gold the player should gain is read from the product that the prize id names.
            int prizeGold = framework.GameConfig.GameConfiguration.GetProductById(prize).goods.gold.count;
            var challenges = framework.Challenges;
            // A minimum level of 0 and exactly the minimum number of stars make the spin
            // claimable, which the next assertion checks.
            framework.GameConfig.UI.dailySpin.minLevel = 0;
            framework.UserData.Settings.SpinStarsCollected = framework.GameConfig.UI.dailySpin.minStars;
            Assert.Equal(Challenges.SpinState.Claimable, challenges.SpinAvailableState);

            // Opening the popup is what marks the spin as claimed, before the spin button is
            // tapped.
            PopupManager.Instance.ShowPU(PopupType.DailySpin, OpenFlags.None, new DailySpinPUData());
            Assert.Equal(Challenges.SpinState.ClaimedToday, challenges.SpinAvailableState);
            Assert.True(Startup.TapWhenThere("DailySpin/spinButton"));

            // Five seconds of frames let the wheel stop and the prize be paid before the gold is
            // compared.
            Startup.Run(5f);
            Assert.Equal(gold + prizeGold, framework.UserData.Consumables.Gold);
            Assert.Equal(Challenges.SpinState.ClaimedToday, challenges.SpinAvailableState);
        }

        [Fact]
        public void ASlotMachineTokenSpinsAndPaysAndWithoutTokenOrGoldItSendsToTheShop()
        {
            Assert.True(Startup.TapWhenThere("playButtonObject"));
            var consumables = framework.UserData.Consumables;
            consumables.SpinTokens = 1;
            // A slot prize can be gold or any of the three power-ups, so the test sums all four
            // and asks only that the total grows.
            Func<int> goods = () => consumables.Gold + consumables.GetPowerUpAmount(SpecialType.Bomb)
                + consumables.GetPowerUpAmount(SpecialType.Time) + consumables.GetPowerUpAmount(SpecialType.Shuffle);
            int before = goods();
            PopupManager.Instance.ShowPU(PopupType.SlotMachine, OpenFlags.None, new PopupBase.PopupDataBase());

            Assert.True(Startup.TapWhenThere("SlotMachine/tokenSpinButton"));
            Assert.Equal(0, consumables.SpinTokens);
            Assert.True(Startup.TapWhenThere("GiftEffect/CloseBG"));
            Assert.True(goods() > before);

            // With the token used up and no gold, a gold spin cannot be paid, so the shop opens
            // over the slot machine.
            consumables.Gold = 0;
            Assert.True(Startup.TapWhenThere("SlotMachine/goldSpinButton"));
            Assert.Equal("LevelMap [PopupSlotMachine,PopupShop]", Startup.Screen());
            Assert.Equal(0, consumables.SpinTokens);
        }
    }
}
