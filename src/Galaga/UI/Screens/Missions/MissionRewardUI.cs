using System.Collections;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Data.Gacha;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Metagame.Missions;
using Pelsara.Implementation.GameAnalytic;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens.Missions
{
    /// <summary>
    /// Main menu widget for the daily mission: shows its progress and, while it is completed and
    /// not yet claimed, a claim button that claims it and grants the mission reward.
    /// </summary>
    public class MissionRewardUI : MonoBehaviour, IOnScreenInitialize
    {
        [SerializeField]
        private MissionProgressDisplay missionProgressDisplay;
        [SerializeField]
        private Button claimRewardButton;

        private ServiceReference<MissionService> missionService;
        private ServiceReference<ConfigService> configService;
        private ServiceReference<IPlayerSaveDataService> playerSaveDataService;
        private ServiceReference<DeltaDnaGameAnalytic> gameAnalytics;

        private Routine updateDisplayAndButtonRoutine;

        #region IOnScreenInitialize

        public void OnScreenInitialize(UIBaseScreen baseScreen)
        {
            claimRewardButton.onClick.AddListener(OnClaimRewardButtonClicked);
        }
        #endregion

        private void OnEnable()
        {
            updateDisplayAndButtonRoutine = Routine.Start(UpdateDisplayAndButtonRoutine(), this);
        }

        /// <summary>
        /// Refreshes once a second, so the time left counts down and a mission replaced at the end
        /// of its day shows while the menu is open.
        /// </summary>
        private IEnumerator UpdateDisplayAndButtonRoutine()
        {
            while (true)
            {
                UpdateDisplayAndButton();
                yield return new WaitForSeconds(1f);
            }
        }

        private void OnDisable()
        {
            updateDisplayAndButtonRoutine.Stop();
        }

        private void UpdateDisplayAndButton()
        {
            Mission mission = missionService.Reference.GetCurrentMission();
            missionProgressDisplay.ShowMissionProgress();
            claimRewardButton.gameObject.SetActive(mission.IsCompleted() && !mission.IsClaimed());
        }

        /// <summary>
        /// The mission is claimed and the reward granted and saved before the reveal, so the button
        /// is gone at once and closing the game during the reveal loses nothing.
        /// </summary>
        private void OnClaimRewardButtonClicked()
        {
            gameAnalytics.Reference.RecordUIEvent(GameAnalyticTags.UI_NAME_HOME_GET_MISSION_REWARD, GameAnalyticTags.UI_ACTION_CLICK, GameAnalyticTags.UI_TYPE_BUTTON);

            missionService.Reference.ClaimMission();
            GachaItemConfig gachaItemConfig = configService.Reference.Config.GachaItemsConfig.GetGachaConfig(GachaItemType.MissionReward);
            playerSaveDataService.Reference.GetPlayerSaveData().Coins.AddAmount(gachaItemConfig.Quantity);
            playerSaveDataService.Reference.Save();
            UpdateDisplayAndButton();

            GachaScreen.Show(GachaItemType.MissionReward, null);
        }

        private void OnDestroy()
        {
            claimRewardButton.onClick.RemoveAllListeners();
        }
    }
}
