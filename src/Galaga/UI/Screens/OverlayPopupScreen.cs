using System;
using Pelsara.Framework.Core.ServiceLocator;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens
{
    /// <summary>
    /// Pop-up shown over the current screen with a localized title and an optional description,
    /// either without a button (a wait message) or with one that closes it.
    /// </summary>
    public class OverlayPopupScreen : UIBaseScreen
    {
        private const string SCREEN_NAME = "OverlayPopupScreen";

        [SerializeField]
        private Text titleText;
        [SerializeField]
        private Text descriptionText;
        [SerializeField]
        private Button button;

        private Action onButtonClick;

        /// <summary>
        /// Shows the pop-up without a button; it stays until Hide.
        /// </summary>
        public static void Show(string titleKey, string descriptionKey = null)
        {
            GetAndShowScreen().Init(titleKey, descriptionKey, false, null);
        }

        /// <summary>
        /// Shows the pop-up with a button that hides it and then calls onButtonClick, if any.
        /// </summary>
        public static void ShowWithButton(string titleKey, Action onButtonClick, string descriptionKey = null)
        {
            GetAndShowScreen().Init(titleKey, descriptionKey, true, onButtonClick);
        }

        public static void Hide()
        {
            new ServiceReference<UIManager>().Reference.HideScreen(SCREEN_NAME);
        }

        private static OverlayPopupScreen GetAndShowScreen()
        {
            var uiManager = new ServiceReference<UIManager>().Reference;
            var screen = uiManager.GetScreenByName(SCREEN_NAME);
            uiManager.ShowScreen(screen);
            return screen as OverlayPopupScreen;
        }

        private void Init(string titleKey, string descriptionKey, bool withButton, Action onButtonClick)
        {
            titleText.text = localizationService.Reference.GetString(titleKey);
            descriptionText.gameObject.SetActive(descriptionKey != null);
            if (descriptionKey != null)
            {
                descriptionText.text = localizationService.Reference.GetString(descriptionKey);
            }

            this.onButtonClick = onButtonClick;
            button.gameObject.SetActive(withButton);
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnButtonClick);
        }

        private void OnButtonClick()
        {
            var handler = onButtonClick;
            onButtonClick = null;
            Hide();
            if (handler != null)
            {
                handler();
            }
        }
    }
}
