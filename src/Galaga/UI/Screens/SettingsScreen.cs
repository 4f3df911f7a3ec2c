/*
 * Drives the settings screen: sound, music and notification toggles stored in PlayerPrefs, a
 * two-language switch, external links, Facebook logout and purchase restoring. OnScreenInitialize
 * wires every button once and applies the stored toggle values, and OnDestroy unhooks them.
 * Restoring blocks the back button and starts a timeout routine. Each restored id stops the
 * timeout, runs a local restore and allows the back button again. The gacha item lists that result
 * are queued so GachaScreen shows them one after another. Most actions also record an analytics
 * event.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Utilities;
using Pelsara.Galaga.Core;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Data.Gacha;
using Pelsara.Galaga.Extensions;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.UI.Widgets;
using Pelsara.Implementation.Ads;
using Pelsara.Implementation.GameAnalytic;
using Pelsara.Implementation.InAppPurchases;
using Pelsara.Implementation.Social;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens
{
    using DeltaDNA;
    public class SettingsScreen : UIBaseScreen, IOnScreenInitialize
    {
        //Mixer float parameters
        private const string MUSIC_VOLUME_FLOAT_PARAMETER = "MusicVolume";
        private const string SFX_VOLUME_FLOAT_PARAMETER = "SFXVolume";
        private const string UI_VOLUME_FLOAT_PARAMETER = "UIVolume";

        private const string SOUND_MUTE_STORAGE_KEY = "MuteSound";
        private const string MUSIC_MUTE_STORAGE_KEY = "MuteMusic";
        public const string NOTIFICATIONS_STORAGE_KEY = "Notifications";
        /// <summary>
        /// Exposed mixer parameters are in decibels: 0 leaves a group at unit gain, and -80 is the
        /// mixer's lowest setting, which silences it.
        /// </summary>
        private const float VOLUME_ON = 0f;
        private const float VOLUME_OFF = -80f;

        private const string TERMS_OF_SERVICE_LINK =
            "http://legal.example/mobiletou";

        private const string PRIVACY_POLICY_LINK =
            "https://www.publisher.example/privacy-policy?redirect=false&redirectmobile=false";

        private const string SUPPORT_LINK = "mailto:support@publisher.example";
        private const string BN_STORE_LINK = "https://store.bandainamcoent.eu/galaga-wars/categories/galaga-wars";
        /// <summary>
        /// Seconds to wait for a restore callback before the failure popup appears.
        /// </summary>
        private const float RESTORE_PURCHASES_TIME_OUT = 15f;
        private const string RATE_APP_LINK = "http://play.google.com/store/apps/details?id=com.example.galagawars";

        [SerializeField] private Button menuButton;

        [SerializeField] private Button languageButton;
        [SerializeField] private Button creditsButton;
        [SerializeField] private Button facebookDisconnectButton;
        [SerializeField] private Button restorePurchasesButton;
        [SerializeField] private Button privacyPolicyButton;
        [SerializeField] private Button termsOfServiceButton;
        [SerializeField] private Button rateAppButton;

        [SerializeField] private Widgets.Toggle soundToggle;
        [SerializeField] private Widgets.Toggle musicToggle;
        [SerializeField] private Widgets.Toggle notificationToggle;

        [SerializeField] private MenuCurrencyDisplay menuCoinDisplay;

        [SerializeField] private AudioMixer masterMixer;

        private readonly ServiceReference<UIManager> uiManagerService = new ServiceReference<UIManager>();
        private readonly ServiceReference<InterstitialAdProvider> interstitialAdProviderService = new ServiceReference<InterstitialAdProvider>();
        private readonly ServiceReference<IFacebookService> facebookService = new ServiceReference<IFacebookService>();
        private readonly ServiceReference<InAppPurchaseController> inAppPurchaseService = new ServiceReference<InAppPurchaseController>();
        private readonly ServiceReference<ConfigService> configService = new ServiceReference<ConfigService>();
        private readonly ServiceReference<DeltaDnaGameAnalytic> gameAnalyticsService = new ServiceReference<DeltaDnaGameAnalytic>();
        private readonly ServiceReference<GalagaChartboostAdProvider> galagaChartboostService = new ServiceReference<GalagaChartboostAdProvider>();

        /// <summary>
        /// Timeout of the restore in progress; a restore callback stops it, and a new restore
        /// replaces it.
        /// </summary>
        private Routine restorePurchasesTimeOutRoutine;

        /// <summary>
        /// Gacha item lists from local restores waiting for GachaScreen, shown first in, first out.
        /// </summary>
        private Queue<List<GachaItemType>> gachasToShow = new Queue<List<GachaItemType>>();

        public void OnScreenInitialize(UIBaseScreen baseScreen)
        {
            menuButton.onClick.AddListener(OnClickMenu);
            languageButton.onClick.AddListener(OnLanguageButton);
            creditsButton.onClick.AddListener(OnCreditsButton);
            facebookDisconnectButton.onClick.AddListener(OnFacebookDisconnectButton);
            restorePurchasesButton.onClick.AddListener(OnRestorePurchasesButton);
            privacyPolicyButton.onClick.AddListener(OnPrivacyPolicyButton);
            termsOfServiceButton.onClick.AddListener(OnTermsOfServiceButton);
            rateAppButton.onClick.AddListener(OnRateAppButton);

            // A missing key defaults to true, so notifications start enabled on first run.
            var notificationToggleValue = PlayerPrefsUtility.GetBool(NOTIFICATIONS_STORAGE_KEY, true);
            notificationToggle.SetToggle(notificationToggleValue);
            // Calling the handler directly re-saves the stored value and records an analytics
            // event. Subscribing afterwards keeps this initial apply to a single direct call.
            OnNotificationsToggleButton(notificationToggleValue);
            notificationToggle.OnToggleChangeEvent += OnNotificationsToggleButton;
            
            // Sound and music are read, applied to the mixer and subscribed one frame later
            // through Routine. Until that frame passes, the mixer keeps whatever volumes it
            // already had.
            Routine.WaitForNumberOfFrames(1, () =>
            {
                var soundToggleValue = PlayerPrefsUtility.GetBool(SOUND_MUTE_STORAGE_KEY, true);
                soundToggle.SetToggle(soundToggleValue); //Can't use "SUR" because it makes the toggle not animate
                // This also sends a sound-change analytics event, because the handler tracks every
                // call, including this initial one.
                OnSoundToggleButton(soundToggleValue);
                soundToggle.OnToggleChangeEvent += OnSoundToggleButton;
                
                var musicToggleValue = PlayerPrefsUtility.GetBool(MUSIC_MUTE_STORAGE_KEY, true);
                musicToggle.SetToggle(musicToggleValue); //Can't use "SUR" because it makes the toggle not animate
                OnMusicToggleButton(musicToggleValue);
                musicToggle.OnToggleChangeEvent += OnMusicToggleButton;
            });
        }

        public override void Show()
        {
            base.Show();
            // The Chartboost provider is notified only when its service is registered.
            if (galagaChartboostService.Exists)
            {
                galagaChartboostService.Reference.OnTransiteToSettingsScreen();
            }
            // Logout is offered only while logged in; the state is checked again on every Show.
            facebookDisconnectButton.SetInteractableIncludingChildren(facebookService.Reference.IsLoggedIn());
        }

        private void EnableMusic(bool enabled)
        {
            // Maps the flag straight to VOLUME_ON or VOLUME_OFF, with no level in between.
            masterMixer.SetFloat(MUSIC_VOLUME_FLOAT_PARAMETER, enabled ? VOLUME_ON : VOLUME_OFF);
        }

        private void EnableSFX(bool enabled)
        {
            masterMixer.SetFloat(SFX_VOLUME_FLOAT_PARAMETER, enabled ? VOLUME_ON : VOLUME_OFF);
            // The sound toggle controls both effects and UI sounds, so both mixer groups are set
            // together.
            masterMixer.SetFloat(UI_VOLUME_FLOAT_PARAMETER, enabled ? VOLUME_ON : VOLUME_OFF);
        }

        private void OnClickMenu()
        {
            uiManagerService.Reference.ChangeScreenTo(ScreenName.Menu);
            
            //Record analytics
            gameAnalyticsService.Reference.RecordUIEvent("optionsHome");
        }

        private void OnSoundToggleButton(bool enable)
        {
            EnableSFX(enable);
            TrackSoundChange(enable);
            // The stored value is the enabled state, read back with a default of true in
            // OnScreenInitialize.
            PlayerPrefsUtility.SetBool(SOUND_MUTE_STORAGE_KEY, enable);
        }

        private void OnMusicToggleButton(bool enable)
        {
            EnableMusic(enable);
            PlayerPrefsUtility.SetBool(MUSIC_MUTE_STORAGE_KEY, enable);
        }

        private void TrackSoundChange(bool state)
        {
            //Record analytics
            var gameEvent = new GameEvent("uiInteraction");
            gameEvent.AddParam("UIName", "optionsSoundChange");
            gameEvent.AddParam("UIAction", "click");
            gameEvent.AddParam("UIType", "button");
            gameEvent.AddParam("soundState", state.ToString());
            gameAnalyticsService.Reference.RecordEvent(gameEvent);
        }

        private void OnNotificationsToggleButton(bool enable)
        {
            PlayerPrefsUtility.SetBool(NOTIFICATIONS_STORAGE_KEY, enable);

            //Record analytics
            var gameEvent = new GameEvent("uiInteraction");
            gameEvent.AddParam("UIName", "optionsNotiticationChange");
            gameEvent.AddParam("UIAction", "click");
            gameEvent.AddParam("UIType", "button");
            gameEvent.AddParam("notificationState", enable.ToString());
            gameAnalyticsService.Reference.RecordEvent(gameEvent);
        }

        private void OnLanguageButton()
        {
            // Only two languages are cycled: english switches to dutch, and any other current
            // language switches to english.
            if (localizationService.Reference.GetLanguage() == "english")
            {
                localizationService.Reference.SetLanguage("dutch");
            }
            else
            {
                localizationService.Reference.SetLanguage("english");
            }

            //Record analytics
            var gameEvent = new GameEvent("uiInteraction");
            gameEvent.AddParam("UIName", "optionsLanguageChange");
            gameEvent.AddParam("UIAction", "click");
            gameEvent.AddParam("UIType", "button");
            // Read after the switch, so the event carries the new language.
            gameEvent.AddParam("languageState", localizationService.Reference.GetLanguage());
            gameAnalyticsService.Reference.RecordEvent(gameEvent);
        }

        private void OnCreditsButton()
        {
            uiManagerService.Reference.ChangeScreenTo(ScreenName.Credits);
            
            //Record analytics
            gameAnalyticsService.Reference.RecordUIEvent("optionsCredits");
        }

        private void OnFacebookDisconnectButton()
        {
            facebookService.Reference.Logout();
            // Disabled at once instead of waiting for the next Show to check the login state
            // again.
            facebookDisconnectButton.SetInteractableIncludingChildren(false);

            TrackFacebookEventChange(false);
        }

        private void TrackFacebookEventChange(bool state)
        {
            //Record analytics
            var gameEvent = new GameEvent("uiInteraction");
            gameEvent.AddParam("UIName", "optionsFacebookChange");
            gameEvent.AddParam("UIAction", "click");
            gameEvent.AddParam("UIType", "button");
            gameEvent.AddParam("facebookState", state.ToString());
            gameAnalyticsService.Reference.RecordEvent(gameEvent);
        }

        /// <summary>
        /// Lets the back button work again and shows a failure popup when the time is up, if no
        /// restore callback stops this first.
        /// </summary>
        private IEnumerator RestorePurchasesTimeOutEnumerator()
        {
            yield return new WaitForSeconds(RESTORE_PURCHASES_TIME_OUT);
            uiManagerService.Reference.AllowBackButton();
            // Any popup still open is hidden before the failure popup is shown.
            OverlayPopupScreen.Hide();
            OverlayPopupScreen.ShowWithButton("OverlayPopupTitleBuyFailed", null);
        }

        private void OnRestorePurchasesButton()
        {
            // Back stays blocked until a restore callback or the timeout allows it again.
            uiManagerService.Reference.BlockBackButton();
            // Lists left over from an earlier restore are dropped, so only this restore's items
            // are shown.
            gachasToShow.Clear();
            // An older timeout is stopped before a new one starts, so repeated taps leave just one
            // timeout running.
            if (restorePurchasesTimeOutRoutine != null)
            {
                restorePurchasesTimeOutRoutine.Stop();
            }

            restorePurchasesTimeOutRoutine = Routine.Start(RestorePurchasesTimeOutEnumerator());
            // Every call to the handler stops the timeout, so the failure popup appears only if no
            // callback arrives within RESTORE_PURCHASES_TIME_OUT seconds.
            inAppPurchaseService.Reference.RestorePurchases(OnRestorePurchaseHandler);

            //Record analytics
            gameAnalyticsService.Reference.RecordUIEvent("optionsRestorePurchase");
        }

        private void OnRestorePurchaseHandler(string id)
        {
            if (restorePurchasesTimeOutRoutine != null)
            {
                restorePurchasesTimeOutRoutine.Stop();
            }

            // The local restore reports its gacha items through OnLocalRestorePurchaseResult.
            inAppPurchaseService.Reference.LocalRestorePurchase(id, OnLocalRestorePurchaseResult);
            OverlayPopupScreen.Hide();
            uiManagerService.Reference.AllowBackButton();
        }

        private void OnLocalRestorePurchaseResult(List<GachaItemType> gachaItems)
        {
            // Every result is queued first. If GachaScreen is already shown, the list waits there
            // until ShowNextGacha is called back. Example: with no gacha screen up, the first
            // result is dequeued and shown at once. A second result that arrives while
            // IsScreenShown reports the screen stays in the queue.
            gachasToShow.Enqueue(gachaItems);
            menuCoinDisplay.ChangeVisibility(MenuCurrencyDisplay.VisibilityType.VisibleAll);
            
            if (!uiManagerService.Reference.IsScreenShown(ScreenName.GachaScreen))
            {
                GachaScreen.Show(gachasToShow.Dequeue(), ShowNextGacha);
            }
        }

        /// <summary>
        /// Passed as GachaScreen's callback, so queued lists are shown one at a time; the chain
        /// stops once the queue is empty.
        /// </summary>
        private void ShowNextGacha()
        {
            if (gachasToShow.Count == 0)
            {
                return;
            }
            GachaScreen.Show(gachasToShow.Dequeue(), ShowNextGacha);
        }

        private void OnPrivacyPolicyButton()
        {
            Application.OpenURL(PRIVACY_POLICY_LINK);
            
            //Record analytics
            gameAnalyticsService.Reference.RecordUIEvent("optionsPrivacy");
        }

        private void OnTermsOfServiceButton()
        {
            Application.OpenURL(TERMS_OF_SERVICE_LINK);
            
            //Record analytics
            gameAnalyticsService.Reference.RecordUIEvent("optionsTerms");
        }

        private void OnRateAppButton()
        {
            Application.OpenURL(RATE_APP_LINK);

            //Record analytics
            gameAnalyticsService.Reference.RecordUIEvent("optionsRate");
        }

        private void OnBNStoreButton()
        {
            Application.OpenURL(BN_STORE_LINK);
            
            //Record analytics
            gameAnalyticsService.Reference.RecordUIEvent("optionsBnstore");
        }

        private void OnDestroy()
        {
            // Undoes the wiring from OnScreenInitialize; RemoveAllListeners also drops any other
            // listeners on these buttons.
            menuButton.onClick.RemoveAllListeners();

            languageButton.onClick.RemoveAllListeners();
            creditsButton.onClick.RemoveAllListeners();
            facebookDisconnectButton.onClick.RemoveAllListeners();
            restorePurchasesButton.onClick.RemoveAllListeners();
            privacyPolicyButton.onClick.RemoveAllListeners();
            termsOfServiceButton.onClick.RemoveAllListeners();
            rateAppButton.onClick.RemoveAllListeners();

            soundToggle.OnToggleChangeEvent -= OnSoundToggleButton;
            musicToggle.OnToggleChangeEvent -= OnMusicToggleButton;
            notificationToggle.OnToggleChangeEvent -= OnNotificationsToggleButton;
        }
    }
}
