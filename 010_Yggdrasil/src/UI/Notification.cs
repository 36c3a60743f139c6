/*
 * Plain data holder for an on-screen notification (icon, icon region, message, alignment and
 * duration in seconds), plus static presets for styling and laying out a notification container.
 * The presets expect the container itself to take DefaultTheme, child 0 to show the icon and child
 * 1 to show the message. Each preset getter builds new objects on every call, so a caller can
 * change the result without affecting later calls.
 */
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Yggdrasil.UI
{
    public sealed class Notification
    {
        #region Fields

        /// <summary>
        /// The icon to display to the player.
        /// </summary>
        private Texture2D iconTexture;
        private Rectangle? iconTextureRegion;

        /// <summary>
        /// The notification message.
        /// </summary>
        private string message;

        private Alignment alignment;

        /// <summary>
        /// The amount of time, in seconds, for which the notification will stay on screen.
        /// </summary>
        private float duration;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the icon to display to the player.
        /// </summary>
        public Texture2D IconTexture
        {
            get { return iconTexture; }
            set { iconTexture = value; }
        }

        /// <summary>
        /// Gets or sets the region of the icon image to display to the player.
        /// </summary>
        public Rectangle? IconTextureRegion
        {
            get { return iconTextureRegion; }
            set { iconTextureRegion = value; }
        }

        /// <summary>
        /// Gets or sets the message that is displayed in the notification.
        /// </summary>
        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public Alignment Alignment
        {
            get { return alignment; }
            set { alignment = value; }
        }

        /// <summary>
        /// Gets or sets the amount of seconds for which the notification will stay on screen.
        /// </summary>
        public float Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        public static KeyValuePair<ControlState, IStyle>[] DefaultTheme
        {
            get
            {
                // Backgrounds for Normal, Hover, Active and Selected use alpha 128, so the panel
                // is half transparent, while Disabled is fully opaque grey. Active and Selected
                // share identical colors, and every state has BorderSize 0.
                return new[]
                {
                    new KeyValuePair<ControlState, IStyle>(ControlState.Disabled, new FlatStyle { BorderSize = 0, BackgroundColor = Color.FromNonPremultiplied(128, 128, 128, 255), TextColor = Color.FromNonPremultiplied(96, 96, 96, 255) }),
                    new KeyValuePair<ControlState, IStyle>(ControlState.Normal, new FlatStyle { BorderSize = 0, BackgroundColor = Color.FromNonPremultiplied(32, 32, 32, 128), TextColor = Color.FromNonPremultiplied(192, 192, 192, 255) }),
                    new KeyValuePair<ControlState, IStyle>(ControlState.Hover, new FlatStyle { BorderSize = 0, BackgroundColor = Color.FromNonPremultiplied(64, 64, 64, 128), TextColor = Color.FromNonPremultiplied(255, 255, 255, 255) }),
                    new KeyValuePair<ControlState, IStyle>(ControlState.Active, new FlatStyle { BorderSize = 0, BackgroundColor = Color.FromNonPremultiplied(21, 21, 21, 128), TextColor = Color.FromNonPremultiplied(148, 148, 148, 148) }),
                    new KeyValuePair<ControlState, IStyle>(ControlState.Selected, new FlatStyle { BorderSize = 0, BackgroundColor = Color.FromNonPremultiplied(21, 21, 21, 128), TextColor = Color.FromNonPremultiplied(148, 148, 148, 148) })
                };
            }
        }

        public static Layout DefaultLayout
        {
            get
            {
                // Geometry: a 50-pixel square icon to the left of a 200×75 message box, giving a
                // 250×75 panel.
                int iconSize = 50;
                int messageBoxWidth = 200;
                int messageBoxHeight = 75;

                // Index -1 with no Key makes Layout.Apply target the container itself rather than
                // a child.
                LayoutItem panel = new LayoutItem { Index = -1, Position = new Point(0, 0), Size = new Point(iconSize + messageBoxWidth, messageBoxHeight), IsVisible = true, Styles = Notification.DefaultTheme };
                // The icon is centered vertically using integer division: (75 - 50) / 2 = 12, so
                // it sits one pixel nearer the top than the bottom.
                LayoutItem iconPictureBox = new LayoutItem { Index = 0, Position = new Point(0, (messageBoxHeight - iconSize) / 2), Size = new Point(iconSize, iconSize), IsVisible = true, Styles = FlatStyle.ClearTheme };
                // The label starts right after the icon, at x = 50, and its text is left-aligned
                // and centered vertically.
                LayoutItem messageLabel = new LayoutItem { Index = 1, Position = new Point(iconSize, 0), Size = new Point(messageBoxWidth, messageBoxHeight), IsVisible = true, Styles = FlatStyle.ClearTheme, TextFormatFlags = TextFormatFlags.Left | TextFormatFlags.VerticalCenter };

                return new Layout { Items = new[] { panel, iconPictureBox, messageLabel } };
            }
        }

        public static Layout NoImageLayout
        {
            get
            {
                int iconSize = 50;
                int messageBoxWidth = 200;
                int messageBoxHeight = 75;

                // Same geometry without the icon: the panel shrinks to the message box's 200×75.
                LayoutItem panel = new LayoutItem { Index = -1, Position = new Point(0, 0), Size = new Point(messageBoxWidth, messageBoxHeight), IsVisible = true, Styles = Notification.DefaultTheme };
                // The icon item is kept but set invisible, so applying this layout after
                // DefaultLayout hides an icon that was shown before.
                LayoutItem iconPictureBox = new LayoutItem { Index = 0, Position = new Point(0, (messageBoxHeight - iconSize) / 2), Size = new Point(iconSize, iconSize), IsVisible = false, Styles = FlatStyle.ClearTheme };
                // With no icon, the label moves to x = 0 and fills the whole panel.
                LayoutItem messageLabel = new LayoutItem { Index = 1, Position = new Point(0, 0), Size = new Point(messageBoxWidth, messageBoxHeight), IsVisible = true, Styles = FlatStyle.ClearTheme, TextFormatFlags = TextFormatFlags.Left | TextFormatFlags.VerticalCenter };

                return new Layout { Items = new[] { panel, iconPictureBox, messageLabel } };
            }
        }

        #endregion

        #region Constructors

        public Notification()
        {
        }

        #endregion
    }
}
