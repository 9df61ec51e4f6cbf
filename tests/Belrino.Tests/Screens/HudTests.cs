/*
 * Starts the game through Startup on the shared data folder and taps from the title into the menu.
 * It checks that the gold counter counts up to an increased amount. It also checks that the hearts
 * field shows a refill timer while a heart is missing, and the localized full text once none is.
 * Get and Field read non-public and public instance fields by reflection, searching up through
 * base classes.
 */
using System;
using System.Reflection;
using Belrino.Mahjong;
using I2.Loc;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Screens
{
    /// <summary>
    /// The menu's HUD as the player's set-up holds it: the gold counter and the hearts with their refill timer.
    /// </summary>
    [Collection("Engine")]
    public class HudTests : IDisposable
    {
        public void Dispose()
        {
            Belrino.Tests.Data.DataFrameworkSetup.Stop();
        }

        public HudTests()
        {
            // xUnit builds a new instance for each test, so every test starts the game in its own
            // new persistent folder.
            Startup.Setup(PopupManagerTests.DataFolder(), Belrino.Tests.Data.DataFrameworkSetup.NewFolder("hud"));
        }

        [Fact]
        public void TheHudsGoldCountsUpAndItsHeartsShowTheirRefillTimer()
        {
            Engine.LoadScene(Startup.FirstScene);
            Assert.True(Startup.TapWhenThere("playButtonObject"), "playButtonObject");
            var consumables = DataFramework.Instance.UserData.Consumables;
            // Of all the InterfaceCurrency objects, the one whose private type field is Gold is
            // the counter under test.
            var gold = Array.Find(UnityEngine.Object.FindObjectsOfType<InterfaceCurrency>(), c => (InterfaceCurrency.CurrencyType)Get(c, "type") == InterfaceCurrency.CurrencyType.Gold);
            var hearts = UnityEngine.Object.FindObjectOfType<InterfaceHearts>();
            int before = consumables.Gold;
            consumables.Gold += 120;
            consumables.Hearts -= 1;
            Startup.Run(0.1f);

            var goldText = (TMP_Text)Get(gold, "currencyTextField");
            // 0.1 s after gold rises by 120, the text still shows the old amount; after 5 s more
            // it shows the new total.
            Assert.Equal(before.ToString(), goldText.text);
            // With one heart missing, the timer reads as minutes and seconds between 29:00 and
            // 30:00.
            Assert.Matches(@"^(30:00|29:\d\d)$", ((TMP_Text)Get(hearts, "heartsNextInTextField")).text);
            Startup.Run(5f);
            Assert.Equal((before + 120).ToString(), goldText.text);
            consumables.Hearts += 1;
            Startup.Run(0.1f);
            Assert.Equal(ScriptLocalization.Get("interface_heartsFull"), ((TMP_Text)Get(hearts, "heartsNextInTextField")).text);
        }

        internal static object Get(object target, string field)
        {
            return Field(target, field).GetValue(target);
        }

        private static FieldInfo Field(object target, string field)
        {
            // Walking the base types finds private fields declared on a parent class, which
            // GetField on the derived type does not return; if no type has the field,
            // ArgumentException carries its name.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (info != null)
                {
                    return info;
                }
            }
            throw new ArgumentException(field);
        }
    }
}
