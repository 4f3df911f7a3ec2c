/*
 * Shows the sector map by swapping the gameplay camera controller for a dedicated map camera and
 * canvas, and puts the scene lighting back when leaving. OnScreenInitialize leaves the map camera
 * and canvas off, switches their parent on and initializes the content. OnEnable turns the camera
 * and canvas on, shows the content and hooks the menu button. Show snapshots the ambient and fog
 * settings, saves player data and starts the tutorial if it has not been shown yet. Hide reverses
 * the camera and canvas swap, reapplies the snapshot and clears the menu button's listeners.
 */
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Core;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Extensions;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.UI.Widgets;
using Pelsara.Galaga.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens.SectorMap
{
    public class SectorMapScreen : UIBaseScreen, IOnScreenInitialize
    {
        [SerializeField] private Canvas sectorMapCanvas;
        [SerializeField] private SectorMapContent content;

        [SerializeField] private CameraController cameraController;
        [SerializeField] private Camera sectorMapCamera;
        [SerializeField] private Button menuButton;
        
        [SerializeField] private MenuCurrencyDisplay menuCoinDisplay;
        [SerializeField] private SectorMapTutorial tutorial;

        private readonly ServiceReference<UIManager> uiManager = new ServiceReference<UIManager>();
        private readonly ServiceReference<IPlayerSaveDataService> playerSaveDataService = new ServiceReference<IPlayerSaveDataService>();
        
        //Render settings
        private LocalRenderSettings oldRenderSettings = new LocalRenderSettings();
        
        public override void Show()
        {
            base.Show();
            
            //store old render settings
            oldRenderSettings.ambientLightColor = RenderSettings.ambientLight;
            // Hide reapplies these values through Apply, so any change to ambient light or fog
            // made while the map is shown is undone on leaving.
            oldRenderSettings.fogColor = RenderSettings.fogColor;
            oldRenderSettings.fogStart = RenderSettings.fogStartDistance;
            oldRenderSettings.fogEnd = RenderSettings.fogEndDistance;

            var playerData = playerSaveDataService.Reference.GetPlayerSaveData();
            playerSaveDataService.Reference.Save();
            // StartTutorial marks the tutorial as shown and saves, so this branch only runs until
            // the tutorial has started once.
            if (!playerData.HasShownSectorMapTutorial())
            {
                tutorial.StartTutorial(content.GetTutorialSectorButton());
            }

            menuCoinDisplay.ChangeVisibility(MenuCurrencyDisplay.VisibilityType.VisibleAll, true);
        }

        private void OnEnable()
        {
            cameraController.gameObject.SetActive(false);
            sectorMapCanvas.gameObject.SetActive(true);
            sectorMapCamera.gameObject.SetActive(true);
            
            content.Show();
            // Paired with RemoveAllListeners in Hide; without that, each enable would add another
            // copy, and one click would change screen several times.
            menuButton.onClick.AddListener(OnMenuButtonClick);
        }

        private void OnMenuButtonClick()
        {
            uiManager.Reference.ChangeScreenTo(ScreenName.Menu);
        }

        public override void Hide(bool dispatchEvents = true)
        {
            base.Hide(dispatchEvents);
            
            // Undoes the swap from OnEnable: the gameplay camera controller comes back and the map
            // camera and canvas go off.
            cameraController.gameObject.SetActive(true);
            
            //camera should be disabled
            sectorMapCamera.gameObject.SetActive(false);
            
            sectorMapCanvas.gameObject.SetActive(false);
            
            //Reset render settings
            oldRenderSettings.Apply();
            
            //remove listener
            menuButton.onClick.RemoveAllListeners();
        }

        public void OnScreenInitialize(UIBaseScreen baseScreen)
        {
            //Disable the camera
            sectorMapCamera.gameObject.SetActive(false);
            sectorMapCanvas.gameObject.SetActive(false);
            // The canvas's parent is switched on while the canvas itself stays off, so later
            // toggling of the canvas alone decides whether the map is visible.
            sectorMapCanvas.transform.parent.gameObject.SetActive(true);
            
            content.Init();
        }
    }
}
