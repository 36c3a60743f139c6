using System.Collections.Generic;
using System.Linq;
using Lust;
using Microsoft.Xna.Framework;
using Wrath;

namespace Yggdrasil.UI
{
    /// <summary>
    /// Displays notifications on the screen.
    /// </summary>
    public class NotificationControl : ContainerControl
    {
        /// <summary>
        /// The texture box.
        /// </summary>
        private TextureBox textureBox;

        /// <summary>
        /// The message label.
        /// </summary>
        private Label messageLabel;

        /// <summary>
        /// Whether the control can be clicked away.
        /// </summary>
        private bool canClickToDismiss;

        /// <summary>
        /// The selected notification.
        /// </summary>
        private Notification selectedNotification = null;

        /// <summary>
        /// Gets or sets the texture box.
        /// </summary>
        /// <value>The texture box.</value>
        public TextureBox TextureBox
        {
            get { return textureBox; }
            private set { textureBox = value; }
        }

        /// <summary>
        /// Gets or sets the text label.
        /// </summary>
        /// <value>The text label.</value>
        public Label MessageLabel
        {
            get { return messageLabel; }
            private set { messageLabel = value; }
        }

        /// <summary>
        /// Gets a value which indicates if the control can be clicked away from the screen.
        /// </summary>
        /// <value> <c>true</c> if this instance can click to dismiss; otherwise, <c>false</c>.</value>
        public bool CanClickToDismiss
        {
            get { return canClickToDismiss; }
            set { canClickToDismiss = value; }
        }

        /// <summary>
        /// Gets or sets the selected notification.
        /// </summary>
        /// <value>The selected notification.</value>
        public Notification SelectedNotification
        {
            get { return selectedNotification; }
            set {
                // OnSelectedNotificationChanged fires on every assignment, even when the same
                // notification is set again.
                selectedNotification = value;
                OnSelectedNotificationChanged();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationControl"/> class.
        /// </summary>
        public NotificationControl()
        {
            // This class never fills the texture box or the label from SelectedNotification
            // itself.
            this.TextureBox = new TextureBox {
                DrawMode = TextureBoxDrawMode.Zoom,
                Parent = this
            };
            this.Controls.Add(this.TextureBox);

            this.MessageLabel = new Label {
                TextFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
                Parent = this
            };
            this.Controls.Add(this.MessageLabel);
        }

        /// <summary>
        /// Called when the selected notification has been changed.
        /// </summary>
        protected virtual void OnSelectedNotificationChanged()
        {
        }

        /// <summary>
        /// Blocks the mouse button from clicking on behind controls.
        /// </summary>
        /// <param name="button">The button.</param>
        /// <param name="position">The position.</param>
        protected override void OnClick(MouseButton button, Point position)
        {
            // A click dismisses only when a notification is selected, and then only if it has no
            // positive duration or CanClickToDismiss is set. Dismissal clears it from
            // UIEnvironment and removes this control from its parent. The parent must be a
            // ContainerControl or the cast throws.
            if (this.SelectedNotification != null && 
                (this.SelectedNotification.Duration <= 0 || this.CanClickToDismiss)) {
                    UIEnvironment.ClearNotification(this.SelectedNotification);
                    ((ContainerControl)this.Parent).Controls.Remove(this);
            }

            // The base click still runs, whether or not the notification was dismissed.
            base.OnClick(button, position);
        }
    }
}
