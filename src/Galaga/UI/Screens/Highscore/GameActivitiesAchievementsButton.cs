/*
 * Hooks its own Button's click in Awake and removes it in OnDestroy. A click opens the
 * achievements view when the player is signed in and otherwise only starts authentication, so a
 * player who is not signed in needs a second press to see achievements.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Implementation.Social;
using Pelsara.Implementation.GameActivities;
using Pelsara.Implementation.GameAnalytic;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens.Highscore
{
    public class GameActivitiesAchievementsButton : MonoBehaviour
    {
        Button button;
        ServiceReference<GameActivitiesProvider> gameActivitiesService;
        ServiceReference<GameAnalytic> gameAnalyticsService;

        void Awake()
        {
            // Needs a Button on the same GameObject, because GetComponent looks only there.
            button = GetComponent<Button>();
            button.onClick.AddListener(OnClick);
        }

        void OnDestroy()
        {
            button.onClick.RemoveAllListeners();    
        }

        void OnClick()
        {
            if (gameActivitiesService.Reference.IsLoggedIn == false)
            {
                gameActivitiesService.Reference.Authenticate();
            }
            else
            {
                gameActivitiesService.Reference.ShowAchievements();
            }
        }
    }
}
