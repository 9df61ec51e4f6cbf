// Stand-in for I2 Localization's I2.Loc.LocalizationManager and ScriptLocalization: the current language and the term lookup.
using System.Collections.Generic;

namespace I2.Loc
{
    /// <summary>Holds the language sources and the current language.</summary>
    public static class LocalizationManager
    {
        private static string currentLanguage;

        /// <summary>The language sources; the first one stands for the game's global source, empty until a CSV is imported.</summary>
        public static List<LanguageSource> Sources = new List<LanguageSource> { new LanguageSource() };

        /// <summary>The language set last, else the first language of the sources, else an empty string.</summary>
        public static string CurrentLanguage
        {
            get
            {
                if (!string.IsNullOrEmpty(currentLanguage))
                {
                    return currentLanguage;
                }
                List<string> languages = GetAllLanguages();
                return languages.Count > 0 ? languages[0] : string.Empty;
            }
            set { currentLanguage = value; }
        }

        /// <summary>Every language name of the sources, once each.</summary>
        public static List<string> GetAllLanguages()
        {
            List<string> all = new List<string>();
            foreach (LanguageSource source in Sources)
            {
                foreach (string language in source.GetLanguages())
                {
                    if (!all.Contains(language))
                    {
                        all.Add(language);
                    }
                }
            }
            return all;
        }

        /// <summary>The translation of a term in the current language from the first source that has one, else null.</summary>
        public static string GetTermTranslation(string term)
        {
            string language = CurrentLanguage;
            foreach (LanguageSource source in Sources)
            {
                string translation = source.GetTranslation(term, language);
                if (translation != null)
                {
                    return translation;
                }
            }
            return null;
        }
    }

    /// <summary>Terms read from code.</summary>
    public static class ScriptLocalization
    {
        /// <summary>The translation of a term from the loaded sources, else the term itself.</summary>
        public static string Get(string term)
        {
            return LocalizationManager.GetTermTranslation(term) ?? term;
        }
    }
}
