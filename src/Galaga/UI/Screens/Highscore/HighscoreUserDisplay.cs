/*
 * Fills one pooled highscore row from a user record and loads the profile picture asynchronously.
 * Because pooled rows are reused, OnSpawn clears the stored user and the picture callback checks
 * that the row still shows the same user before applying the texture.
 */
using Pelsara.Galaga.Pooling;
using Pelsara.Implementation.Social;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens.Highscore
{
    public class HighscoreUserDisplay : MonoBehaviour, IOnSpawn
    {
        [SerializeField] RawImage profilePicture;
        [SerializeField] Text nameLabel;
        [SerializeField] Text scoreLabel;
        [SerializeField] Text positionLabel;

        FacebookUser userData;

        public void UpdateData(FacebookUser targetUserData, int position)
        {
            userData = targetUserData;

            // A user with no positive score shows only the name, with the position and score
            // labels left blank.
            if (userData.Score > 0)
            {
                positionLabel.text = string.Format("{0}", position);
                nameLabel.text = string.Format("{0}", userData.Name);
                scoreLabel.text = string.Format("{0}", userData.Score);
            }
            else
            {
                positionLabel.text = string.Empty;
                nameLabel.text = string.Format("{0}", userData.Name);
                scoreLabel.text = string.Empty;
            }

            // The picture is hidden until the callback arrives, and a late callback for a previous
            // user is ignored, so a reused row never shows the previous user's image.
            profilePicture.gameObject.SetActive(false);
            userData.GetUserProfilePicture((texture) =>
            {
                if (userData != targetUserData)
                    return;

                profilePicture.texture = texture;
                profilePicture.gameObject.SetActive(true);
            });
        }

        /// <summary>
        /// Called when the row is taken from the pool, and clearing userData makes any pending
        /// picture callback for the earlier user fail its check and return.
        /// </summary>
        public void OnSpawn()
        {
            userData = null;
        }
    }
}
