namespace Pelsara.Implementation.Social
{
    using System;
    using System.Collections;
    using Pelsara.Framework.Routines;
    using UnityEngine;

    /// <summary>
    /// A Facebook user as the game shows and saves it: profile, best score and picture URL. It is
    /// saved inside the player's save data, so only the profile fields are serialized; the loaded
    /// picture is not. Two users are equal when their ids are.
    /// </summary>
    [Serializable]
    public class FacebookUser
    {
        [SerializeField]
        private string name;
        [SerializeField]
        private string id;
        [SerializeField]
        private string pictureUrl;
        [SerializeField]
        private long score;
        [SerializeField]
        private string gender = string.Empty;
        [SerializeField]
        private string location = string.Empty;
        [SerializeField]
        private int birthYear;

        [NonSerialized]
        private Texture profilePicture;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Setting another URL drops the picture loaded from the previous one.
        /// </summary>
        public string PictureUrl
        {
            get { return pictureUrl; }
            set
            {
                if (pictureUrl != value)
                {
                    profilePicture = null;
                }
                pictureUrl = value;
            }
        }

        public long Score
        {
            get { return score; }
            set { score = value; }
        }

        /// <summary>
        /// Empty when the profile does not give it.
        /// </summary>
        public string Gender
        {
            get { return gender; }
            set { gender = value ?? string.Empty; }
        }

        /// <summary>
        /// The location's name; empty when the profile does not give it.
        /// </summary>
        public string Location
        {
            get { return location; }
            set { location = value ?? string.Empty; }
        }

        /// <summary>
        /// Zero when the profile gives no year of birth.
        /// </summary>
        public int BirthYear
        {
            get { return birthYear; }
            set { birthYear = value; }
        }

        /// <summary>
        /// Loads the picture from PictureUrl once and keeps it; later calls get the kept picture at
        /// once. The callback gets null when there is no URL or the download fails, so callers
        /// always hear back.
        /// </summary>
        public void GetUserProfilePicture(Action<Texture> callback)
        {
            if (profilePicture != null)
            {
                Callback(callback, profilePicture);
                return;
            }

            if (string.IsNullOrEmpty(pictureUrl))
            {
                Callback(callback, null);
                return;
            }

            Routine.Start(LoadProfilePicture(pictureUrl, callback));
        }

        private IEnumerator LoadProfilePicture(string url, Action<Texture> callback)
        {
            WWW www = new WWW(url);
            yield return www;

            if (www.error != null)
            {
                Debug.LogWarningFormat("Profile picture of {0} not loaded: {1}", name, www.error);
                Callback(callback, null);
                yield break;
            }

            // The URL may have changed while loading; only a picture of the current URL is kept.
            if (url == pictureUrl)
            {
                profilePicture = www.texture;
            }

            Callback(callback, www.texture);
        }

        private static void Callback(Action<Texture> callback, Texture texture)
        {
            if (callback != null)
            {
                callback(texture);
            }
        }

        public override bool Equals(object obj)
        {
            FacebookUser other = obj as FacebookUser;
            return other != null && string.Equals(id, other.id);
        }

        public override int GetHashCode()
        {
            return id != null ? id.GetHashCode() : 0;
        }
    }
}
