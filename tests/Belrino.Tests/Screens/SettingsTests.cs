using System;
using System.IO;
using System.Linq;
using Belrino.Mahjong;
using Belrino.Tests.Data;
using I2.Loc;
using LitJson;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Belrino.Tests.Screens
{
    /// <summary>
    /// The settings popup, opened from the HUD's settings, and the languages popup that its first row opens.
    /// </summary>
    [Collection("Engine")]
    public class SettingsTests : IDisposable
    {
        public SettingsTests()
        {
            Startup.Setup(PopupManagerTests.DataFolder(), DataFrameworkSetup.NewFolder("settings"));
            // The prefabs' rows: a settings row pressed through its button, a language button with its label.
            Engine.RegisterPrefab("Popups/Settings", () => Popup(typeof(PopupSettings), Row(typeof(InterfaceSettingsItem), "OnPressed")));
            Engine.RegisterPrefab("Popups/Languages", () => Popup(typeof(PopupLanguages), Row(null, null)));
            HudTests.Set(DataFramework.Instance.CredentialsObject, "credentials", JsonCredentials.CreateFromJson(JsonMapper.ToObject(DataFrameworkSetup.CredentialsJson())));
        }

        public void Dispose()
        {
            LocalizationManager.Sources[0].Import_CSV(string.Empty, "Key,Type,Desc", eSpreadsheetUpdateMode.Replace, ',');
            LocalizationManager.CurrentLanguage = null;
            DataFrameworkSetup.Stop();
        }

        [Fact]
        public void TheSettingsLanguagesRowOpensOneButtonPerLanguageAndTheChoiceIsKeptAndAnnounced()
        {
            var info = Engine.BuildRoot(typeof(InterfaceOptionButton)).GetComponent<InterfaceOptionButton>();
            HudTests.Set(info, "type", InterfaceOptionButton.OptionType.Info);
            info.OnPressed();
            Startup.Run(0.1f);
            var settings = UnityEngine.Object.FindObjectOfType<PopupSettings>();
            var rows = settings.GetComponentsInChildren<InterfaceSettingsItem>();
            // Android shows neither Twitter nor the restore of purchases.
            Assert.Equal(8, rows.Length);

            rows[0].GetComponent<Button>().onClick.Invoke();
            Startup.Run(0.1f);
            Assert.Equal("PopupSettings,PopupLanguages", PopupManager.Instance.GetStackedPopupNames());
            var languages = UnityEngine.Object.FindObjectOfType<PopupLanguages>().GetComponentsInChildren<Button>()
                .Where(b => b.GetComponentInChildren<TMP_Text>() != null).ToArray();
            Assert.Equal(new[] { "English", "German" }, languages.Select(b => b.GetComponentInChildren<TMP_Text>().text));

            languages[1].onClick.Invoke();
            Startup.Run(0.1f);
            Assert.Equal("German", LocalizationManager.CurrentLanguage);
            Assert.Equal("German", PlayerPrefs.GetString("selectedLanguage"));
            Assert.Equal("PopupSettings,PopupMessage", PopupManager.Instance.GetStackedPopupNames());
            Assert.Contains("Die Sprache ist gewechselt.", UnityEngine.Object.FindObjectOfType<PopupMessage>().GetComponentsInChildren<TMP_Text>(true).Select(t => t.text));

            // The next start applies the stored choice.
            LocalizationManager.CurrentLanguage = "English";
            Engine.BuildRoot(typeof(I2LocalizationInitializer));
            Assert.Equal("German", LocalizationManager.CurrentLanguage);
        }

        private static GameObject Popup(Type type, GameObject itemPrefab)
        {
            var popup = Engine.BuildRoot(type);
            HudTests.Set(popup.GetComponent(type), "itemPrefab", itemPrefab);
            return popup;
        }

        private static GameObject Row(Type type, string onPressed)
        {
            var row = type == null ? new GameObject("item") : Engine.BuildRoot(type);
            var button = row.AddComponent<Button>();
            if (type != null)
            {
                Engine.AddPersistentListener(button.onClick, row.GetComponent(type), onPressed);
            }
            else
            {
                new GameObject("label").AddComponent<TextMeshProUGUI>().transform.SetParent(row.transform, false);
            }
            return row;
        }
    }
}
