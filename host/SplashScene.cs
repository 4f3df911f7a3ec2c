/*
 * Builds the splash object: an audio source holding a mono clip MusicLength seconds long, a box
 * collider, and a child canvas with Background and Logo images. The audio source is then handed to
 * the SplashScreen component's splashMusic field.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The "Splash" scene: SplashScreen with its music, its graphics and its collider.</summary>
    public static class SplashScene
    {
        public const float MusicLength = 4f;

        public static void Build()
        {
            var splash = new GameObject("SplashScreen");
            var music = splash.AddComponent<AudioSource>();
            // 4 seconds at 44100 Hz gives 176400 samples on one channel, not streamed, so the clip
            // lasts exactly MusicLength.
            music.clip = AudioClip.Create("SplashMusic", (int)(MusicLength * 44100), 1, 44100, false);
            splash.AddComponent<BoxCollider>();
            var canvas = new GameObject("Canvas", typeof(Canvas));
            canvas.transform.SetParent(splash.transform, false);
            foreach (string name in new[] { "Background", "Logo" })
            {
                new GameObject(name, typeof(Image)).transform.SetParent(canvas.transform, false);
            }

            Wire.Set(splash.AddComponent<SplashScreen>(), "splashMusic", music);
        }
    }
}
