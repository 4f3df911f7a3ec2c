/*
 * Contract for the active language: setting and checking it, looking up strings by key, reading
 * its culture and announcing changes.
 */
namespace Pelsara.Framework.Localization
{
    using System.Globalization;

    public interface ILocalizationService
    {
        event System.Action<ILocalizationService> OnLanguageChangeEvent;
        void SetLanguage(string language);
        bool IsCurrentLanguageValid();
        string GetLanguage();
        string GetString(string key);
        CultureInfo GetCultureInfo();
    }
}
