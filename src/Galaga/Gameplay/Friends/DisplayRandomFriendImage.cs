/*
 * Shows a random Facebook friend's picture for an enemy ship passed to DisplayFriend, sliding a
 * panel in once the picture has loaded and out again when that ship is destroyed. Nothing is shown
 * unless the player is logged in and has cached friends. Game start and stage start snap the panel
 * back to its hidden position. targetEnemyShip links the asynchronous picture load to the ship's
 * destruction event.
 */
using System;
using DG.Tweening;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Implementation.Social;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.Gameplay.Friends
{
    public class DisplayRandomFriendImage : MonoBehaviour
    {
        /// <summary>
        /// Anchored positions: x 50 is on screen and x 400 is off to the side, with the same y so
        /// the panel slides sideways.
        /// </summary>
        private static Vector2 SHOW_POSITION = new Vector2(50f, -170);
        private static Vector2 HIDE_POSITION = new Vector2(400f, -170);

        #region Inspector
        [SerializeField] private RawImage rawImage;
        [SerializeField] private GameObject holder;
        #endregion

        private RectTransform holderRectTransform;
        private EnemyShip targetEnemyShip;
        #region References
        private ServiceReference<IFacebookService> facebookService;
        private ServiceReference<StageEventBusService> stageBusService;
        #endregion

        private void Awake()
        {
            this.holderRectTransform = holder.GetComponent<RectTransform>();
            // The parameterless ClearMessages matches the game start event; the overload taking a
            // StageConfig matches the stage start event.
            this.stageBusService.Reference.OnGameStartEvent += this.ClearMessages;
            this.stageBusService.Reference.OnStageStartEvent += this.ClearMessages;
            this.holder.SetActive(false);
        }

        private void OnDestroy()
        {
            this.stageBusService.Reference.OnGameStartEvent -= this.ClearMessages;
            this.stageBusService.Reference.OnStageStartEvent -= this.ClearMessages;
        }

        private void ClearMessages(StageConfig stageData)
        {
            this.ClearMessages();
        }

        private void ClearMessages()
        {
            // Snaps the panel without a tween; the holder's active state is left as it is.
            holderRectTransform.anchoredPosition = HIDE_POSITION;
        }

        public void DisplayFriend(EnemyShip targetEnemyShip)
        {
            // Moved before the checks, so an early return still leaves the panel hidden.
            this.holderRectTransform.anchoredPosition = HIDE_POSITION;
            
            if (!facebookService.Reference.IsLoggedIn())
            {
                return;
            }
            
            if (facebookService.Reference.CachedFriends.Count == 0)
            {
                return;
            }

            // Subscribed before the picture loads, so destroying the ship clears targetEnemyShip
            // and a late picture is then ignored.
            targetEnemyShip.OnShipDestroyedEvent += this.OnShipDestroyed;
            this.targetEnemyShip = targetEnemyShip;

            // Unity's integer Random.Range excludes its maximum, so the index stays within 0 to
            // Count - 1.
            FacebookUser user = facebookService.Reference.CachedFriends[UnityEngine.Random.Range(0, facebookService.Reference.CachedFriends.Count)];
            user.GetUserProfilePicture(this.OnFriendImageLoaded);
        }

		/// <summary>
		/// Runs whenever the picture finishes loading; once the ship is gone it shows nothing.
		/// </summary>
		private void OnFriendImageLoaded(Texture texture)
		{
            if (this.targetEnemyShip == null)
            {
                return;
            }

            // The holder starts inactive from Awake, so it is activated before the 0.7 second
            // bounce slide in.
            this.rawImage.texture = texture;
            holder.SetActive(true);
            this.holderRectTransform.DOAnchorPos(SHOW_POSITION, 0.7f).SetEase(Ease.OutBounce);
        }

		private void OnShipDestroyed(EnemyShip targetEnemyShip, Enemy.RemoveCause removeCause)
		{
			// Unsubscribes, then slides out over 0.7 seconds and deactivates the holder only once
			// the tween completes.
			targetEnemyShip.OnShipDestroyedEvent -= this.OnShipDestroyed;
            this.targetEnemyShip = null;
            this.holderRectTransform.DOAnchorPos(HIDE_POSITION, 0.7f).SetEase(Ease.InBounce).OnComplete(()=> 
            {
                holder.SetActive(false);
            });
        }
    }
}
