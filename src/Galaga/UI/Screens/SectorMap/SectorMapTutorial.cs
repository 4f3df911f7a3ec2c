/*
 * Runs a two-step sector map tutorial that advances on clicks of a single sector button.
 * StartTutorial shows the unlock text and the screen blocker, pins the map focus, disables
 * scrolling, blocks the back button, grants warp capsules, and records and saves the tutorial as
 * shown. The first click on the button swaps its listener for the warp step and changes the text.
 * The second click removes that listener and hides the text.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Galaga.Core;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.PlayerData;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens.SectorMap
{
    public class SectorMapTutorial : MonoBehaviour
    {
        private const string UNLOCK_SECTOR_TEXT_KEY = "SectorMapTutorialTextUnlock";
        private const string WARP_SECTOR_TEXT_KEY = "SectorMapTutorialTextWarp";
        private const float FOCUS_POSITION = 0.05f;
        private const float CLICK_EFFECT_DURATION = 0.5f;
        /// <summary>
        /// Number of warp capsules added to the player's save data when the tutorial starts.
        /// </summary>
        private const int WARP_CAPSULES_TUTORIAL_COST = 2;

        [SerializeField] private SectorMapContent sectorMapContent;
        [SerializeField] private GameObject textParent;
        [SerializeField] private Text tutorialTextBox;

        private Button sectorButton;

        private readonly ServiceReference<ILocalizationService> localizationService = new ServiceReference<ILocalizationService>();
        private readonly ServiceReference<IPlayerSaveDataService> playerDataService = new ServiceReference<IPlayerSaveDataService>();
        private readonly ServiceReference<UIManager> uiManagerService = new ServiceReference<UIManager>();

        private void Awake()
        {
            textParent.SetActive(false);
        }

        public void StartTutorial(Button sectorButton)
        {
            // Kept so the click handlers can swap their own listeners on the same button.
            this.sectorButton = sectorButton;
            textParent.SetActive(true);
            tutorialTextBox.text = localizationService.Reference.GetString(UNLOCK_SECTOR_TEXT_KEY);

            uiManagerService.Reference.ShowScreen(ScreenName.ScreenBlocker);
            sectorMapContent.FocusPosition = FOCUS_POSITION;
            sectorMapContent.DisableScrolling();
            sectorButton.onClick.AddListener(OnSectorButtonClick);
            uiManagerService.Reference.BlockBackButton();

            // The capsules are granted and the shown flag saved at the very start, so leaving
            // partway through does not make SectorMapScreen start the tutorial again.
            playerDataService.Reference.GetPlayerSaveData().WarpCapsules.AddAmount(WARP_CAPSULES_TUTORIAL_COST);
            playerDataService.Reference.GetPlayerSaveData().SectorMapTutorialShown();
            playerDataService.Reference.Save();
        }

        private void OnSectorButtonClick()
        {
            sectorButton.onClick.RemoveListener(OnSectorButtonClick);
            sectorButton.onClick.AddListener(OnWarpButtonClick);
            tutorialTextBox.text = localizationService.Reference.GetString(WARP_SECTOR_TEXT_KEY);

            // The focus position and scroll lock are applied again after the content is shown, in
            // the same order as in StartTutorial.
            sectorMapContent.Show();
            sectorMapContent.FocusPosition = FOCUS_POSITION;
            sectorMapContent.DisableScrolling();
        }

        private void OnWarpButtonClick()
        {
            sectorButton.onClick.RemoveListener(OnWarpButtonClick);
            
            textParent.SetActive(false);
        }

        private void OnDisable()
        {
            // The screen blocker shown at the start is hidden whenever this object is disabled,
            // whether or not both tutorial steps were clicked.
            uiManagerService.Reference.HideScreen(ScreenName.ScreenBlocker);
        }
    }
}
