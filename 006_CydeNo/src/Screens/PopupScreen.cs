using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Yggdrasil;
using Yggdrasil.Core;
using Yggdrasil.UI;
using CydeNo.Core;
using CydeNo.Utilities;
using Lust;
using Wrath;

namespace CydeNo.Screens
{
    /// <summary>
    /// A simple popup screen that can be given any text and used to prompt the player
    /// with a yes/no dialog. This class is largely meant to be a starter class for the user
    /// to make whatever popups he can think up.
    /// </summary>
    public sealed class PopupScreen : PanelScreen<GameEngine>
    {
        private Label messageLabel;
        private Label acceptButton;
        private Label cancelButton;
        private int selectedControlIndex;
        private string message;
        private string[] buttonTexts;
        private Texture2D highlightTexture;

        #region Screen Implementation

        /// <summary>
        /// Gets a value indicating whether this <see cref="PopupScreen"/> is a popup screen.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this screen is a popup; otherwise, <c>false</c>.
        /// </value>
        public override bool IsPopup
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets the callback that is called when the user makes a choice. The value is true if the user has
        /// accepted or false if the user has declined.
        /// </summary>
        /// <value>
        /// A callback of type <see cref="Action{Boolean}"/> called when the user makes a choice.
        /// </value>
        public Action<bool> Callback { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PopupScreen"/> class.
        /// </summary>
        /// <param name="message">The message to show the user.</param>
        /// <param name="buttonTexts">The texts of the buttons.</param>
        /// <param name="callback">The callback to call when the user makes a choice.</param>
        public PopupScreen(string message, string[] buttonTexts, Action<bool> callback)
        {
            this.message = message;
            this.buttonTexts = buttonTexts;
            Callback = callback;
            if (this.buttonTexts == null) this.buttonTexts = new string[] { "OK", "Cancel" };
        }

        #endregion

        #region Logic

        /// <summary>
        /// There are at most two buttons, so up and down both just toggle between index 0 and 1.
        /// Without a cancel button the index stays 0.
        /// </summary>
        private void MoveSelectionUp()
        {
            if (this.cancelButton == null) return;
            if (this.selectedControlIndex == 0)
            {
                this.selectedControlIndex = 1;
                return;
            }
            this.selectedControlIndex = 0;
        }

        private void MoveSelectionDown()
        {
            if (this.cancelButton == null) return;
            if (this.selectedControlIndex == 0)
            {
                this.selectedControlIndex = 1;
                return;
            }
            this.selectedControlIndex = 0;
        }

        #endregion

        #region Content/Input Handling

        /// <summary>
        /// Loads the content of the screen.
        /// </summary>
        public override void LoadContent()
        {
            // The same "Textures/ui" texture is used for the Grid9 panel style (region 0,0,33,33)
            // and for the two selection arrows drawn in Draw.
            var font = this.Content.Load<BitmapFont>(@"Fonts/PortLligatSlab");
            highlightTexture = this.Content.Load<Texture2D>(@"Textures/ui");

            // Build the popup
            var panelWidth = (int)(this.Engine.InnerSafeArea.Width * 0.33f);
            // The panel takes a third of the inner safe area on each axis, truncated to whole
            // pixels. For example, 1200x720 gives 396x237.
            var panelHeight = (int)(this.Engine.InnerSafeArea.Height * 0.33f);
            this.Panel.Size = new Point(panelWidth, panelHeight);
            FlatStyle.ApplyStyles(this.Panel, new TextureStyle
            {
                StyleTexture = this.Content.Load<Texture2D>(@"Textures/ui"),
                StyleDrawingMode = TextureStyleDrawingMode.Grid9,
                StyleTextureRegion = new Rectangle(0, 0, 33, 33),
            });
            this.messageLabel = new Label();
            var messagePadding = 3;
            messageLabel.Font = font;
            messageLabel.Position = new Point(messagePadding, messagePadding);
            // The message fills the panel apart from one button row and four paddings: 3 above the
            // text, 6 between the text and the buttons, and 3 below. For example, 237 - 30 - 12 =
            // 195 for a line height of 30.
            messageLabel.Size = new Point(panelWidth - (2 * messagePadding), panelHeight - font.CharacterSet.LineHeight - (4 * messagePadding));
            messageLabel.Text = this.message;
            messageLabel.TextFormatFlags = TextFormatFlags.Center;
            this.Panel.Controls.Add(messageLabel);

            this.acceptButton = new Label();
            this.acceptButton.Font = font;
            this.acceptButton.Position = new Point(messageLabel.X, messageLabel.Y + messageLabel.Height + (2 * messagePadding));
            // The two buttons share the width left after four paddings: 3 at the left, 6 between
            // them and 3 at the right. For example, (396 - 12) / 2 = 192 each.
            this.acceptButton.Size = new Point((panelWidth - (4 * messagePadding)) / 2, font.CharacterSet.LineHeight);
            // A non-null buttonTexts must hold at least one entry, because index 0 is read
            // unconditionally here.
            this.acceptButton.Text = buttonTexts[0];
            this.acceptButton.TextFormatFlags = TextFormatFlags.Center;
            // The callback runs before the screen is removed, so it sees the popup still on the
            // manager.
            this.acceptButton.Clicked = (control, button, x, y) =>
            {
                // Call the callbacks
                if (this.Callback != null) this.Callback(true);

                // Remove this screen
                this.ScreenManager.RemoveScreen(this);
            };
            // Hovering with the mouse moves the keyboard/gamepad selection, so Accept and the
            // arrows follow the pointer.
            this.acceptButton.MouseEntered = (control, x, y) => this.selectedControlIndex = 0;

            this.Panel.Controls.Add(this.acceptButton);

            // Only the first two texts are used. With a single text no cancel button exists, and
            // the accept button is centred instead.
            if (buttonTexts.Length > 1)
            {
                this.cancelButton = new Label();
                this.cancelButton.Font = font;
                this.cancelButton.Position = new Point(this.acceptButton.X + this.acceptButton.Width + (2 * messagePadding), this.acceptButton.Y);
                this.cancelButton.Size = this.acceptButton.Size;
                this.cancelButton.Text = buttonTexts[1];
                this.cancelButton.TextFormatFlags = TextFormatFlags.Center;
                this.cancelButton.Clicked = (control, button, x, y) =>
                {
                    // Call the callbacks
                    if (this.Callback != null) this.Callback(false);

                    // Remove this screen
                    this.ScreenManager.RemoveScreen(this);
                };
                this.cancelButton.MouseEntered = (control, x, y) => this.selectedControlIndex = 1;
                this.Panel.Controls.Add(this.cancelButton);
            }
            else this.acceptButton.CenterHorizontally();

            // Centring must come after Panel.Size is set, because it uses the panel's final size.
            this.Panel.CenterHorizontally(this.Engine.InnerSafeArea);
            this.Panel.CenterVertically(this.Engine.InnerSafeArea);

            base.LoadContent();
        }

        /// <summary>
        /// Handles input for the render screen.
        /// </summary>
        public override void HandleInput(float delta)
        {
            // The buttons sit side by side, so left and right drive the same toggle as up and
            // down.
            if(this.Engine.Keybindings.IsActionReleased(PlayerAction.MoveLeft, PlayerIndex.One))
                    MoveSelectionUp();

            if (this.Engine.Keybindings.IsActionReleased(PlayerAction.MoveRight, PlayerIndex.One))
                    MoveSelectionDown();            

            // The index can only be 1 when cancelButton exists, because both move methods return
            // early without it. This keeps the null button from ever being clicked.
            if (this.Engine.Keybindings.IsActionReleased(PlayerAction.Accept, PlayerIndex.One))                
                (this.selectedControlIndex == 0 ? this.acceptButton : this.cancelButton).Click();

            base.HandleInput(delta);
        }

        /// <summary>
        /// Draws the popup screen.
        /// </summary>
        public override void Draw()
        {
            this.Renderer.Begin();
            // The whole screen is dimmed with black at alpha 192 of 255 before the panel is drawn
            // on top.
            this.Renderer.DrawFilledRectangle(0, 0, this.Engine.ScreenWidth, this.Engine.ScreenHeight, Color.FromNonPremultiplied(0, 0, 0, 192));
            this.Renderer.End();

            base.Draw();

            // The arrows are drawn after base.Draw so they appear above the buttons.
            var control = this.selectedControlIndex == 0 ? this.acceptButton : this.cancelButton;
            var bounds = control.GlobalBounds;
            var width = control.Font.MeasureWidth(control.Text);
            this.Renderer.Begin();
            // The 32x32 arrows flank the measured text around the button centre and are lifted by
            // 16 to centre them vertically. For example, a centre x of 200 and a text width of 80
            // put the left arrow at 128 and the right arrow at 240.
            var x = bounds.Center.X - (width / 2) - 32;
            var y = bounds.Center.Y - 16;
            this.Renderer.DrawTexture(highlightTexture, new Vector2(x, y), new Rectangle(96, 96, 32, 32), Color.White);
            x = bounds.Center.X + (width / 2);
            y = bounds.Center.Y - 16;
            this.Renderer.DrawTexture(highlightTexture, new Vector2(x, y), new Rectangle(64, 96, 32, 32), Color.White);
            this.Renderer.End();
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Displays a simple alert popup screen.
        /// </summary>
        /// <param name="engine">
        /// The engine to draw the popup on.
        /// </param>
        /// <param name="message">
        /// The alert message to show.
        /// </param>
        /// <param name="callback">
        /// A callback to invoke when the alert has been dismissed. This is optional.
        /// </param>
        /// <param name="buttonText">
        /// The text of the OK button. This default to "OK" and is optional.
        /// </param>
        public static void Alert(GameEngine engine, string message, Action callback = null, string buttonText = "OK")
        {
            // A null callback stays null so nothing is invoked. Otherwise the bool result is
            // discarded, because an alert has only one outcome.
            engine.ScreenManager.AddScreen(new PopupScreen(message, new string[] { buttonText }, 
                callback == null ? (Action<bool>) null : (result) => callback()));
        }

        /// <summary>
        /// Displays a simple prompt popup screen.
        /// </summary>
        /// <param name="engine">
        /// The engine to draw the popup on.
        /// </param>
        /// <param name="message">
        /// The prompt message to show.
        /// </param>
        /// <param name="callback">
        /// A callback to invoke with the result of the prompt.
        /// </param>
        /// <param name="okButtonText">
        /// The text of the OK button. This defaults to "OK" and is optional.
        /// </param>
        /// <param name="cancelButtonText">
        /// The text of the Cancel button. This defaults to "Cancel" and is optional.
        /// </param>
        public static void Prompt(GameEngine engine, string message, Action<bool> callback, string okButtonText = "OK", string cancelButtonText = "Cancel")
        {
            // The OK button reports true and the Cancel button reports false to the callback.
            engine.ScreenManager.AddScreen(new PopupScreen(message, new string[] { okButtonText, cancelButtonText }, callback));
        }

        #endregion
    }
}
