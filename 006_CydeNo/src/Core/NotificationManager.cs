/*
 * Stores each added notification in order and passes it to the NotificationReceived callback, if
 * one is set, right after storing it.
 */
using System;
using System.Collections.Generic;

namespace CydeNo.Core
{
    public sealed class NotificationManager
    {
        private List<GameNotification> notifications;

        /// <summary>
        /// Builds a new array on each read, so callers cannot change the stored list through it.
        /// </summary>
        public GameNotification[] Notifications { get { return this.notifications.ToArray(); } }

        public Action<GameNotification> NotificationReceived { get; set; }

        public NotificationManager()
        {
            this.notifications = new List<GameNotification>();
        }

        public void AddNotification(GameNotification notification)
        {
            this.notifications.Add(notification);
            if (this.NotificationReceived != null)
            {
                this.NotificationReceived(notification);
            }
        }

        /// <summary>
        /// Removes the stored notifications without invoking the callback.
        /// </summary>
        public void Clear()
        {
            this.notifications.Clear();
        }
    }
}
