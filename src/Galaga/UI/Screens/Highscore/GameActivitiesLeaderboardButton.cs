/*
 * Hooks its own Button's click in Awake and removes it in OnDestroy. A click opens the
 * leaderboards when the player is signed in and otherwise starts authentication. Each branch
 * records its own analytics UI event before acting.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Implementation.GameActivities;
using Pelsara.Implementation.GameAnalytic;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens.Highscore
{
    public class GameActivitiesLeaderboardButton : MonoBehaviour
    {
        private Button button;

        private ServiceReference<GameActivitiesProvider> gameActivitiesService;
        private ServiceReference<DeltaDnaGameAnalytic> gameAnalyticsService;

        private void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(OnClick);
        }

        private void OnDestroy()
        {
            button.onClick.RemoveAllListeners();
        }

        private void OnClick()
        {
            if (gameActivitiesService.Reference.IsLoggedIn == false)
            {
                // The event is recorded before Authenticate, so the click is logged whether or not
                // sign-in succeeds.
                gameAnalyticsService.Reference.RecordUIEvent("highscoreGCGP", "click", "button");
                gameActivitiesService.Reference.Authenticate();
            }
            else
            {
                gameAnalyticsService.Reference.RecordUIEvent("highscoreAchievement", "click", "button");
                gameActivitiesService.Reference.ShowLeaderboards();
            }
        }
    }
}
