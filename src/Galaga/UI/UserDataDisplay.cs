/*
 * Shows a social user's name, score and profile picture. Show hides the picture, asks the user
 * object for its picture, writes the label, and restarts a download routine when the user has a
 * picture URL. The picture is made visible only once that download succeeds.
 */
using UnityEngine;
using UnityEngine.UI;

using Pelsara.Framework.Routines;
using Pelsara.Implementation.Social;

namespace Pelsara.Galaga.UI
{
    public class UserDataDisplay : MonoBehaviour
    {
        [SerializeField] private RawImage profilePicture;
        [SerializeField] private Text label;

        private FacebookUser userData;
        private Routine loadPictureRoutine;

        public FacebookUser UserData
        {
            get { return userData; }
        }

        public void Show(FacebookUser targetUserData)
        {
            profilePicture.gameObject.SetActive(false);

            userData = targetUserData;

            targetUserData.GetUserProfilePicture(
                (texture) =>
                {
                    profilePicture.texture = texture;
                });

            // The score goes on a second line only when it is above zero, so a user with score 0
            // shows just the name.
            label.text = string.Format("{0}", userData.Name);

            if (userData.Score > 0)
            {
                label.text = string.Format("{0}\n{1}", userData.Name, userData.Score);
            }


            // Stopping the earlier load keeps a slow download for a previous user from replacing
            // this user's picture.
            if (loadPictureRoutine != null)
            {
                loadPictureRoutine.Stop();
            }

            if (!string.IsNullOrEmpty(userData.PictureUrl))
            {
                loadPictureRoutine = Routine.Start(LoadPictureRoutine(), this);
            }
        }

        System.Collections.IEnumerator LoadPictureRoutine()
        {
            using WWW www = new WWW(userData.PictureUrl);
            yield return www;

            // On an error the picture stays hidden and the error is logged.
            if (www.error != null)
            {
                Debug.LogError(www.error);
                yield break;
            }

            profilePicture.texture = www.texture;
            profilePicture.gameObject.SetActive(true);
        }
    }
}
