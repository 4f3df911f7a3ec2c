/*
 * Contract for platform notification providers to register, schedule a local notification from a
 * TimeSpan, and clear notifications. It also holds the shared IDs for the upgrade and free-gacha
 * notifications.
 */
using System;

namespace Pelsara.Galaga.Notifications
{
    public abstract class BaseNotificationProvider
    {
        public const int UPGRADE_NOTIFICATION_ID = 1;

        public const int FREE_GACHA_NOTIFICATION_ID = 2;

        public abstract void ClearAllNotifications();

        public abstract void ScheduleLocalNotification(TimeSpan targetFireDateTime, string targetTitle,
            string targetMessage);

        public abstract void RegisterForNotification();
    }
}
