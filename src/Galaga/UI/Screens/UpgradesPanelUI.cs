/*
 * Runs the upgrade screen for the selected player ship: it builds one UpgradeEntryUI per ability
 * plus a general upgrade entry, keeps them refreshed and flashing, and plays an upgrade effect on
 * the ship model. OnScreenInitialize is called through UIBaseScreen.InitializeScreen; it creates
 * the shared particle effect, looks up both ship shaders and picks the ship model the effect
 * follows. Show builds the entries and starts a loop that refreshes them and toggles their blink.
 * Hide destroys the entries, resets the effect and stops the loop. Each entry receives this panel
 * when it is initialised.
 */
#region Using Directives

using System.Collections;
using System.Collections.Generic;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization.UI;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Effect;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Notifications;
using Pelsara.Implementation.GameAnalytic;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Pelsara.Galaga.UI.Screens
{
    public class UpgradesPanelUI : UIBaseScreen, IOnScreenInitialize
    {
        /// <summary>
        /// These shader names are looked up with Shader.Find; the upgrade shader replaces the
        /// ship's shader while the upgrade effect plays.
        /// </summary>
        private const string DEFAULT_PLAYERSHIP_SHADERNAME = "Shader Forge/PlayerShip";
        private const string UPGRADE_PLAYERSHIP_SHADERNAME = "Shader Forge/ElectricUpgradeShader";

        /// <summary>
        /// The first value is the number of seconds the upgrade effect lasts. The second is the
        /// length of each half of the blink cycle, which gives a one second period.
        /// </summary>
        private const float UPGRADE_FX_DURATION = 0.5f;
        private const float BLINK_DURATION = 0.5f;
        
        [SerializeField] private Button menuButton;
        [SerializeField] private Button shipSelectionButton;
        
        [SerializeField] private TextLocalization shipNameLocalization;
        
        [SerializeField] private UpgradeEntryUI upgradeEntry;
        
        [SerializeField] private ParticleController particleControllerPrefab;

        private Routine updateUpgradesRoutine;
        private Routine upgradeFXRoutine;

        private ServiceReference<UIManager> uiManagerService;
        private ServiceReference<ConfigService> configService;
        private ServiceReference<NotificationController> notificationService;
        private ServiceReference<IPlayerSaveDataService> playerSaveDataService;
        private ServiceReference<GameDataController> gameDataController;
        private ServiceReference<GameplayController> gameplayController;
        private ServiceReference<DeltaDnaGameAnalytic> gameAnalyticsService;

        private PlayerSaveData userData;

        private List<UpgradeEntryUI> upgrades = new List<UpgradeEntryUI>();
        private ParticleController particleController;
        private Transform upgradeEffectParent;

        private Renderer playerShipRenderer;

        private Shader defaultPlayershipShader;
        private Shader upgradePlayershipShader;

        public void OnScreenInitialize(UIBaseScreen baseScreen)
        {
            // A single effect instance is kept for the screen's lifetime and reused for every
            // upgrade; Update keeps it on the ship model.
            particleController = Instantiate(particleControllerPrefab.gameObject).GetComponent<ParticleController>();
            defaultPlayershipShader = Shader.Find(DEFAULT_PLAYERSHIP_SHADERNAME);
            upgradePlayershipShader = Shader.Find(UPGRADE_PLAYERSHIP_SHADERNAME);
            // Only the model of the first player ship is used.
            upgradeEffectParent = gameplayController.Reference.Player.PlayerShips[0].PlayerShipModel.transform;
        }

        private void Awake()
        {
            menuButton.onClick.AddListener(OnClickMenu);
            shipSelectionButton.onClick.AddListener(OnClickShipSelect);
        }

        private void OnDestroy()
        {
            menuButton.onClick.RemoveAllListeners();
            shipSelectionButton.onClick.RemoveAllListeners();
        }

        public override void Show()
        {
            base.Show();
            // The renderer is fetched on every show, so it matches the current first ship.
            playerShipRenderer = gameplayController.Reference.Player.PlayerShips[0].PlayerShipRenderer;

            // Entries are built on each show and destroyed in Hide through Reset, so a show after
            // a hide does not duplicate them.
            Populate();

            // Any running loop is stopped before a new one starts, so only one loop drives the
            // blink.
            if (updateUpgradesRoutine != null)
            {
                updateUpgradesRoutine.Stop();
            }
            updateUpgradesRoutine = Routine.Start(UpdateUpgradesRoutine(), this);

            shipNameLocalization.SetParametersHandler(ShipNameParameter);
        }

        public override void Hide(bool dispatchEvents)
        {
            base.Hide(dispatchEvents);
            // Reset runs after the base hide; it destroys the entries and puts the ship's default
            // shader back.
            Reset();

            if (updateUpgradesRoutine != null)
            {
	            updateUpgradesRoutine.Stop();
            }
        }

        /// <summary>
        /// Supplies the localised name of the selected ship as the parameter for the ship name
        /// text.
        /// </summary>
        private string[] ShipNameParameter()
        {
            string shipName = gameDataController.Reference.GameData.SelectedPlayerShip.Name;
            return new string[] { localizationService.Reference.GetString(shipName) };
        }

        private void Update()
        {
            // There is nothing to follow until OnScreenInitialize has set the parent.
            if (upgradeEffectParent == null)
            {
                return;
            }
            
           // Position and rotation are copied each frame instead of parenting, so the effect
           // tracks the ship without becoming its child.
           particleController.transform.position = upgradeEffectParent.position;
           particleController.transform.rotation = upgradeEffectParent.rotation;
        }

        private void OnClickMenu()
        {
            gameAnalyticsService.Reference.RecordUIEvent("upgradeShipHome", "click", "button");
            uiManagerService.Reference.ChangeScreenTo("Menu");
        }

        private void OnClickShipSelect()
        {
            uiManagerService.Reference.ChangeScreenTo("PlayerShipSelectScreen");
        }

        private void Populate()
        {
            // The template is switched on so its clones start active, then switched off again so
            // the template itself never shows.
            upgradeEntry.gameObject.SetActive(true);

            PlayerShipConfig playerShip = gameDataController.Reference.GameData.SelectedPlayerShip;
            // Builds one entry per ability type, followed by one for the general upgrade: a ship
            // with three ability types gets four entries, in that order.
            for (int i = 0; i < playerShip.AbilityTypes.Length; i++)
            {
                var upgradeClone = UpgradeEntryUI.Clone(upgradeEntry);
                upgrades.Add(upgradeClone);
                upgradeClone.Initialize(playerShip.PlayerShipType, playerShip.AbilityTypes[i], this);
            }

            var generalUpgrade = UpgradeEntryUI.Clone(upgradeEntry);
            upgrades.Add(generalUpgrade);
            generalUpgrade.Initialize(playerShip.PlayerShipType, playerShip.GeneralUpgradeAbility, this);

            upgradeEntry.gameObject.SetActive(false);
            
            playerSaveDataService.Reference.Save();
        }

        private IEnumerator UpdateUpgradesRoutine()
        {
            // Loops until Show or Hide stops it. Each pass refreshes every entry, then shows the
            // blink for half a second and hides it for half a second.
            while (true)
            {
                UpdateAllUpgradeEntries();

                UpdateBlink(true);
                Routine waitRoutine = Routine.WaitForSeconds(BLINK_DURATION);
                yield return new LinkToStopRoutine(waitRoutine);
                yield return waitRoutine;

                UpdateBlink(false);
                waitRoutine = Routine.WaitForSeconds(BLINK_DURATION);
                yield return new LinkToStopRoutine(waitRoutine);
                yield return waitRoutine;
            }
        }

        private IEnumerator UpgradeFXEnumerator()
        {
            // Swaps the ship material's shader and plays the effect, then restores both after
            // UPGRADE_FX_DURATION.
            playerShipRenderer.material.shader = upgradePlayershipShader;
            particleController.Play();
            
            yield return new WaitForSeconds(UPGRADE_FX_DURATION);
            
            ResetUpgradeEffect();
        }

        public void ShowUpgradeEffect()
        {
            // Resetting first stops an effect that is still running, so repeated upgrades restart
            // the half second instead of overlapping.
            ResetUpgradeEffect();
            upgradeFXRoutine = Routine.Start(UpgradeFXEnumerator());
        }

        private void ResetUpgradeEffect()
        {
            // The null checks let this run from Reset before the renderer or the effect exist.
            if (playerShipRenderer != null)
            {
                playerShipRenderer.material.shader = defaultPlayershipShader;
            }

            if (particleController != null)
            {
                particleController.Stop();
            }

            if (upgradeFXRoutine != null)
            {
                upgradeFXRoutine.Stop();
            }
        }

        public void UpdateAllUpgradeEntries()
        {
            for (int i = 0; i < upgrades.Count; i++)
            {
                upgrades[i].UpdateProgress();
            }
        }

        public void UpdateBlink(bool blink)
        {
            for (int i = 0; i < upgrades.Count; i++)
            {
                upgrades[i].UpdateBlink(blink);
            }
        }

        private void Reset()
        {
            // Destroys the entry clones only; the template is not in the list.
            for (int i = upgrades.Count - 1; i >= 0; i--)
            {
                Destroy(upgrades[i].gameObject);
            }
            
            upgrades.Clear();

            ResetUpgradeEffect();
        }
    }
}
