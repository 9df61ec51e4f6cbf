using I2.Loc;
using UnityEngine;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Applies the language the player chose in an earlier session and stores each new choice.
    /// Until a choice is made the localization's own current language stays.
    /// </summary>
    public class I2LocalizationInitializer : MonoBehaviour
    {
        private const string LanguagePrefsKey = "selectedLanguage";

        private void Awake()
        {
            string language = PlayerPrefs.GetString(LanguagePrefsKey, string.Empty);

            // A stored language that the sources no longer offer is ignored.
            if (LocalizationManager.GetAllLanguages().Contains(language))
            {
                LocalizationManager.CurrentLanguage = language;
            }
        }

        public void SetLanguage(string language)
        {
            LocalizationManager.CurrentLanguage = language;
            PlayerPrefs.SetString(LanguagePrefsKey, language);
            PlayerPrefs.Save();
        }
    }
}
