// Stand-in for the Google Play Games plugin for Unity (GooglePlayGames.PlayGamesPlatform and
// GooglePlayGames.BasicApi.PlayGamesClientConfiguration): there is no Play Games service. The platform is a local social
// platform: sign-in succeeds, reported scores and achievement progress are kept and answered with true, and the
// "show" calls are recorded (Scores, Progress and ShownUI, inherited from the local platform). A fresh instance after
// each StandIn.Engine.Reset.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new PlayGamesClientConfiguration();
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform : LocalSocialPlatform
    {
        private static PlayGamesPlatform instance;

        static PlayGamesPlatform()
        {
            StandIn.Engine.Resetting += () => { instance = null; };
        }

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
        }

        // Made with the default configuration when InitializeInstance was not called first.
        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    InitializeInstance(PlayGamesClientConfiguration.DefaultConfiguration);
                }
                return instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform(configuration);
        }
    }
}
