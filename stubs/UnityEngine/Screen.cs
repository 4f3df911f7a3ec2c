// Stand-in for Unity's UnityEngine.Screen and SleepTimeout: the screen size is the one the host sets on
// StandIn.Engine (1080x1920 by default).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => StandIn.Engine.ScreenWidth;
        public static int height => StandIn.Engine.ScreenHeight;
        public static float dpi => 420f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
