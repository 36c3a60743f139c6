namespace Yggdrasil.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Lust;
    using SolnoLix.Core.Math;
    using SolnoLix.Core.Utilities;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Wrath;

    using Yggdrasil.Core;

    /// <summary>
    /// A utility class used for the creation and rendering of UI controls and panels.
    /// </summary>
    public static class UIEnvironment
    {
        /// <summary>
        /// Gets or sets the font that will be used when rendering strings.
        /// </summary>
        public static BitmapFont UIFont
        {
            get
            {
                if (uiFont == null)
                    uiFont = game.Content.Load<BitmapFont>("Fonts/uifont");

                return (uiFont);
            }
            set
            {
                uiFont = value;
            }
        }

        public static Cursor Cursor
        {
            get { return cursor; }
            set { cursor = value; }
        }

        public static KeyValuePair<ControlState, IStyle>[] DefaultTheme
        {
            get { return defaultStyles ?? FlatStyle.ClearTheme; }
            set { defaultStyles = value; }
        }

        static UIEnvironment()
        {
            // Construct empty collections
            panels = new List<Panel>();
            visiblePanels = new List<Panel>();
            activeNotifications = new List<Notification>();
            registeredStyles = new Dictionary<string, KeyValuePair<ControlState, IStyle>[]>();

            // Set the default initialize theme
            defaultStyles = FlatStyle.ClearTheme;
        }

        public static void Initialize(GameEngineBase game)
        {
            // Set up the buffer panel
            freePanel = new Panel();
            freePanel.IsTopMost = false;
            freePanel.Position = Point.Zero;
            freePanel.Size = new Point(game.ScreenWidth, game.ScreenHeight);
            FlatStyle.ApplyStyles(freePanel, FlatStyle.ClearTheme);

            // Create the notification control
            notificationBar = new ControlBar();
            notificationBar.Orientation = Orientation.Vertical;
            notificationBar.FillOppositeSide = false;
            FlatStyle.ApplyStyles(notificationBar, FlatStyle.ClearTheme);
            notificationBar.IsVisible = true;

            // Create the panel that draws the notification bar over all other panels and hands it input
            notificationPanel = new Panel();
            notificationPanel.IsTopMost = true;
            notificationPanel.Size = notificationBar.Size = new Point(game.ScreenWidth, game.ScreenHeight);
            FlatStyle.ApplyStyles(notificationPanel, FlatStyle.ClearTheme);
            notificationPanel.Controls.Add(notificationBar);

            UIEnvironment.game = game;
            isInitialized = true;
        }

        public static void Update(float delta)
        {
            if (!isInitialized)
                return;

            if (cursor != null)
                cursor.Update(delta);

            freePanel.Position = Point.Zero;
            freePanel.Size = new Point(game.ScreenWidth, game.ScreenHeight);
            freePanel.Update(delta);
            // This updates the UI input first, and we then expect the topmost and active
            // panel just updated to overwrite it with its own value if it's enabled
            inputPanel = freePanel;

            visiblePanels.Clear();

            foreach (Panel panel in panels)
            {
                if (panel.IsEnabled)
                {
                    panel.Update(delta);
                    inputPanel = panel;
                }

                if (panel.IsVisible)
                    visiblePanels.Add(panel);
            }
        }

        public static void HandleInput(float delta)
        {
            if (!isInitialized)
                return;

            // Make sure we've assigned a default panel in case no other is set as the topmost panel.
            // Sure null would make no collection and the freepanel would then get it - but this adds clarity
            // and stability - the realization of the whole buffer panel thing is quick and easy this way.
            inputPanel = inputPanel ?? freePanel;

            inputPanel.HandleInput(delta);

            //  It would seem best to render this at the same time as the rest of the panels -
            // that way the time of alert temporarily is simplified and the notification won't
            // be superceded by a panel or popup.  On the other hand, is it more adventagious to
            // allow a user to prevent notifications based on context by popups / panels - eh,
            // ehh, no, on the first count.
            if (notificationPanel != null && notificationPanel.IsVisible)
                notificationPanel.HandleInput(delta);

            if (cursor != null)
            {
                InputManager.Mouse.ProcessEvents(cursor);
                InputManager.TouchPanel.ProcessEvents(cursor);
                InputManager.PlayerOneGamePad.ProcessEvents(cursor);
            }
        }

        public static void Draw()
        {
            if (!isInitialized)
                return;

            // Reset the renderer
            game.Renderer.Effect = null;
            game.Renderer.Begin(0.0f, 0.0f);

            // Render the panels.  The order of rendering is as follows
            // First: The buffer panel (containing all non-topmost controls)
            // Second: All panels that are not the topmost flag
            // Third: All topmost panels
            // 
            // We render the buffer panel first, followed by the panels
            // that aren't topmost.  We then render those panels that are
            // topmost (this is after all because they represent an "overlay",
            // pop-up or keyboard that should overwrite anything that they
            // cover up).

            freePanel.Draw(game.Renderer);
            foreach (Panel panel in visiblePanels)
                panel.Draw(game.Renderer);

            if (notificationPanel != null && notificationPanel.IsVisible)
                notificationPanel.Draw(game.Renderer);

            if (cursor != null && cursor.IsVisible)
                cursor.Draw(game.Renderer);

            game.Renderer.End();
        }

        /// <summary>
        /// Adds the provided panel to the UIEnvironment automatically.
        /// A panel is placed accordingly depending on whether it is topmost or not.
        /// </summary>
        public static void AddPanel(Panel panel)
        {
            if (!isInitialized)
                return;

            // Since we want to be able to guarantee that a "topmost" panel is always drawn last
            // (in the immediate UIEnvironment at least), we need to do some checking here.  This
            // is how it goes...

            int firstTopMost = panels.FindLastIndex((p) => !p.IsTopMost) + 1;
            if (firstTopMost < panels.Count &&
                panel.IsTopMost == false)
                panels.Insert(firstTopMost, panel);
            else
                panels.Add(panel);
        }

        /// <summary>
        /// Attempts to remove the provided panel.
        /// </summary>
        /// <param name="panel">The panel object we want to remove / we're looking for to remove.</param>
        /// <returns>True if the provided panel was removed.  False if it wasn't or could not be found.</returns>
        public static bool RemovePanel(Panel panel)
        {
            if (!isInitialized)
                return false;

            return (panels.Remove(panel));
        }

        /// <summary>
        /// Attempts to remove a panel whose name matches the provided string.
        /// </summary>
        /// <param name="name">The name of the panel we're looking to remove.</param>
        /// <returns>True if a panel by the provided name was removed.  False if it wasn't or could not be found.</returns>
        public static bool RemovePanel(string name)
        {
            if (!isInitialized)
                return false;

            return (panels.RemoveAll((panel) => panel.Name == name) == 0 ? false : true);
        }

        /// <summary>
        /// Removes all panels in the buffer panel.
        /// </summary>
        public static void ClearPanels()
        {
            if (!isInitialized)
                return;

            panels.Clear();
        }

        /// <summary>
        /// Adds a control to the buffer panel.
        /// </summary>
        public static void AddControl(Control control)
        {
            if (!isInitialized)
                return;

            UIEnvironment.freePanel.Controls.Add(control);
        }

        /// <summary>
        /// Attempts to remove a control from the buffer panel.
        /// </summary>
        /// <param name="control">The control to remove.</param>
        /// <returns>True if the control was successfully removed.  False otherwise.</returns>
        public static bool RemoveControl(Control control)
        {
            if (!isInitialized)
                return false;

            return (UIEnvironment.freePanel.Controls.Remove(control));
        }

        /// <summary>
        /// Attempts to remove a control from the buffer panel.
        /// </summary>
        /// <param name="name">The name of the control to remove.</param>
        /// <returns>True if a control with a matching name to the one supplied
        /// was successfully removed.  False if no control was found or removed.</returns>
        public static bool RemoveControl(string name)
        {
            if (!isInitialized)
                return false;

            return (UIEnvironment.freePanel.Controls.RemoveAll((control) => control.Name == name) == 0 ? false : true);
        }

        /// <summary>
        /// Clears the controls in the free panel.
        /// </summary>
        public static void ClearControls()
        {
            if (!isInitialized)
                return;

            UIEnvironment.freePanel.Controls.Clear();
        }

        public static Panel GetPanelAtXY(int x, int y)
        {
            foreach (Panel panel in Enumerable.Reverse(panels))
            {
                if (!panel.IsVisible)
                    continue;

                if (panel.Contains(x, y))
                    return panel;
            }

            return freePanel;
        }

        public static Panel FindPanelByName(string name)
        {
            if (!string.IsNullOrWhiteSpace(name))
            {
                foreach (Panel panel in panels)
                {
                    if (panel.Name == name)
                        return panel;
                }
            }

            return freePanel;
        }

        public static Control GetControlAtXY(int x, int y)
        {
            foreach (Control control in freePanel.Controls)
            {
                if (!control.IsVisible)
                    continue;

                if (control.Contains(x, y))
                    return control;
            }

            return null;
        }

        public static Control FindControlByName(string name)
        {
            foreach (Control control in freePanel.Controls)
            {
                if (control.Name == name)
                    return control;
            }

            return null;
        }

        public static void RegisterStyles(string className, params KeyValuePair<ControlState, IStyle>[] styles)
        {
            registeredStyles[className] = styles;
        }

        public static void RegisterStyles(string className, KeyValuePair<ControlState, IStyle> style)
        {
            RegisterStyles(className, new KeyValuePair<ControlState, IStyle>[1] { style });
        }

        public static KeyValuePair<ControlState, IStyle>[] GetStyles(string className)
        {
            KeyValuePair<ControlState, IStyle>[] styles;
            if (!registeredStyles.TryGetValue(className, out styles))
                return defaultStyles;

            return styles;
        }

        /// <summary>
        /// Shows the provided notification for the provided amount of time.
        /// </summary>
        public static void ShowNotification(Texture2D icon, Rectangle? iconTextureRegion, string text, Alignment alignment, float duration)
        {
            ShowNotification(new Notification()
            {
                IconTexture = icon,
                IconTextureRegion = iconTextureRegion,
                Message = text,
                Alignment = alignment,
                Duration = duration
            });
        }

        /// <summary>
        /// Shows the provided notification for the provided amount of time.
        /// </summary>
        public static void ShowNotification(Notification notification)
        {
            // Create a local reference - just easier to type and read that way
            string text = notification.Message;

            NotificationControl notifyControl = new NotificationControl();
            notifyControl.SelectedNotification = notification;
            notifyControl.MessageLabel.Text = text;
            notifyControl.Font = UIFont;
            notifyControl.MessageLabel.AutoSize = true;
            Control.FitToControls(notifyControl, notifyControl.Controls);

            if (notification.Duration > 0.0f)
            {
                MethodTask task = new MethodTask(notification.Duration, delegate()
                {
                    ClearNotification(notification);
                });
                notifyControl.Tag = task;
                game.TaskManager.Add(task);
            }

            Rectangle bounds = game.ScreenRectangle;
            bounds.Inflate(-10, -10);
            notifyControl.Bounds = AlignmentHelper.Align(notifyControl.Bounds, bounds, notification.Alignment);

            // Make sure to add the notification to the active notifications first
            lock (activeNotifications)
                activeNotifications.Add(notification);
            lock (notificationBar)
                notificationBar.Controls.Add(notifyControl);
        }

        public static void ClearNotification(Notification notification)
        {
            lock (notificationBar)
            {
                Control notificationBarControl = notificationBar.Controls.Find(control => ((NotificationControl)control).SelectedNotification == notification);
                if (notificationBarControl != null)
                {
                    notificationBarControl.IsVisible = false;
                    notificationBar.Controls.Remove(notificationBarControl);

                    // Make sure to properly kill the task if it is one.
                    if (notificationBarControl.Tag != null && notificationBarControl.Tag is MethodTask)
                    {
                        MethodTask task = (MethodTask)notificationBarControl.Tag;
                        if (!task.IsDead)
                            task.Kill();
                    }
                }
            }

            lock (activeNotifications)
                activeNotifications.Remove(notification);
        }

        private static GameEngineBase game = null;

        private static bool isInitialized = false;

        /// <summary>
        /// The background panel that takes care of all controls that do not have a
        /// panel as their parenet.  This panel is updated first, and rendered
        /// first before any other panel or control.  This panel is also assigned
        /// the "maximized" rectangle bounds of the screen this environment resides.
        /// </summary>
        static private Panel freePanel;

        /// <summary>
        /// The ordered list of panels in this UI environment to be updated, rendered and used for input.
        /// </summary>
        static private List<Panel> panels;

        /// <summary>
        /// The panel that we will want to send all input messages to that we did not flush with
        /// input strings at the start of this frame to initialize and process from.
        /// </summary>
        static private Panel inputPanel;

        /// <summary>
        /// A list that we create each update, so that when we get to the drawing stage, we're able to
        /// only do it on what's actually on the screen (only the visible panels), and in the proper order from bottom to top.
        /// </summary>
        static private List<Panel> visiblePanels;

        private static BitmapFont uiFont;

        private static KeyValuePair<ControlState, IStyle>[] defaultStyles;
        private static Dictionary<string, KeyValuePair<ControlState, IStyle>[]> registeredStyles;

        private static List<Notification> activeNotifications;

        private static ControlBar notificationBar;
        private static Panel notificationPanel;

        private static Cursor cursor;
    }
}
