/*
 * Builds LanguageData either from a language name or from a given TextAsset.
 */
namespace Pelsara.Framework.Localization
{
    using UnityEngine;

    public interface ILanguageDataFactory
    {
        LanguageData LoadLanguageData(string language);
        LanguageData LoadLanguageData(TextAsset asset);
    }
}
