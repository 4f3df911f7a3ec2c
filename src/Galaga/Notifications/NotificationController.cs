/*
 * Passes registration, clearing and scheduling calls on to a notification provider. The
 * constructor always creates an AndroidNotificationProvider, and subclasses reach it through the
 * protected field.
 */
using System;

namespace Pelsara.Galaga.Notifications
{
    public class NotificationController
    {
        protected BaseNotificationProvider notificationProvider;

        public NotificationController()
        {
            notificationProvider = new AndroidNotificationProvider();
        }

        public void RegisterForNotification()
        {
            notificationProvider.RegisterForNotification();
        }

        public void CancelAllNotifications()
        {
            notificationProvider.ClearAllNotifications();
        }

        /// <summary>
        /// Virtual, so a subclass can replace how notifications without an ID are scheduled.
        /// </summary>
        public virtual void ScheduleLocalNotification(TimeSpan targetFireDateTime, string targetTitle, string targetMessage)
        {
            notificationProvider.ScheduleLocalNotification(targetFireDateTime, targetTitle, targetMessage);
        }
    }
}
