using System.Linq;

namespace Pelsara.Framework.Localization.UI
{
    /// <summary>
    /// A localization key with the parameters its text is formatted with; the parameters are
    /// read each time the text is made, so they show current values.
    /// </summary>
    public class LocalizationKey
    {
        private readonly LocalizationParameterDelegate[] parameters;

        public LocalizationKey(string key, params LocalizationParameterDelegate[] parameters)
        {
            Key = key;
            this.parameters = parameters ?? new LocalizationParameterDelegate[0];
        }

        public string Key { get; private set; }

        public string GetText(ILocalizationService localizationService)
        {
            return string.Format(localizationService.GetString(Key), parameters.Select(parameter => parameter()).ToArray());
        }
    }
}
