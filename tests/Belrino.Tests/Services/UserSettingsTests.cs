/*
 * Saves a UserSettings to a dictionary and loads it back, checking that the focus-lost ticks are
 * stamped with the current system time and that DeCheatProofTimeSettings survives the round trip.
 */
using System.Collections.Generic;
using Belrino.Mahjong;
using Xunit;

namespace Belrino.Tests.Services
{
    [Collection("Engine")]
    public class UserSettingsTests
    {
        [Fact]
        public void SettingsSaveTheSystemTicksAndLoadBackOffAndroid()
        {
            // The system ticks read before and after saving bound the stored
            // setting.focusLostTicks value.
            long before = TimeHelper.GetCurrentSystemTicks();
            var settings = new UserSettings();
            settings.DeCheatProofTimeSettings = true;
            var saved = new Dictionary<string, string>();
            settings.SaveToDictionary(saved);

            Assert.InRange(long.Parse(saved["setting.focusLostTicks"]), before, TimeHelper.GetCurrentSystemTicks());
            var loaded = new UserSettings();
            loaded.LoadFromDictionary(saved);
            Assert.True(loaded.DeCheatProofTimeSettings);
        }
    }
}
