using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Warping;
using Pelsara.Implementation.Achievements;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens.SectorMap
{
    /// <summary>
    /// Scrolling list with a button per warp sector, the first sector at the bottom. A tap selects a
    /// sector; a tap on the selected one warps there: a Buyable sector is opened with warp capsules
    /// first, an Open one starts the run at once, a Locked one cannot be chosen.
    /// </summary>
    public class SectorMapContent : MonoBehaviour
    {
        [SerializeField]
        private ScrollRect scrollRect;
        [SerializeField]
        private Button sectorButtonTemplate;
        [SerializeField]
        private GameObject selectionMarker;

        private readonly ServiceReference<WarpSectorService> warpSectorService = new ServiceReference<WarpSectorService>();
        private readonly ServiceReference<IPlayerSaveDataService> playerSaveDataService = new ServiceReference<IPlayerSaveDataService>();
        private readonly ServiceReference<GameplayController> gameplayController = new ServiceReference<GameplayController>();
        private readonly ServiceReference<AchievementsController> achievementsService = new ServiceReference<AchievementsController>();

        private readonly List<Button> sectorButtons = new List<Button>();
        private int selectedSector = -1;

        /// <summary>
        /// Scroll position from 0 (first sector) to 1 (last sector).
        /// </summary>
        public float FocusPosition
        {
            set { scrollRect.verticalNormalizedPosition = value; }
        }

        /// <summary>
        /// Index of the furthest sector the player has reached in play.
        /// </summary>
        private int NewestSector
        {
            get { return Mathf.Clamp(achievementsService.Reference.AchievementData.MaximumSectorReached - 1, 0, sectorButtons.Count - 1); }
        }

        /// <summary>
        /// Builds one button per saved sector from the template; runs once.
        /// </summary>
        public void Init()
        {
            int sectorCount = playerSaveDataService.Reference.GetPlayerSaveData().WarpSectorsData.Count;
            for (int i = 0; i < sectorCount; i++)
            {
                int sector = i;
                var button = Instantiate(sectorButtonTemplate, sectorButtonTemplate.transform.parent);
                button.name = "Sector " + (sector + 1);
                button.onClick.AddListener(() => OnSectorButtonClick(sector));
                sectorButtons.Add(button);
            }
            sectorButtonTemplate.gameObject.SetActive(false);
            selectionMarker.SetActive(false);
        }

        /// <summary>
        /// Makes the sectors reached in play buyable, refreshes every button, turns scrolling back on
        /// and scrolls to the newest sector. The selection is kept.
        /// </summary>
        public void Show()
        {
            warpSectorService.Reference.UnlockSectorsUpTo(NewestSector);
            for (int i = 0; i < sectorButtons.Count; i++)
            {
                var warpSector = warpSectorService.Reference.GetWarpSector(i);
                sectorButtons[i].interactable = warpSector.SectorState != WarpSector.State.Locked;
                sectorButtons[i].GetComponentInChildren<Text>(true).text = warpSector.SectorState == WarpSector.State.Open
                    ? (i + 1).ToString()
                    : string.Format("{0}\n{1}", i + 1, warpSector.WarpCapsulesRequiredToWarp);
            }

            scrollRect.enabled = true;
            FocusPosition = sectorButtons.Count > 1 ? (float)NewestSector / (sectorButtons.Count - 1) : 0f;
        }

        /// <summary>
        /// The tutorial points at the newest sector reached.
        /// </summary>
        public Button GetTutorialSectorButton()
        {
            return sectorButtons[NewestSector];
        }

        public void DisableScrolling()
        {
            scrollRect.StopMovement();
            scrollRect.enabled = false;
        }

        private void OnSectorButtonClick(int sector)
        {
            if (selectedSector != sector)
            {
                selectedSector = sector;
                selectionMarker.transform.SetParent(sectorButtons[sector].transform, false);
                selectionMarker.SetActive(true);
                return;
            }

            if (warpSectorService.Reference.GetWarpSector(sector).SectorState != WarpSector.State.Open
                && !warpSectorService.Reference.OpenWarpSector(sector))
            {
                return;
            }
            selectedSector = -1;
            selectionMarker.SetActive(false);
            gameplayController.Reference.StartGameInSector(sector);
        }
    }
}
