/*
 * Checks that a name entered in PopupProfile is saved and shown with list words cut out, and that
 * a name made only of list words leaves the saved one in place.
 */
using System;
using System.Reflection;
using Belrino.Mahjong;
using Belrino.Tests.Social;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Versions
{
    /// <summary>
    /// The profile name typed into PopupProfile, filtered against the bad-word list before it is saved.
    /// </summary>
    [Collection("Engine")]
    public class PopupProfileTests : IDisposable
    {
        public void Dispose()
        {
            // xUnit makes a new instance for each test, so this stops the data framework after
            // every test.
            Data.DataFrameworkSetup.Stop();
        }

        [Fact]
        public void BadWordsAreCutFromTheNameAndANameOfOnlyBadWordsKeepsTheSavedOne()
        {
            // The word list holds two CRLF-separated entries and is written before the framework
            // starts and the popup is built.
            Data.DataFrameworkSetup.WriteResource("BadWordList.txt", "bad\r\nugly");
            var framework = SocialSetup.Start();
            var popup = Engine.BuildRoot(typeof(PopupProfile)).GetComponent<PopupProfile>();
            // The name field is private, so it is read by reflection.
            var input = (InputField)typeof(PopupProfile).GetField("nameInput", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(popup);

            // Cutting "bad" from "Mabadx" leaves "Max".
            input.onEndEdit.Invoke("Mabadx");

            Assert.Equal("Max", framework.UserData.Settings.ProfileName);
            Assert.Equal("Max", input.text);

            // Cutting both words leaves nothing, so the earlier "Max" must remain.
            input.onEndEdit.Invoke("uglybad");

            Assert.Equal("Max", framework.UserData.Settings.ProfileName);
            Assert.Equal("Max", input.text);
        }
    }
}
