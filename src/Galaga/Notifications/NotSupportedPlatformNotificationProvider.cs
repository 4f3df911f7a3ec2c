/*
 * Provides a notification provider in which clearing, scheduling and registering all do nothing.
 */
using System;

namespace Pelsara.Galaga.Notifications
{
    public class NotSupportedPlatformNotificationProvider : BaseNotificationProvider
    {
        public NotSupportedPlatformNotificationProvider()
        {
        }

        public override void ClearAllNotifications()
        {
            //do nothing
        }

        /// <summary>
        /// Any time span, title and message passed in are ignored, and nothing is scheduled.
        /// </summary>
        public override void ScheduleLocalNotification(TimeSpan targetFireDateTime, string targetTitle, string targetMessage)
        {
            //do nothing
        }

        public override void RegisterForNotification()
        {
            //do nothing
        }
    }
}
