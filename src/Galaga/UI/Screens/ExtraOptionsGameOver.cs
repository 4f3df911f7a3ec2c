/*
 * Picks at most one extra option to show on the game over screen. OnScreenShow hides every option
 * and clears the choice. Show then skips everything if one game or fewer has been played.
 * Otherwise it activates the first option in array order whose CanBeDisplayed is true and reports
 * that choice to analytics, passing null when none qualifies.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Implementation.Achievements;
using Pelsara.Implementation.GameAnalytic;
using UnityEngine;

namespace Pelsara.Galaga.UI.Screens
{
    public class ExtraOptionsGameOver : MonoBehaviour, IOnScreenShow
    {
        private ServiceReference<AchievementsController> achievementService;
        private ServiceReference<GalagaDeltaDnaGameAnalytic> deltaDnaService;

        [SerializeField]
        private ExtraOption[] extraOptions;
        private ExtraOption displayedOption;

        public ExtraOption DisplayedOption
        {
            get
            {
                return displayedOption;
            }
        }

        public void OnScreenShow()
        {
            for (int i = 0; i < extraOptions.Length; i++)
            {
                ExtraOption extraOption = extraOptions[i];
                extraOption.gameObject.SetActive(false);
            }
            displayedOption = null; 
        }
       
        public void Show()
        {
            // With one game played or fewer, nothing is shown or reported, and displayedOption
            // keeps the null set by OnScreenShow.
            if (achievementService.Reference.AchievementData.GamesPlayed <= 1)
            {
                return;
            }
            for (int i = 0; i < extraOptions.Length; i++)
            {
                // If no option can be displayed, displayedOption ends as null and none is reported.
                displayedOption = extraOptions[i];

                if (!displayedOption.CanBeDisplayed)
                {
                    displayedOption = null;
                    continue;
                }
              
                // The first displayable option wins, and the break leaves later options hidden
                // even if they could also be shown.
                displayedOption.gameObject.SetActive(true);
                break;
            }
            deltaDnaService.Reference.DisplayedExtraOption(displayedOption); 
        }

    }
}
