/*
 * Shows the latest game notifications as a text block that hides itself after five seconds without
 * a new one. AddNotification stores each notification, rebuilds the text from the newest five and
 * restarts the timer. Update counts time while any are held and, once the limit is reached, clears
 * the list and hides the control.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using CydeNo.Core;
using Yggdrasil.Core;
using Yggdrasil.UI;

namespace CydeNo.UI
{
    public sealed class NotificationHudControl : Control
    {
        private const float secondsToKeepVisible = 5f;
        private List<GameNotification> notifications;
        private float timeVisible;

        public NotificationHudControl()
        {
            notifications = new List<GameNotification>();
            TextFormatFlags = Lust.TextFormatFlags.TopLeft;
        }

        public void AddNotification(GameNotification notification)
        {
            notifications.Add(notification);
            timeVisible = 0;

            StringBuilder sb = new StringBuilder();

            // Starts five entries from the end; for example, with 7 stored it shows entries 2 to
            // 6, and older ones stay in the list until the timeout clears it.
            for (int i = Math.Max(0, notifications.Count - 5); i < notifications.Count; i++)
            {
                // A blank or whitespace-only source shows the message alone; otherwise the line
                // reads "Source: Message".
                if (string.IsNullOrWhiteSpace(notifications[i].Source))
                    sb.AppendLine(notifications[i].Message);
                else
                    sb.AppendLine(string.Format("{0}: {1}", notifications[i].Source, notifications[i].Message));
            }
            Text = sb.ToString();
            IsVisible = true;
        }

        public override void Update(float delta)
        {
            if (notifications.Count > 0)
            {
                timeVisible += delta;
                // Reaching the limit clears every held notification at once, not only the oldest.
                if (timeVisible >= secondsToKeepVisible)
                {
                    timeVisible = 0;
                    notifications.Clear();
                    this.Text = string.Empty;
                    IsVisible = false;
                }
            }
            base.Update(delta);
        }
    }
}
