using System;
using System.IO;
using System.Linq;
using Belrino.Mahjong;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Belrino.Tests.Screens
{
    /// <summary>
    /// Popups opening, stacking, closing, the back button and error popups, through PopupManager.
    /// </summary>
    [Collection("Engine")]
    public class PopupManagerTests
    {
        private readonly PopupManager manager;

        public PopupManagerTests()
        {
            Player.Startup.Setup(DataFolder(), Path.Combine(Path.GetTempPath(), "belrino-popups-" + Guid.NewGuid().ToString("N")));
            Engine.RegisterPrefab("PopupManager", () => Engine.BuildRoot(typeof(PopupManager)));
            Engine.RegisterPrefab("AudioController", () => Engine.BuildRoot(typeof(AudioController)));
            Engine.RegisterPrefab("Popups/YesNo", () => Engine.BuildRoot(typeof(PopupYesNo)));
            Engine.RegisterPrefab("Popups/Message", () => Engine.BuildRoot(typeof(PopupMessage)));
            manager = PopupManager.Instance;
            Engine.Step();
        }

        [Fact]
        public void AnErrorPopupStacksOnTopAndTheBackButtonClosesOnlyIt()
        {
            bool yes = false;
            var yesNo = (PopupYesNo)manager.ShowPU(PopupType.YesNo, OpenFlags.None, new YesNoData
            {
                onOption1 = () => yes = true,
                onOption2 = () => { }
            });
            manager.ShowErrorPU(ErrorType.NoInternetConnection);
            var message = UnityEngine.Object.FindObjectOfType<PopupMessage>();
            var closeButton = new GameObject("CloseButton").AddComponent<Button>();
            closeButton.transform.SetParent(message.transform, false);
            closeButton.onClick.AddListener(message.OnOkButtonPressed);

            Assert.Equal("PopupYesNo,PopupMessage", manager.GetStackedPopupNames());
            Assert.Contains(ScriptLocalization.Get(PopupMessage.ErrorMessages[ErrorType.NoInternetConnection]),
                message.GetComponentsInChildren<TMP_Text>(true).Select(t => t.text));

            Assert.Equal(GoogleBackButtonState.Claimed, manager.OnGoogleBackButtonPressed());
            Assert.Equal("PopupYesNo", manager.GetStackedPopupNames());
            Assert.False(message.gameObject.activeSelf);
            yesNo.OnOption1();
            Assert.True(yes);
        }

        [Fact]
        public void ClearStackClosesTheOpenPopupsAndRunsTheirCloseActions()
        {
            bool afterClose = false;
            manager.ShowPU(PopupType.Message, OpenFlags.None, new MessageData
            {
                messageType = PopupMessageType.Notice,
                uniqueMessage = "first",
                afterClose = () => afterClose = true
            });

            manager.ShowPU(PopupType.YesNo, OpenFlags.ClearStack, new YesNoData { onOption1 = () => { }, onOption2 = () => { } });

            Assert.True(afterClose);
            Assert.Equal("PopupYesNo", manager.GetStackedPopupNames());
        }

        private static string DataFolder()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Belrino.sln")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, "004_Belrino", "Data");
        }
    }
}
