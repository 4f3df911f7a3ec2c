using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay.PlayerData;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens
{
    /// <summary>
    /// Overlay with the saved coins and warp capsules, kept up to date while it is shown, and a
    /// coin button that only some screens offer.
    /// </summary>
    public class MenuCurrencyDisplay : UIBaseScreen
    {
        public enum VisibilityType
        {
            Hidden,
            VisibleAll,
            VisibleNoCoinButton
        }

        [SerializeField]
        private Text coinsText;
        [SerializeField]
        private Text warpCapsulesText;
        [SerializeField]
        private GameObject coinButton;

        private readonly ServiceReference<IPlayerSaveDataService> playerSaveDataService = new ServiceReference<IPlayerSaveDataService>();

        /// <summary>
        /// The save data whose currencies are followed; the save data can be replaced, so it is
        /// read again on every enable.
        /// </summary>
        private PlayerSaveData followedSaveData;

        /// <summary>
        /// Shows or hides the display by itself, so callers need not go through the UIManager.
        /// refreshAmounts re-reads the save data even when the display is already shown.
        /// </summary>
        public void ChangeVisibility(VisibilityType visibilityType, bool refreshAmounts = false)
        {
            if (visibilityType == VisibilityType.Hidden)
            {
                if (gameObject.activeSelf)
                {
                    Hide();
                }
                return;
            }

            coinButton.SetActive(visibilityType == VisibilityType.VisibleAll);

            if (!gameObject.activeSelf)
            {
                Show();
            }
            else if (refreshAmounts)
            {
                FollowSaveData();
            }
        }

        private void OnEnable()
        {
            FollowSaveData();
        }

        private void OnDisable()
        {
            StopFollowing();
        }

        private void FollowSaveData()
        {
            StopFollowing();
            followedSaveData = playerSaveDataService.Reference.GetPlayerSaveData();
            followedSaveData.Coins.OnCurrencyChanged += OnCoinsChanged;
            followedSaveData.WarpCapsules.OnCurrencyChanged += OnWarpCapsulesChanged;
            OnCoinsChanged(followedSaveData.Coins.Amount);
            OnWarpCapsulesChanged(followedSaveData.WarpCapsules.Amount);
        }

        private void StopFollowing()
        {
            if (followedSaveData == null)
            {
                return;
            }
            followedSaveData.Coins.OnCurrencyChanged -= OnCoinsChanged;
            followedSaveData.WarpCapsules.OnCurrencyChanged -= OnWarpCapsulesChanged;
            followedSaveData = null;
        }

        private void OnCoinsChanged(int amount)
        {
            coinsText.text = amount.ToString();
        }

        private void OnWarpCapsulesChanged(int amount)
        {
            warpCapsulesText.text = amount.ToString();
        }
    }
}
