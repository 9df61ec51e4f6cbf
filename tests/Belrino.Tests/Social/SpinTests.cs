using System;
using System.Collections.Generic;
using System.Linq;
using Belrino.Mahjong;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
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

        /// <summary>
        /// The slot machine prefab: three wheels of three slots that show only the given symbol.
        /// </summary>
        private static GameObject SlotMachine(PopupSlotMachine.WS symbol)
        {
            var root = Engine.BuildRoot(typeof(PopupSlotMachine));
            var machine = root.GetComponent<PopupSlotMachine>();
            var provider = new GameObject("WSProvider").AddComponent<WSProvider>();
            provider.transform.SetParent(root.transform, false);
            SocialSetup.Set(provider, "wsImages", Enum.GetValues(typeof(PopupSlotMachine.WS)).Cast<PopupSlotMachine.WS>()
                .Select(ws => new WSProvider.WSImage { ws = ws, image = Engine.BuildRoot(typeof(Image)).GetComponent<Image>() }).ToList());
            var wheels = Enumerable.Range(0, 3).Select(w =>
            {
                var wheel = Engine.BuildRoot(typeof(TileSetWheel)).GetComponent<TileSetWheel>();
                wheel.transform.SetParent(root.transform, false);
                SocialSetup.Set(wheel, "slots", Enumerable.Range(0, 3).Select(s => Engine.BuildRoot(typeof(TileSetSlot)).GetComponent<TileSetSlot>()).ToArray());
                return wheel;
            }).ToArray();
            SocialSetup.Set(machine, "wheels", wheels);
            SocialSetup.Set(machine, "wheelIcons", new List<PopupSlotMachine.WS> { symbol });
            SocialSetup.Set(machine, "wheelsWSProvider", provider);
            SocialSetup.Set(machine, "priceBoardsWSProvider", provider);
            SocialSetup.Set(machine, "hideDuringSpinGOs", new[] { new GameObject("Hidden") });
            return root;
        }

        [Fact]
        public void ASlotMachineTokenSpinsAndThreeGoldSymbolsWinTheirPrize()
        {
            var framework = SocialSetup.Start(p => Engine.RegisterPrefab("Popups/" + PopupType.SlotMachine, () => SlotMachine(PopupSlotMachine.WS.Gold)));
            framework.UserData.Consumables.SpinTokens = 1;
            int gold = framework.UserData.Consumables.Gold;
            var machine = (PopupSlotMachine)PopupManager.Instance.ShowPU(PopupType.SlotMachine, OpenFlags.None, new PopupBase.PopupDataBase());

            machine.OnSpin();

            Assert.Equal(0, framework.UserData.Consumables.SpinTokens);
            Assert.True(SocialSetup.StepUntil(() => framework.UserData.Consumables.Gold != gold));
            Assert.Equal(gold + 150, framework.UserData.Consumables.Gold);
        }
    }
}
