// Stand-in for Prime31's Etcetera plugin for Android (can't be had here): local notifications are not shown but
// kept in EtceteraAndroid.ScheduledNotifications; scheduling a request code again replaces the earlier one, and
// cancelNotification removes it.
using System.Collections.Generic;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        private static readonly List<AndroidNotificationConfiguration> scheduled = new List<AndroidNotificationConfiguration>();

        static EtceteraAndroid()
        {
            StandIn.Engine.Resetting += () => scheduled.Clear();
        }

        public static IReadOnlyList<AndroidNotificationConfiguration> ScheduledNotifications => scheduled;

        public static int scheduleNotification(AndroidNotificationConfiguration config)
        {
            scheduled.RemoveAll(n => n.requestCode == config.requestCode);
            scheduled.Add(config);
            return config.requestCode;
        }

        public static void cancelNotification(int notificationId)
        {
            scheduled.RemoveAll(n => n.requestCode == notificationId);
        }
    }

    public class AndroidNotificationConfiguration
    {
        public long secondsFromNow;
        public string title;
        public string subtitle;
        public string tickerText;
        public bool sound;
        public bool vibrate;
        public int requestCode;

        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow;
            this.title = title;
            this.subtitle = subtitle;
            this.tickerText = tickerText;
        }
    }
}
