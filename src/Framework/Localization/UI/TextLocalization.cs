using System;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Framework.Localization.UI
{
    /// <summary>
    /// Shows the localized text of its key on the Text beside it, formatted with the values of the
    /// parameters handler when one is set. The text is made again on every language change and,
    /// while a handler is set, every frame, so changing values (a countdown) stay current.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class TextLocalization : MonoBehaviour
    {
        #region Serialized Fields
        [SerializeField]
        private string key;
        #endregion

        #region Fields
        private Func<string[]> parametersHandler;
        private ServiceReference<ILocalizationService> localizationService;
        #endregion

        #region Methods
        /// <summary>
        /// The handler gives the string.Format arguments of the text ({0}, {1}, ...).
        /// </summary>
        public void SetParametersHandler(Func<string[]> handler)
        {
            parametersHandler = handler;
            Refresh();
        }

        private void OnEnable()
        {
            if (localizationService.Reference != null)
            {
                localizationService.Reference.OnLanguageChangeEvent += OnLanguageChange;
            }
            Refresh();
        }

        private void OnDisable()
        {
            if (localizationService.CachedReference != null)
            {
                localizationService.CachedReference.OnLanguageChangeEvent -= OnLanguageChange;
            }
        }

        private void Update()
        {
            if (parametersHandler != null)
            {
                Refresh();
            }
        }

        private void OnLanguageChange(ILocalizationService service)
        {
            Refresh();
        }

        private void Refresh()
        {
            ILocalizationService service = localizationService.Reference;
            if (service == null || string.IsNullOrEmpty(key))
            {
                return;
            }

            string text = service.GetString(key);
            GetComponent<Text>().text = parametersHandler == null ? text : string.Format(text, (object[])parametersHandler());
        }
        #endregion
    }
}
