/*
 * Builds an Android share Intent through Unity's JNI wrappers, wraps it in a chooser and starts it
 * from the activity that hosts Unity. The file check at the start decides both the MIME type and
 * whether an image stream is attached.
 */
using System.IO;
using UnityEngine;

namespace Pelsara.SharePlugin
{
    /// <summary>
    /// Opens Android's share chooser with an ACTION_SEND intent carrying the message, the subject
    /// and, when the file exists, the image as a file Uri.
    /// </summary>
    public class AndroidSharePlugin : ISharePlugin
    {
        private const string INTENT_CLASS = "android.content.Intent";
        private const string ACTION_SEND = "android.intent.action.SEND";
        private const string EXTRA_TEXT = "android.intent.extra.TEXT";
        private const string EXTRA_SUBJECT = "android.intent.extra.SUBJECT";
        private const string EXTRA_STREAM = "android.intent.extra.STREAM";
        private const string IMAGE_MIME_TYPE = "image/*";
        private const string TEXT_MIME_TYPE = "text/plain";

        /// <summary>
        /// Without the image file (e.g. a path inside the APK) only the text is shared.
        /// </summary>
        public void Share(string messageText, string subjectTitle, string filePath)
        {
            // A null or empty path or a missing file gives a text/plain share with no
            // EXTRA_STREAM.
            bool hasImage = !string.IsNullOrEmpty(filePath) && File.Exists(filePath);

            AndroidJavaClass intentClass = new AndroidJavaClass(INTENT_CLASS);
            AndroidJavaObject intent = new AndroidJavaObject(INTENT_CLASS);
            // In Java, setAction, setType and putExtra return the Intent itself, hence
            // Call<AndroidJavaObject>; the returned wrappers are not used.
            intent.Call<AndroidJavaObject>("setAction", ACTION_SEND);
            intent.Call<AndroidJavaObject>("setType", hasImage ? IMAGE_MIME_TYPE : TEXT_MIME_TYPE);
            intent.Call<AndroidJavaObject>("putExtra", EXTRA_TEXT, messageText);
            intent.Call<AndroidJavaObject>("putExtra", EXTRA_SUBJECT, subjectTitle);

            if (hasImage)
            {
                AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
                AndroidJavaObject file = new AndroidJavaObject("java.io.File", filePath);
                AndroidJavaObject uri = uriClass.CallStatic<AndroidJavaObject>("fromFile", file);
                intent.Call<AndroidJavaObject>("putExtra", EXTRA_STREAM, uri);
            }

            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            // startActivity needs an Activity, and UnityPlayer's static currentActivity is the one
            // running the game.
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            // createChooser is static on Intent, so it goes through intentClass; the subject is
            // also the chooser's title.
            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intent, subjectTitle);
            currentActivity.Call("startActivity", chooser);
        }
    }
}
