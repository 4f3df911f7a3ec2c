/*
 * Plays a short animated banner when FriendsInteractionController reports that the player has
 * beaten a friend's score. The friend's profile picture is loaded first; then a coroutine plays a
 * sound, slides two text lines and the picture in, shakes the picture, swaps it for an explosion
 * and slides everything off. The displaying flag allows one banner at a time: it is set when a
 * report is accepted and cleared only at the end of the sequence, so reports that come in during
 * it are dropped, not queued.
 */
using DG.Tweening;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization.UI;
using Pelsara.Framework.Routines;
using Pelsara.Implementation.Social;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.Gameplay.Friends
{
    public class FriendBeatenDisplay : MonoBehaviour
    {
        #region Inspector
        [SerializeField] private AudioContext beatFriendSound;
        [SerializeField] private FriendsInteractionController friendsInteractionController;

        [SerializeField] private GameObject explosionPrefab;

        [SerializeField] private RectTransform line1RectTransform;

        [SerializeField] private TextLocalization line2Localization;

        [SerializeField] private RectTransform line2RectTransform;
        [SerializeField] private RectTransform friendPictureDisplayRectTransform;
        [SerializeField] private RawImage friendPictureDisplay;

        [SerializeField] private bool hackForceDisplayInEditor;
        #endregion

        private FacebookUser displayingUser;
        /// <summary>
        /// True from the moment a report is accepted, through the picture load, until the sequence
        /// ends.
        /// </summary>
        private bool displaying;

        #region References
        private ServiceReference<IAudioService> audioService;
        #endregion

        private void Awake()
        {
            this.friendsInteractionController.OnFriendScoreBeatenEvent += this.OnFriendScoreBeaten;
            this.ResetElements();
        }

        private void OnDestroy()
        {
            this.friendsInteractionController.OnFriendScoreBeatenEvent -= this.OnFriendScoreBeaten;
        }

        private void OnFriendScoreBeaten(FacebookUser beatenUserData)
        {
            if (this.displaying)
            {
                return;
            }

            this.displaying = true;
            this.displayingUser = beatenUserData;
            // The sequence starts only from the picture callback, once the texture is in place.
            this.displayingUser.GetUserProfilePicture(this.OnFriendReadyToBeDisplayed);
        }

        private void OnFriendReadyToBeDisplayed(Texture friendLoadedTexture)
        {
            this.friendPictureDisplay.texture = friendLoadedTexture;
            Routine.Start(this.ShowFriendBeatenEnumerator(), this);
        }

        private IEnumerator ShowFriendBeatenEnumerator()
        {
            this.audioService.Reference.PlaySound(this.beatFriendSound, 0d);
            // Puts every element back off to the left, so each slide starts from the same place
            // even after an earlier run.
            this.ResetElements();
            
            this.line1RectTransform.DOAnchorPos(new Vector2(36f, 0f), 0.7f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.2f);
            
            this.friendPictureDisplayRectTransform.DOAnchorPos(new Vector2(25f, 0f), 0.7f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(0.2f);
            
            this.line2RectTransform.DOAnchorPos(new Vector2(-42f, 0f), 0.7f).SetEase(Ease.OutBack);
            yield return new WaitForSeconds(2.5f);

            // The shake runs for 1 second, but the picture is hidden after 0.5 seconds of it.
            this.friendPictureDisplayRectTransform.DOShakeAnchorPos(1f, new Vector2(5f, 5f), 10, 90, false).SetEase(Ease.OutCirc);
            yield return new WaitForSeconds(0.5f);
            this.friendPictureDisplayRectTransform.gameObject.SetActive(false);
            // The explosion is an object in the scene that is switched on and off, not spawned.
            this.explosionPrefab.SetActive(true);
            yield return new WaitForSeconds(1f);
            this.explosionPrefab.SetActive(false);

            this.line1RectTransform.DOAnchorPos(new Vector2(-1000f, 0f), 0.2f).SetEase(Ease.InCirc);
            this.line2RectTransform.DOAnchorPos(new Vector2(-1000f, 0f), 0.2f).SetEase(Ease.InCirc);
            this.friendPictureDisplayRectTransform.DOAnchorPos(new Vector2(-500f, 0f), 0.2f).SetEase(Ease.InCirc);
            
            yield return new WaitForSeconds(0.2f);

            // Only now can the next beaten friend be shown.
            this.displaying = false;
        }

        private void ResetElements()
        {
            this.explosionPrefab.gameObject.SetActive(false);
            this.friendPictureDisplayRectTransform.gameObject.SetActive(true);
            this.line1RectTransform.anchoredPosition = new Vector2(-1000f, 0f);
            this.line2RectTransform.anchoredPosition = new Vector2(-1000f, 0f);
            // The Vector3 is converted to the Vector2 anchored position, so its z is dropped.
            this.friendPictureDisplayRectTransform.anchoredPosition = new Vector3(-500f, 0f);
        }
    }
}
