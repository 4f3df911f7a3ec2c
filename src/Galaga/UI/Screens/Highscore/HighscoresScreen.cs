using System;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Core;
using Pelsara.Galaga.Pooling;
using Pelsara.Implementation.Social;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens.Highscore
{
    /// <summary>
    /// The "Highscores" screen: the friends' leaderboard, one pooled row per friend. The close callback runs once on whichever way the screen is left.
    /// </summary>
    public class HighscoresScreen : UIBaseScreen
    {
        private const string SCREEN_NAME = "Highscores";

        [SerializeField]
        private HighscoreUserDisplay rowPrefab;
        [SerializeField]
        private Transform rowsParent;
        [SerializeField]
        private Button closeButton;

        private readonly ServiceReference<IFacebookService> facebookService = new ServiceReference<IFacebookService>();
        private readonly ServiceReference<UIManager> uiManagerService = new ServiceReference<UIManager>();
        private readonly List<HighscoreUserDisplay> rows = new List<HighscoreUserDisplay>();

        private Action onCloseCallback;

        /// <summary>
        /// Only stores the callback; the caller changes to the screen afterwards.
        /// </summary>
        public static void Show(Action onClose)
        {
            var screen = new ServiceReference<UIManager>().Reference.GetScreenByName(SCREEN_NAME) as HighscoresScreen;
            screen.onCloseCallback = onClose;
        }

        public override void Show()
        {
            base.Show();
            closeButton.onClick.AddListener(OnCloseButtonClick);
            facebookService.Reference.OnScoresLoadedSuccessEvent += ShowLeaderboard;
            ShowLeaderboard(facebookService.Reference.CachedLeaderboard);
            if (facebookService.Reference.IsLoggedIn())
            {
                facebookService.Reference.LoadScores();
            }
        }

        /// <summary>
        /// Every way out hides the screen, so the callback is run here and cleared before it runs.
        /// </summary>
        public override void Hide(bool dispatchEvents = true)
        {
            base.Hide(dispatchEvents);
            closeButton.onClick.RemoveListener(OnCloseButtonClick);
            facebookService.Reference.OnScoresLoadedSuccessEvent -= ShowLeaderboard;
            DespawnRows();

            var callback = onCloseCallback;
            onCloseCallback = null;
            if (callback != null)
            {
                callback();
            }
        }

        private void OnCloseButtonClick()
        {
            uiManagerService.Reference.ChangeScreenTo(ScreenName.Menu);
        }

        private void ShowLeaderboard(List<FacebookUser> users)
        {
            // The service keeps the leaderboard sorted highest first, so the row order is the rank.
            DespawnRows();
            for (int i = 0; i < users.Count; i++)
            {
                var row = SimplePool.Spawn(rowPrefab.gameObject).GetComponent<HighscoreUserDisplay>();
                row.transform.SetParent(rowsParent, false);
                row.transform.SetSiblingIndex(i);
                row.UpdateData(users[i], i + 1);
                rows.Add(row);
            }
        }

        private void DespawnRows()
        {
            foreach (var row in rows)
            {
                SimplePool.Despawn(row.gameObject);
            }
            rows.Clear();
        }
    }
}
