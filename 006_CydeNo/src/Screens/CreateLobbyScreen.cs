/*
 * Builds a menu screen where the player enters a username, port and optional server password, then
 * hosts a local lobby and moves on to the lobby screen. LoadContent creates eight controls in
 * itemsPanel in a fixed order, and each interactive control's Tag equals its index there.
 * selectedControlIndex points into that list: MoveSelectionUp/Down change it from keyboard or pad
 * input, mouse-over changes it, and HandleInput and Draw read it. Accepting the form validates
 * input in OnAcceptClicked, sets up Engine.CurrentLobby and replaces this screen, while Back
 * returns to the title screen. Draw paints the background and then two 32-pixel markers around the
 * selected control's text.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeNo.Core;
using CydeNo.Data;
using CydeNo.Properties;
using CydeNo.Utilities;
using Wrath;
using Yggdrasil.UI;
using Yggdrasil.Utilities;

namespace CydeNo.Screens
{
    /// <summary>
    /// All controls are built in LoadContent, so the navigation, input and drawing methods rely on
    /// it having run first.
    /// </summary>
    public sealed class CreateLobbyScreen : PanelScreen<GameEngine>
    {
        #region Fields

        /// <summary>
        /// Holds the form in this order: username label (0), username box (1), port label (2), port
        /// box (3), password label (4), password box (5), Create Party (6), Back (7). HandleInput,
        /// Draw and the navigation methods index it directly.
        /// </summary>
        private Panel itemsPanel;

        private Label usernameLabel;
        private Label portLabel;
        private Label serverPasswordLabel;

        private TextBox usernameTextBox;
        private TextBox portTextBox;
        private TextBox serverPasswordTextBox;

        private Button acceptButton;
        private Button cancelButton;

        /// <summary>
        /// Index into itemsPanel.Controls of the highlighted control. It starts at 1 so the
        /// username box is selected first. Mouse-over copies each control's Tag into it, so a Tag
        /// that differs from the control's list position would highlight and click the wrong
        /// control.
        /// </summary>
        private int selectedControlIndex = 1;

        private Texture2D backgroundTexture;
        private Texture2D highlightTexture;

        #endregion

        #region Properties

        public override bool IsPopup
        {
            get { return false; }
        }

        #endregion

        public CreateLobbyScreen()
        {

        }

        #region Methods

        /// <summary>
        /// Steps the selection backwards with wrap-around, skipping null and disabled controls and
        /// those whose Clicked is null, which here are the labels, since their Clicked is never
        /// assigned. From index 1 it checks the label at 0, wraps to 7 and stops on Back. If
        /// nothing qualifies, the loop ends back on the starting index.
        /// </summary>
        private void MoveSelectionUp()
        {
            int lastIndex = selectedControlIndex;
            do
            {
                selectedControlIndex--;
                if (selectedControlIndex < 0)
                {
                    selectedControlIndex = itemsPanel.Controls.Count - 1;
                }

                if (itemsPanel.Controls[selectedControlIndex] != null && 
                    itemsPanel.Controls[selectedControlIndex].IsEnabled)
                {
                    if (itemsPanel.Controls[selectedControlIndex].Clicked != null)
                    {
                        break;
                    }

                    // Reached only for a text box with no Clicked handler, because a box with a
                    // handler has already ended the loop through the break above.
                    if (itemsPanel.Controls[selectedControlIndex] is TextBox)
                    {
                        return;
                    }
                }
            }
            while (selectedControlIndex != lastIndex);
        }

        /// <summary>
        /// Mirrors MoveSelectionUp going forward: from 7 it wraps to 0, skips the label there and
        /// stops on the username box at 1.
        /// </summary>
        private void MoveSelectionDown()
        {
            int lastIndex = selectedControlIndex;
            do
            {
                selectedControlIndex++;
                if (selectedControlIndex >= itemsPanel.Controls.Count)
                {
                    selectedControlIndex = 0;
                }

                if (itemsPanel.Controls[selectedControlIndex] != null && 
                    itemsPanel.Controls[selectedControlIndex].IsEnabled)
                {
                    if (itemsPanel.Controls[selectedControlIndex].Clicked != null)
                    {
                        break;
                    }

                    if (itemsPanel.Controls[selectedControlIndex] is TextBox)
                    {
                        return;
                    }
                }
            }
            while (selectedControlIndex != lastIndex);
        }

        #endregion

        #region Events

        /// <summary>
        /// Validates the form, then creates the lobby, stores the port, loads the lobby map and
        /// swaps to LobbyScreen. Each failed check shows an alert and returns before any state is
        /// changed.
        /// </summary>
        private void OnAcceptClicked(Control control, MouseButton button, int x, int y)
        {
            if (String.IsNullOrWhiteSpace(usernameTextBox.Text))
            {
                PopupScreen.Alert(Engine, "You must enter a username before you can continue.", null, "OK");
                return;
            }

            bool success = true;
            // Only digit strings pass, so signs, spaces and decimal points are rejected before any
            // parsing is tried.
            if (String.IsNullOrWhiteSpace(portTextBox.Text) || !System.Text.RegularExpressions.Regex.IsMatch(portTextBox.Text, "^\\d+$"))
            {
                success = false;
            }
            else
            {
                // A digit string can still fail to parse when it is too long for an int. For
                // example, "99999999999" throws OverflowException, and the catch turns that into a
                // failed check. Every value up to 65535 passes, including 0.
                try
                {
                    int port = Int32.Parse(portTextBox.Text);

                    if (port > 65535)
                    {
                        success = false;
                    }
                }
                catch (Exception) { success = false; }
            }
            
            if (success == false)
            {
                PopupScreen.Alert(Engine, "You must enter a valid, numeric port number.", null, "OK");
                return;
            }

            // The port is parsed a second time here. This line is reached only after the checks
            // above have succeeded.
            Engine.CurrentLobby = new LocalLobby(Engine, Int32.Parse(portTextBox.Text), usernameTextBox.Text, serverPasswordTextBox.Text);

            // The port is saved only after validation and lobby creation, so a rejected value
            // never replaces the stored default that LoadContent puts back into the port box.
            Settings.Default.CreatePort = portTextBox.Text;
            Settings.Default.Save();

            Engine.CurrentLobby.GameType = GameTypes.Deathmatch;
            Engine.CurrentLobby.MapId = "arena_map1";

            // The map is assigned while holding the lobby object's monitor, so any other code that
            // locks the same lobby cannot run during the assignment. "Data/lobby" is loaded
            // whatever MapId was set just above.
            lock (Engine.CurrentLobby)
            {
                Engine.CurrentLobby.Map = Engine.Content.Load<GameMap>("Data/lobby");
            }

            // A host registers its own local client as a player before the lobby screen is shown.
            if (Engine.CurrentLobby.IsHost)
            {
                Engine.CurrentLobby.AddPlayer(Engine.CurrentLobby.LocalClient, true);
            }

            // The next screen is added before this one is removed, and the Back handler uses the
            // same order.
            ScreenManager.AddScreen(new LobbyScreen());
            ScreenManager.RemoveScreen(this);
        }

        private void OnCancelClicked(Control control, MouseButton button, int x, int y)
        {
            ScreenManager.AddScreen(new TitleScreen());
            ScreenManager.RemoveScreen(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Lays out the form from top to bottom inside Engine.InnerSafeArea, placing each control
        /// from the one above it, then adds the input hints at the bottom. base.LoadContent runs
        /// last, after every control exists.
        /// </summary>
        public override void LoadContent()
        {
            Panel.Bounds = Engine.InnerSafeArea;

            backgroundTexture = Content.Load<Texture2D>("Textures/title_background");
            highlightTexture = Content.Load<Texture2D>("Textures/ui");

            var itemFont = Content.Load<Lust.BitmapFont>("Fonts/PortLligatSlab_ExtraLarge");
            var labelFont = Content.Load<Lust.BitmapFont>("Fonts/PortLligatSlab");
            Lust.TextFormatFlags labelFlags = Lust.TextFormatFlags.Left | Lust.TextFormatFlags.Top;

            int padding = 3;
            // controlWidth leaves 3 pixels of padding on each side, and controlHeight is one line
            // of the large font.
            int controlWidth = Panel.Width - 2 * padding;
            int controlHeight = itemFont.CharacterSet.LineHeight;

            itemsPanel = new Panel();
            itemsPanel.Size = new Point(controlWidth, Engine.InnerSafeArea.Height);

            #region Styles

            var normalStyle = new FlatStyle
            {
                BackgroundColor = Color.Transparent,
                TextColor = Color.White
            };

            var focusedStyle = new FlatStyle
            {
                BackgroundColor = Color.Transparent,
                TextColor = Color.Gray
            };

            var disabledStyle = new FlatStyle
            {
                BackgroundColor = Color.Transparent,
                TextColor = Color.Gray
            };

            // Selected and Active use gray text, the same as Disabled, while Hover keeps the
            // normal white.
            var controlStyles = new[]
            {
                new KeyValuePair<ControlState, IStyle>(ControlState.Normal, normalStyle),
                new KeyValuePair<ControlState, IStyle>(ControlState.Selected, focusedStyle),
                new KeyValuePair<ControlState, IStyle>(ControlState.Active, focusedStyle),
                new KeyValuePair<ControlState, IStyle>(ControlState.Hover, normalStyle),
                new KeyValuePair<ControlState, IStyle>(ControlState.Disabled, disabledStyle)
            };

            #endregion

            #region Username Controls

            usernameLabel = new Label();
            usernameLabel.Font = labelFont;
            usernameLabel.Text = "Username";
            usernameLabel.Position = new Point(padding, padding);
            usernameLabel.Size = new Point(controlWidth, labelFont.CharacterSet.LineHeight);
            usernameLabel.TextFormatFlags = labelFlags;
            FlatStyle.ApplyStyles(usernameLabel, controlStyles);
            itemsPanel.Controls.Add(usernameLabel);

            usernameTextBox = new TextBox();
            usernameTextBox.Font = itemFont;
            usernameTextBox.Hint = "Username";
            // This box is offset by the label font's Base rather than its full height, so it sits
            // closer to its label than the port and password boxes, which start at their label's
            // bottom edge.
            usernameTextBox.Position = new Point(padding, usernameLabel.Position.Y + labelFont.CharacterSet.Base);
            usernameTextBox.Size = new Point(controlWidth, controlHeight);
            usernameTextBox.TextFormatFlags = labelFlags;
            usernameTextBox.Text = Engine.Profile.Name;
            // Must equal this control's index in itemsPanel.Controls, because MouseEntered copies
            // it into selectedControlIndex.
            usernameTextBox.Tag = 1;
            usernameTextBox.MouseEntered = (control, x, y) => selectedControlIndex = (int)control.Tag;
            // A mouse click, or Accept through HandleInput while the box is selected, gives the
            // box focus.
            usernameTextBox.Clicked = (control, button, x, y) => control.Focus();
            FlatStyle.ApplyStyles(usernameTextBox, controlStyles);
            itemsPanel.Controls.Add(usernameTextBox);
            #endregion

            #region Port Controls

            portLabel = new Label();
            portLabel.Font = labelFont;
            portLabel.Text = "Port";
            // Half a line of the large font separates each label from the box above it.
            portLabel.Position = new Point(padding, usernameTextBox.Y + usernameTextBox.Height + controlHeight / 2);
            portLabel.Size = new Point(controlWidth, labelFont.CharacterSet.LineHeight);
            portLabel.TextFormatFlags = labelFlags;
            FlatStyle.ApplyStyles(portLabel, controlStyles);
            itemsPanel.Controls.Add(portLabel);

            portTextBox = new TextBox();
            portTextBox.Font = itemFont;
            portTextBox.Hint = "Port";
            // Prefilled with the port that OnAcceptClicked last saved.
            portTextBox.Text = Settings.Default.CreatePort;
            portTextBox.Position = new Point(padding, portLabel.Y + portLabel.Height);
            portTextBox.Size = new Point(controlWidth, controlHeight);
            portTextBox.TextFormatFlags = labelFlags;
            portTextBox.Tag = 3;
            portTextBox.MouseEntered = (control, x, y) => selectedControlIndex = (int)control.Tag;
            portTextBox.Clicked = (control, button, x, y) => control.Focus();
            FlatStyle.ApplyStyles(portTextBox, controlStyles);
            itemsPanel.Controls.Add(portTextBox);
            #endregion

            #region Server Password Controls

            serverPasswordLabel = new Label();
            serverPasswordLabel.Font = labelFont;
            serverPasswordLabel.Text = "Server Password";
            serverPasswordLabel.Position = new Point(padding, portTextBox.Y + portTextBox.Height + controlHeight / 2);
            serverPasswordLabel.Size = new Point(controlWidth, labelFont.CharacterSet.LineHeight);
            serverPasswordLabel.TextFormatFlags = labelFlags;
            FlatStyle.ApplyStyles(serverPasswordLabel, controlStyles);
            itemsPanel.Controls.Add(serverPasswordLabel);

            serverPasswordTextBox = new TextBox();
            serverPasswordTextBox.Font = itemFont;
            serverPasswordTextBox.Hint = "Server Password";
            serverPasswordTextBox.PasswordCharacter = '*';
            serverPasswordTextBox.Position = new Point(padding, serverPasswordLabel.Y + serverPasswordLabel.Height);
            serverPasswordTextBox.Size = new Point(controlWidth, controlHeight);
            serverPasswordTextBox.TextFormatFlags = labelFlags;
            serverPasswordTextBox.Tag = 5;
            serverPasswordTextBox.MouseEntered = (control, x, y) => selectedControlIndex = (int)control.Tag;
            serverPasswordTextBox.Clicked = (control, button, x, y) => control.Focus();
            FlatStyle.ApplyStyles(serverPasswordTextBox, controlStyles);
            itemsPanel.Controls.Add(serverPasswordTextBox);
            #endregion

            #region Navigation

            acceptButton = new Button();
            acceptButton.Font = itemFont;
            acceptButton.Text = "Create Party";
            acceptButton.Size = new Point(controlWidth, controlHeight);
            acceptButton.TextFormatFlags = labelFlags;
            acceptButton.Clicked = OnAcceptClicked;
            acceptButton.Tag = 6;
            acceptButton.MouseEntered = (control, x, y) => selectedControlIndex = (int)control.Tag;
            FlatStyle.ApplyStyles(acceptButton, controlStyles);
            // Placed below the password box, then pushed down one extra line so the buttons stand
            // apart from the fields.
            acceptButton.PlaceBelow(serverPasswordTextBox);
            acceptButton.Y += itemFont.CharacterSet.LineHeight;
            itemsPanel.Controls.Add(acceptButton);

            cancelButton = new Button();
            cancelButton.Font = itemFont;
            cancelButton.Text = "Back";
            // Back sits directly under Create Party with a 3-pixel gap.
            cancelButton.Position = new Point(padding, acceptButton.Y + acceptButton.Height + padding);
            cancelButton.Size = new Point(controlWidth, controlHeight);
            cancelButton.TextFormatFlags = labelFlags;
            cancelButton.Clicked = OnCancelClicked;
            cancelButton.Tag = 7;
            cancelButton.MouseEntered = (control, x, y) => selectedControlIndex = (int)control.Tag;
            FlatStyle.ApplyStyles(cancelButton, controlStyles);
            itemsPanel.Controls.Add(cancelButton);
            #endregion

            Panel.Controls.Add(itemsPanel);
            itemsPanel.RightAlign().TopAlign();

            #region Bottom Options
            var keyboardAtlas = Content.Load<TextureAtlas>("Data/pc_keys");
            var controllerAtlas = Content.Load<TextureAtlas>("Data/xbox_buttons");

            // Shows the cancel binding, Esc on keyboard or B on controller. It starts in the
            // keyboard-and-mouse mapping, and Refresh is called after the mapping is set.
            var cancelActionLabel = new MappedActionLabel<InputDeviceGroup>
            {
                Name = "cancelActionLabel",
                Text = "Cancel",
                Font = Content.Load<Lust.BitmapFont>("Fonts/PortLligatSlab"),
                TextIsOnRight = true,
                IconSize = 32
            };
            Panel.Controls.Add(cancelActionLabel);
            CydeNo.Utilities.Helper.SetActionMaps(Engine, cancelActionLabel, "Esc", keyboardAtlas, "B", controllerAtlas);
            cancelActionLabel.CurrentMapping = InputDeviceGroup.KeyboardAndMouse;
            cancelActionLabel.Refresh();
            cancelActionLabel.RightAlign().BottomAlign();

            var selectActionLabel = new MappedActionLabel<InputDeviceGroup>
            {
                Name = "selectActionLabel",
                Text = "Select",
                Font = Content.Load<Lust.BitmapFont>("Fonts/PortLligatSlab"),
                TextIsOnRight = true,
                IconSize = 32
            };
            Panel.Controls.Add(selectActionLabel);
            CydeNo.Utilities.Helper.SetActionMaps(Engine, selectActionLabel, "Enter", keyboardAtlas, "A", controllerAtlas);
            selectActionLabel.CurrentMapping = InputDeviceGroup.KeyboardAndMouse;
            selectActionLabel.Refresh();
            // The cancel label must already be aligned here, because this label is placed 10
            // pixels to its left.
            selectActionLabel.BottomAlign().PlaceLeftOf(cancelActionLabel, 10);
            #endregion

            base.LoadContent();
        }

        /// <summary>
        /// Acts on released actions, so holding a key moves or activates only once. Up and down are
        /// checked separately, so releasing both in the same frame applies both moves.
        /// </summary>
        public override void HandleInput(float delta)
        {
            if (Engine.Keybindings.IsActionReleased(PlayerAction.MoveUp))
            {
                MoveSelectionUp();
            }

            if (Engine.Keybindings.IsActionReleased(PlayerAction.MoveDown))
            {
                MoveSelectionDown();
            }

            if (Engine.Keybindings.IsActionReleased(PlayerAction.Accept))
            {
                // Clicks whichever control is selected: a text box takes focus, Create Party runs
                // OnAcceptClicked and Back runs OnCancelClicked.
                itemsPanel.Controls[selectedControlIndex].Click();
            }

            base.HandleInput(delta);
        }

        public override void Draw()
        {
            // The background is drawn in its own batch before the markers, and base.Draw runs
            // after both.
            Renderer.Begin();
            Renderer.DrawTexture(backgroundTexture, Vector2.Zero, Color.White);
            Renderer.End();

            var control = itemsPanel.Controls[selectedControlIndex];
            var bounds = control.GlobalBounds;
            float textWidth = 0.0f;

            if (control is TextBox)
            {
                // For a blank text box the hint is measured instead, since the hint is what the
                // box shows.
                textWidth = control.Font.MeasureWidth(String.IsNullOrWhiteSpace(control.Text) ? (control as TextBox).Hint : control.Text);
            }
            else
            {
                textWidth = control.Font.MeasureWidth(control.Text);
            }

            Renderer.Begin();

            // The left marker is a 32-pixel cell that ends textWidth pixels before the control's
            // right edge. For example, Right 600 and textWidth 200 give x = 368. It is centred
            // vertically by subtracting 16 from the centre.
            float x = bounds.Right - textWidth - 32;
            int y = bounds.Center.Y - 32 / 2;
            // The source rectangles pick 32x32 cells from the ui texture: (96,96) for the left
            // marker and (64,96) for the right one.
            Renderer.DrawTexture(highlightTexture, new Vector2(x, y), new Rectangle(96, 96, 32, 32), Color.White);

            // The right marker starts exactly at the control's right edge.
            x = bounds.Right;
            y = bounds.Center.Y - 32 / 2;
            Renderer.DrawTexture(highlightTexture, new Vector2(x, y), new Rectangle(64, 96, 32, 32), Color.White);

            Renderer.End();

            base.Draw();
        }

        #endregion
    }
}
