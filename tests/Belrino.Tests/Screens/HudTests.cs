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
    /// The menu's HUD: the gold counter, the hearts with their refill timer, and the settings button that opens
    /// the music and sound toggles, which the user's settings keep.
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
            Startup.Setup(PopupManagerTests.DataFolder(), Belrino.Tests.Data.DataFrameworkSetup.NewFolder("hud"));
        }

        [Fact]
        public void GoldCountsUpHeartsShowTheirRefillTimerAndTheSettingsToggleMusicAndSoundOff()
        {
            var consumables = DataFramework.Instance.UserData.Consumables;
            var gold = Engine.BuildRoot(typeof(InterfaceCurrency));
            var hearts = Engine.BuildRoot(typeof(InterfaceHearts));
            Startup.Run(0.1f);
            int before = consumables.Gold;
            consumables.Gold += 120;
            consumables.Hearts -= 1;
            Startup.Run(0.1f);

            var goldText = (TMP_Text)Get(gold.GetComponent<InterfaceCurrency>(), "currencyTextField");
            Assert.Equal(before.ToString(), goldText.text);
            Assert.Matches(@"^(30:00|29:\d\d)$", ((TMP_Text)Get(hearts.GetComponent<InterfaceHearts>(), "heartsNextInTextField")).text);
            Startup.Run(5f);
            Assert.Equal((before + 120).ToString(), goldText.text);
            consumables.Hearts += 1;
            Startup.Run(0.1f);
            Assert.Equal(ScriptLocalization.Get("interface_heartsFull"), ((TMP_Text)Get(hearts.GetComponent<InterfaceHearts>(), "heartsNextInTextField")).text);

            var music = Option(InterfaceOptionButton.OptionType.Music);
            var sound = Option(InterfaceOptionButton.OptionType.Sound);
            var settings = Engine.BuildRoot(typeof(InterfaceSettingsButton)).GetComponent<InterfaceSettingsButton>();
            Set(settings, "optionButtons", new InterfaceOptionButton[] { music, sound });
            Set(settings, "queueRunner", settings);
            settings.SetSettingsVisibility(true);
            Startup.Run(1f);
            Assert.True(music.gameObject.activeSelf && music.IsToggleOn, "music shown and on");

            music.OnPressed();
            sound.OnPressed();
            Assert.False(music.IsToggleOn || sound.IsToggleOn, "both toggles off");
            Assert.False(DataFramework.Instance.UserData.Settings.MusicEnabled, "MusicEnabled kept off");
            Assert.False(DataFramework.Instance.UserData.Settings.SoundEnabled, "SoundEnabled kept off");
            settings.SetSettingsVisibility(false);
            Startup.Run(1f);
            Assert.False(music.gameObject.activeSelf, "music hidden");
        }

        /// <summary>An option of the settings button, as the scene holds it: hidden until the settings open.</summary>
        private static InterfaceOptionToggle Option(InterfaceOptionButton.OptionType type)
        {
            var option = Engine.BuildRoot(typeof(InterfaceOptionToggle), type.ToString()).GetComponent<InterfaceOptionToggle>();
            Set(option, "type", type);
            option.Active = false;
            return option;
        }

        internal static object Get(object target, string field)
        {
            return Field(target, field).GetValue(target);
        }

        internal static void Set(object target, string field, object value)
        {
            Field(target, field).SetValue(target, value);
        }

        private static FieldInfo Field(object target, string field)
        {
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
