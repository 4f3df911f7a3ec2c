/*
 * Builds a statistics page each time the screen is enabled and sends the player back to the menu
 * screen when the button is pressed. UpdateInformation clears the text and then appends four
 * titled sections in a fixed order: general session figures, coin totals, per-pickup totals and
 * averages, and per-enemy kill totals and averages. Each line comes from AddTitle or
 * AddInformation, which wrap the strings in Unity rich-text color tags and end them with a
 * newline, so the sections stack line by line.
 */
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Pickups;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Implementation.Achievements;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens
{
    public class GameInformationScreen : MonoBehaviour
    {
        [SerializeField] private AchievementsController achievementsController;
        [SerializeField] private Button menuButton;
        [SerializeField] private Text informationText;

        private ServiceReference<IPlayerSaveDataService> playerService;
        private ServiceReference<UIManager> uiManager;

        private void Awake()
        {
            // Added once in Awake and removed in OnDestroy, so repeated enable and disable cycles
            // do not stack click handlers.
            menuButton.onClick.AddListener(HandleOnClickBack);
        }

        private void OnDestroy()
        {
            menuButton.onClick.RemoveAllListeners();
        }

        private void HandleOnClickBack()
        {
            uiManager.Reference.ChangeScreenTo("Menu");
        }

        private void OnEnable()
        {
            // Rebuilding on every enable keeps the figures current, because the text is rebuilt
            // from scratch and not updated in place.
            UpdateInformation();
        }

        private void UpdateInformation()
        {
            var achievementData = achievementsController.AchievementData;
            informationText.text = string.Empty;
            informationText.text += AddTitle("GENERAL INFORMATION");
            informationText.text += AddInformation("TOTAL GAMES PLAYED", achievementData.GamesPlayed.ToString());
            // A zero-length session is left out instead of showing 00:00:00.
            if (achievementData.LongestSession.TotalMilliseconds > 0) informationText.text += AddInformation("LONGEST GAME SESSION", achievementData.LongestSession.ToString());
            if (achievementData.TotalTimePlayed.TotalMilliseconds > 0)
            {
                // The average is total milliseconds divided by games played, for example 600000 ms
                // over 4 games gives 150000 ms, which TimeSpan prints as 00:02:30.
                var averageSessionTime = achievementData.TotalTimePlayed.TotalMilliseconds /
                                         achievementData.GamesPlayed;
                informationText.text +=
                    AddInformation("AVERAGE GAME SESSION", System.TimeSpan.FromMilliseconds(averageSessionTime).ToString());
            }

            informationText.text += AddTitle("COINS INFORMATION");
            // Passing both coin types to the call sums them, so this total equals the two lines
            // that follow added together.
            informationText.text += AddInformation("TOTAL COINS COLLECTED",
                (achievementData.AmountOfCollectedPickUpsOfType(PickUpType.HyperSpaceCoins, PickUpType.Coins)).ToString());
            informationText.text += AddInformation("TOTAL GAME COINS COLLECTED",
                (achievementData.AmountOfCollectedPickUpsOfType(PickUpType.Coins)).ToString());
            informationText.text += AddInformation("TOTAL HYPERSPACE COINS COLLECTED",
                (achievementData.AmountOfCollectedPickUpsOfType(PickUpType.HyperSpaceCoins)).ToString());
            // The guard avoids dividing by zero games, and this average has no float cast, unlike
            // the pickup and enemy rows, so with integer counts 7 coins over 2 games shows 3.
            if (achievementData.GamesPlayed > 0)
                informationText.text += AddInformation("AVERAGE COLLECTED COINS PER GAME", ((achievementData.AmountOfCollectedPickUpsOfType(
                                                                                                   PickUpType.HyperSpaceCoins
                                                                                                 , PickUpType.Coins)) /
                                                                                              achievementData.GamesPlayed)
                    .ToString());
            informationText.text += AddTitle("PICKUPS INFORMATION");
            // Enum.GetValues walks every PickUpType, so a new enum member gets its own row unless
            // it is added to the switch below.
            foreach (PickUpType pickupType in System.Enum.GetValues(typeof(PickUpType)))
            {
                switch (pickupType)
                {
                    case PickUpType.Coins:
                    case PickUpType.HyperSpaceCoins:
                    case PickUpType.Score:
                    case PickUpType.CloneShip:
                        // Inside the switch, continue goes to the next foreach item, skipping the
                        // coin types shown above and the Score and CloneShip types.
                        continue;
                }

                // The cast to float keeps the fractional part, so 3 pickups over 2 games shows
                // 1.5; with zero games played the average shows 0.
                informationText.text += string.Format("<color=#FFE556FF>{0}</color> TOTAL:<color=#FF0000>{1}</color> AVERAGE:<color=#FF0000>{2}</color>\n", pickupType.ToString().ToUpper(), achievementData.AmountOfCollectedPickUpsOfType(pickupType), achievementData.GamesPlayed > 0 ? (float)achievementData.AmountOfCollectedPickUpsOfType(pickupType) / achievementData.GamesPlayed : 0f);
            }
            informationText.text += AddTitle("ENEMIES INFORMATION");
            // Every Enemy.Type gets a row, including types with zero kills, using the same float
            // average as the pickup rows.
            foreach (Enemy.Type enemyType in System.Enum.GetValues(typeof(Enemy.Type)))
            {
                informationText.text += string.Format("<color=#FFE556FF>{0}</color> TOTAL:<color=#FF0000>{1}</color> AVERAGE:<color=#FF0000>{2}</color>\n", enemyType.ToString().ToUpper(), achievementData.AmountOfKilledEnemiesOfType(enemyType), achievementData.GamesPlayed > 0 ? (float)achievementData.AmountOfKilledEnemiesOfType(enemyType) / achievementData.GamesPlayed : 0f);
            }
        }

        string AddInformation(string information, string value)
        {
            // Produces "LABEL: value" with the value in red, followed by a newline.
            return string.Format("{0}: <color=#FF0000>{1}</color> \n", information, value);
        }

        string AddTitle(string title)
        {
            // The leading newline leaves a blank line between sections.
            return string.Format("\n<color=#FF9900FF>{0} </color>\n", title);
        }
    }
}
