using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Galaga.Metagame.Missions;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens.Missions
{
    /// <summary>
    /// Shows the current daily mission: its text, progress against the goal and the time left.
    /// </summary>
    public class MissionProgressDisplay : MonoBehaviour
    {
        [SerializeField]
        private Text missionText;
        [SerializeField]
        private Text progressText;
        [SerializeField]
        private Text timeRemainingText;
        [SerializeField]
        private RectTransform progressBar;

        private readonly ServiceReference<MissionService> missionService = new ServiceReference<MissionService>();
        private readonly ServiceReference<ILocalizationService> localizationService = new ServiceReference<ILocalizationService>();

        /// <summary>
        /// Reads the mission again on every call, so the values are current when the display opens.
        /// </summary>
        public void ShowMissionProgress()
        {
            var mission = missionService.Reference.GetCurrentMission();
            var timeRemaining = mission.GetTimeRemaining();

            missionText.text = mission.GetLocalizationKey().GetText(localizationService.Reference);
            progressText.text = string.Format("{0}/{1}", Mathf.Min(mission.GetProgressAmount(), mission.GetGoalAmount()), mission.GetGoalAmount());
            timeRemainingText.text = string.Format("{0:00}:{1:00}:{2:00}", (int)timeRemaining.TotalHours, timeRemaining.Minutes, timeRemaining.Seconds);
            progressBar.localScale = new Vector3(mission.GetProgressFraction(), 1f, 1f);
        }
    }
}
