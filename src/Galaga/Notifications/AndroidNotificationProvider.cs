/*
 * Android notification provider built on the Prime31 Etcetera plugin. Clearing cancels the upgrade
 * and free-gacha IDs from the base class. Scheduling goes through the Android-only method, while
 * the base's scheduling and registration overrides do nothing here.
 */
using System;
using Prime31;

namespace Pelsara.Galaga.Notifications
{
    public class AndroidNotificationProvider : BaseNotificationProvider
    {
        public override void ClearAllNotifications()
        {
            EtceteraAndroid.cancelNotification(UPGRADE_NOTIFICATION_ID);
            EtceteraAndroid.cancelNotification(FREE_GACHA_NOTIFICATION_ID);
        }

        public void ScheduleLocalAndroidNotification(TimeSpan targetFireDateTime, string targetTitle,
            string targetMessage, int notificationID)
        {
            // The TimeSpan is passed as whole seconds, dropping any fraction.
            var config = new AndroidNotificationConfiguration((long) targetFireDateTime.TotalSeconds, targetTitle,
                string.Empty, targetMessage) {sound = true, vibrate = true};
            // The request code is the notification ID, the same value ClearAllNotifications passes
            // to cancelNotification.
            config.requestCode = notificationID;
            EtceteraAndroid.scheduleNotification(config);
        }

        public override void RegisterForNotification()
        {
        }

        public override void ScheduleLocalNotification(TimeSpan targetFireDateTime, string targetTitle,
            string targetMessage)
        {
        }
    }
}
