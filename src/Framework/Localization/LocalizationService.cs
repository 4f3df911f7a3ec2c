using System;
using System.Globalization;
using UnityEngine;

namespace Pelsara.Framework.Localization
{
    /// <summary>
    /// Gives the text of a key in the chosen language ("english" or "dutch"), read from the
    /// localization file on first use. The choice is kept in PlayerPrefs for the next start.
    /// </summary>
    public class LocalizationService : MonoBehaviour, ILocalizationService
    {
        #region Constants
        private const string LANGUAGE_PREFS_KEY = "Language";
        private const string DEFAULT_LANGUAGE = "english";
        #endregion

        #region Serialized Fields
        /// <summary>
        /// Comma separated values: a "key" column, then one column per language.
        /// </summary>
        [SerializeField]
        private TextAsset localizationFile;
        #endregion

        #region Fields
        private LanguageData languageData;
        private string language;
        #endregion

        public event Action<ILocalizationService> OnLanguageChangeEvent;

        /// <summary>
        /// Read lazily, so services that ask for a string in their own Awake find it ready.
        /// </summary>
        private LanguageData LanguageData
        {
            get
            {
                if (languageData == null)
                {
                    if (localizationFile == null)
                    {
                        Debug.LogError("LocalizationService has no localization file");
                    }
                    languageData = new LanguageData(localizationFile != null ? localizationFile.text : null);
                }
                return languageData;
            }
        }

        #region Methods
        public string GetLanguage()
        {
            if (language == null)
            {
                language = PlayerPrefs.GetString(LANGUAGE_PREFS_KEY, DEFAULT_LANGUAGE);
            }
            return language;
        }

        /// <summary>
        /// Stores the language for the next start and tells the listeners, which read the new
        /// texts from the service they are given.
        /// </summary>
        public void SetLanguage(string language)
        {
            this.language = language;
            PlayerPrefs.SetString(LANGUAGE_PREFS_KEY, language);
            if (OnLanguageChangeEvent != null)
            {
                OnLanguageChangeEvent(this);
            }
        }

        public bool IsCurrentLanguageValid()
        {
            return LanguageData.HasLanguage(GetLanguage());
        }

        /// <summary>
        /// An unknown key comes back as the key itself, so a missing text shows up on screen.
        /// </summary>
        public string GetString(string key)
        {
            return LanguageData.GetString(GetLanguage(), key) ?? key;
        }

        public CultureInfo GetCultureInfo()
        {
            switch (GetLanguage())
            {
                case "english":
                    return CultureInfo.GetCultureInfo("en-US");
                case "dutch":
                    return CultureInfo.GetCultureInfo("nl-NL");
                default:
                    return CultureInfo.InvariantCulture;
            }
        }
        #endregion
    }
}
