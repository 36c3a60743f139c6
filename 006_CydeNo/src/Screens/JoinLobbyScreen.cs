/*
 * Builds a join-lobby form whose username, host, port and password fields and two buttons sit in
 * one panel, driven by keyboard, gamepad or mouse. Accepting validates the fields and pings the
 * host. It then creates a remote lobby, saves host and port to settings, and starts the network
 * connect with the engine's WaitingForInformation flag raised. Update then polls that shared
 * engine state each frame: a lobby that turns null cancels the attempt, a cleared flag swaps every
 * screen for the lobby screen, and five accumulated delta units without either cancels with a
 * popup.
 */
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeNo.Core;
using CydeNo.Data;
using CydeNo.Utilities;
using Sloth;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using Wrath;
using Yggdrasil.Core;
using Yggdrasil.UI;
using Yggdrasil.Utilities;
using CydeNo.Properties;

namespace CydeNo.Screens
{
   public sealed class JoinLobbyScreen : PanelScreen<CydeNo.Core.GameEngine>
   {
      #region Members
      /// <summary>
      /// True from a successful Accept until CancelConnect or Back; Update only watches the lobby
      /// and the flag while this is set.
      /// </summary>
      private bool joining;
      private Panel itemsPanel;
      /// <summary>
      /// An index into itemsPanel.Controls, starting at 1, the username box, which is the second
      /// control added. Each selectable control's Tag equals its position in that list, so
      /// MouseEntered handlers can write the Tag straight into this field; adding or reordering
      /// controls must keep the Tags in step.
      /// </summary>
      private int selectedControlIndex = 1;
      private Label usernameLabel;
      private Label hostLabel;
      private Label portLabel;
      private Label serverPasswordLabel;
      private TextBox usernameTextBox;
      private TextBox hostTextBox;
      private TextBox portTextBox;
      private TextBox serverPasswordTextBox;
      private Button acceptButton;
      private Button cancelButton;
      private Texture2D backgroundTexture;
      private Texture2D highlightTexture;
      /// <summary>
      /// Kept so CancelConnect can remove the "Joining lobby..." popup it opened.
      /// </summary>
      private PopupScreen connectingPopup;
      #endregion
      
      #region Public Members
      public override bool IsPopup
      {
         get { return false; }
      }
      #endregion

      #region Constructor
      public JoinLobbyScreen()
      {
      }
      #endregion

      #region Member Methods
      /// <summary>
      /// Steps backward through itemsPanel.Controls, wrapping from 0 to the last index. It stops on
      /// the first non-null enabled control that has a Clicked handler or is a TextBox, so the
      /// labels, which get no handler here, are skipped. From index 3 (host box), index 2 is the
      /// host label and fails, and index 1, the username box, is chosen.
      /// </summary>
      private void MoveSelectionUp()
      {
         int currentIndex = selectedControlIndex;

         // If nothing else qualifies, the loop ends after one full lap back at the starting index
         // instead of spinning forever.
         do
         {
            selectedControlIndex--;

            if (selectedControlIndex < 0)
               selectedControlIndex = itemsPanel.Controls.Count - 1;

            if (
               itemsPanel.Controls[selectedControlIndex] != null &&
               itemsPanel.Controls[selectedControlIndex].IsEnabled
            )
            {
               if (itemsPanel.Controls[selectedControlIndex].Clicked != null)
                  break;
               else if (itemsPanel.Controls[selectedControlIndex] is TextBox)
                  break;
            }
         } while (selectedControlIndex != currentIndex);
      }

      /// <summary>
      /// Mirrors MoveSelectionUp going forward, wrapping from the last index to 0. While a join
      /// runs, the text boxes and Join are disabled, so from Back (9) the search passes 0 through 8
      /// and lands on 9 again.
      /// </summary>
      private void MoveSelectionDown()
      {
         int currentIndex = selectedControlIndex;

         do
         {
            selectedControlIndex++;

            if (selectedControlIndex >= itemsPanel.Controls.Count)
               selectedControlIndex = 0;
            
            if (
               itemsPanel.Controls[selectedControlIndex] != null &&
               itemsPanel.Controls[selectedControlIndex].IsEnabled
            )
            {
               if (itemsPanel.Controls[selectedControlIndex].Clicked != null)
                  break;
               else if (itemsPanel.Controls[selectedControlIndex] is TextBox)
                  break;
            }
         } while (selectedControlIndex != currentIndex);
      }

      /// <summary>
      /// Runs its checks in order and returns at the first failure with an "Okay" popup: blank
      /// username, blank host, then a ping that does not succeed or throws. Only after these does
      /// it open the connecting popup and check the port.
      /// </summary>
      private void OnAcceptClicked(Control control, MouseButton button, int x, int y)
      {
         if (string.IsNullOrWhiteSpace(usernameTextBox.Text))
         {
            ScreenManager.AddScreen(new PopupScreen("You must enter a username before you can continue.", new string[] { "Okay" }, null));
            return;
         }
         else if (string.IsNullOrWhiteSpace(hostTextBox.Text))
         {
            ScreenManager.AddScreen(new PopupScreen("You must enter host name before you can continue.", new string[] { "Okay" }, null));
            return;
         }

         try
         {
            // Ping.Send blocks the calling thread until a reply or its timeout, so no frame
            // updates until it returns; a host name that cannot be resolved surfaces as the
            // PingException caught below.
            var netCheck = new System.Net.NetworkInformation.Ping().Send(hostTextBox.Text);

            if (netCheck.Status != IPStatus.Success)
            {
               ScreenManager.AddScreen(new PopupScreen(string.Format("Could not contact the host that you entered. ({0})", netCheck.Status), new string[] { "Okay" }, null));
               return;
            }
         }
         catch (PingException pex)
         {
            ScreenManager.AddScreen(new PopupScreen(string.Format("Could not contact the host that you entered. ({0})", pex.Message), new string[] { "Okay" }, null));
            return;
         }

         // The popup's Cancel button routes to CancelConnect, which also removes this popup and
         // re-enables the form.
         this.connectingPopup = new PopupScreen("Joining lobby...", new string[] { "Cancel" }, (bool arg) =>
         {
            this.CancelConnect();
         });

         this.ScreenManager.AddScreen(this.connectingPopup);

         var successful = true;

         // The port must be all digits and at most 65535. "70000" fails the range test, and
         // "99999999999" matches the pattern but overflows int.Parse, where the catch turns it
         // into a failure. "0" is accepted.
         if (string.IsNullOrWhiteSpace(portTextBox.Text) || !Regex.IsMatch(portTextBox.Text, @"^\d+$"))
            successful = false;
         else
         {
            try
            {
               var Port = int.Parse(portTextBox.Text);

               if (Port > 65535)
                  successful = false;
            }
            catch (Exception)
            {
               successful = false;
            }
         }

         if (!successful)
         {
            ScreenManager.AddScreen(new PopupScreen("You must enter a valid, numeric port number", new string[] { "Okay" }, null));
            return;
         }

         // From here Update starts watching the connection and its timeout counter runs.
         joining = true;

         // The lobby is built from the current field values; this port parse cannot fail because
         // the check above passed. Game type, map id and the locally loaded map are all set before
         // Connect is called.
         Engine.CurrentLobby = new RemoteLobby(this.Engine, new ClientSettings("lsba", this.hostTextBox.Text, int.Parse(this.portTextBox.Text), this.serverPasswordTextBox.Text, this.usernameTextBox.Text));
         Engine.CurrentLobby.GameType = GameTypes.Deathmatch;
         Engine.CurrentLobby.MapId = "arena_map1";

         // The map is assigned under a lock on the lobby object, which serializes it with any
         // other code locking the same lobby.
         lock (Engine.CurrentLobby)
            Engine.CurrentLobby.Map = Engine.Content.Load<GameMap>(@"Data/lobby");

         // Host and port are saved as typed before the connect has succeeded; LoadContent reads
         // them back to prefill the fields next time.
         Properties.Settings.Default.JoinHost = hostTextBox.Text;
         Properties.Settings.Default.JoinPort = portTextBox.Text;
         Properties.Settings.Default.Save();

         // The flag is raised before Connect so Update does not treat the join as complete until
         // the flag is cleared elsewhere.
         Engine.WaitingForInformation = true;
         ((RemoteLobby)Engine.CurrentLobby).NetClient.Connect(Engine);

         // The fields and Join stay disabled for the attempt; CancelConnect is the only place that
         // re-enables them.
         hostTextBox.IsEnabled = portTextBox.IsEnabled = usernameTextBox.IsEnabled = serverPasswordTextBox.IsEnabled = acceptButton.IsEnabled = false;
      }

      /// <summary>
      /// Works whether or not a join is in flight. It leaves any current lobby, clears both flags,
      /// then replaces the whole screen stack with a new title screen.
      /// </summary>
      private void OnCancelClicked(Control control, MouseButton button, int x, int y)
      {
         if (Engine.CurrentLobby != null)
            Engine.CurrentLobby.LeaveLobby();

         joining = false;
         Engine.WaitingForInformation = false;

         ScreenManager.Clear();
         ScreenManager.AddScreen(new TitleScreen());
      }

      /// <summary>
      /// Lays the form out top to bottom, with each control's Y taken from the one above it. Labels
      /// are sized to the normal font's line height, and inputs and buttons to the title font's.
      /// Gaps of half a title line separate each label from the input above it.
      /// </summary>
      public override void LoadContent()
      {
         Panel.Bounds = Engine.InnerSafeArea;
         backgroundTexture = Content.Load<Texture2D>(@"Textures/title_background");
         highlightTexture = Content.Load<Texture2D>(@"Textures/ui");

         BitmapFont titleFont = Content.Load<BitmapFont>(@"Fonts/PortLligatSlab_ExtraLarge");
         BitmapFont normalFont = Content.Load<BitmapFont>(@"Fonts/PortLligatSlab");
         TextFormatFlags textFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;

         // Width leaves one Margin on each side of the panel, so a 400-wide panel gives 394.
         int Margin = 3;
         int Width = Panel.Width - 2 * Margin;
         int controlHeight = titleFont.CharacterSet.LineHeight;

         itemsPanel = new Panel();
         itemsPanel.Size = new Point(Width, Engine.InnerSafeArea.Height);

         FlatStyle defaultStyle = new FlatStyle
         {
            BackgroundColor = Color.Transparent,
            TextColor = Color.White,
         };

         FlatStyle highlightedStyle = new FlatStyle
         {
            BackgroundColor = Color.Transparent,
            TextColor = Color.Gray,
         };

         FlatStyle disabledStyle = new FlatStyle
         {
            BackgroundColor = Color.Transparent,
            TextColor = Color.Gray,
         };

         // Hover and Selected share the gray style, and Disabled is also gray, so a disabled field
         // draws like a highlighted one; Normal and Active are white.
         var flatStyles = new KeyValuePair<ControlState, IStyle>[] 
         { 
            new KeyValuePair<ControlState, IStyle>(ControlState.Normal, defaultStyle), 
            new KeyValuePair<ControlState, IStyle>(ControlState.Hover, highlightedStyle),
            new KeyValuePair<ControlState, IStyle>(ControlState.Selected, highlightedStyle), 
            new KeyValuePair<ControlState, IStyle>(ControlState.Active, defaultStyle),
            new KeyValuePair<ControlState, IStyle>(ControlState.Disabled, disabledStyle)
         };

         usernameLabel = new Label();
         usernameLabel.Font = normalFont;
         usernameLabel.Text = "Username";
         usernameLabel.Position = new Point(Margin, Margin);
         usernameLabel.Size = new Point(Width, normalFont.CharacterSet.LineHeight);
         usernameLabel.TextFormatFlags = textFormatFlags;
         FlatStyle.ApplyStyles(usernameLabel, flatStyles);
         itemsPanel.Controls.Add(usernameLabel);

         usernameTextBox = new TextBox();
         usernameTextBox.Font = titleFont;
         usernameTextBox.Hint = "Username";
         usernameTextBox.Text = Engine.Profile.Name;
         usernameTextBox.Position = new Point(Margin, usernameLabel.Position.Y + normalFont.CharacterSet.Base);
         usernameTextBox.Size = new Point(Width, controlHeight);
         usernameTextBox.TextFormatFlags = textFormatFlags;
         // This box is index 1, after the username label at 0. MouseEntered copies the Tag into
         // selectedControlIndex, and Click on a text box only focuses it.
         usernameTextBox.Tag = 1;
         usernameTextBox.MouseEntered = (control, x, y) => { selectedControlIndex = (int)control.Tag; };
         usernameTextBox.Clicked = (control, button, x, y) => { control.Focus(); };
         FlatStyle.ApplyStyles(usernameTextBox, flatStyles);
         itemsPanel.Controls.Add(usernameTextBox);

         hostLabel = new Label();
         hostLabel.Font = normalFont;
         hostLabel.Text = "Host";
         hostLabel.Position = new Point(Margin, usernameTextBox.Y + usernameTextBox.Height + controlHeight/2);
         hostLabel.Size = new Point(Width, normalFont.CharacterSet.LineHeight);
         hostLabel.TextFormatFlags = textFormatFlags;
         FlatStyle.ApplyStyles(hostLabel, flatStyles);
         itemsPanel.Controls.Add(hostLabel);

         hostTextBox = new TextBox();
         hostTextBox.Font = titleFont;
         hostTextBox.Hint = "Host";
         hostTextBox.Text = Properties.Settings.Default.JoinHost;
         hostTextBox.Position = new Point(Margin, hostLabel.Y + hostLabel.Height + Margin);
         hostTextBox.Size = new Point(Width, controlHeight);
         hostTextBox.TextFormatFlags = textFormatFlags;
         // 3 matches this box's position after the username label, the username box and the host
         // label.
         hostTextBox.Tag = 3;
         hostTextBox.MouseEntered = (control, x, y) => { selectedControlIndex = (int)control.Tag; };
         hostTextBox.Clicked = (control, button, x, y) => { control.Focus(); };
         FlatStyle.ApplyStyles(hostTextBox, flatStyles);
         itemsPanel.Controls.Add(hostTextBox);

         portLabel = new Label();
         portLabel.Font = normalFont;
         portLabel.Text = "Port";
         portLabel.Position = new Point(Margin, hostTextBox.Y + hostTextBox.Height + controlHeight/2);
         portLabel.Size = new Point(Width, normalFont.CharacterSet.LineHeight);
         portLabel.TextFormatFlags = textFormatFlags;
         FlatStyle.ApplyStyles(portLabel, flatStyles);
         itemsPanel.Controls.Add(portLabel);

         portTextBox = new TextBox();
         portTextBox.Font = titleFont;
         portTextBox.Hint = "Port";
         portTextBox.Text = Properties.Settings.Default.JoinPort;
         portTextBox.Position = new Point(Margin, portLabel.Y + portLabel.Height);
         portTextBox.Size = new Point(Width, controlHeight);
         portTextBox.TextFormatFlags = textFormatFlags;
         portTextBox.Tag = 5;
         portTextBox.MouseEntered = (control, x, y) => { selectedControlIndex = (int)control.Tag; };
         portTextBox.Clicked = (control, button, x, y) => { control.Focus(); };
         FlatStyle.ApplyStyles(portTextBox, flatStyles);
         itemsPanel.Controls.Add(portTextBox);

         serverPasswordLabel = new Label();
         serverPasswordLabel.Font = normalFont;
         serverPasswordLabel.Text = "Server Password";
         serverPasswordLabel.Position = new Point(Margin, portTextBox.Y + portTextBox.Height + controlHeight / 2);
         serverPasswordLabel.Size = new Point(Width, normalFont.CharacterSet.LineHeight);
         serverPasswordLabel.TextFormatFlags = textFormatFlags;
         FlatStyle.ApplyStyles(serverPasswordLabel, flatStyles);
         itemsPanel.Controls.Add(serverPasswordLabel);

         serverPasswordTextBox = new TextBox();
         serverPasswordTextBox.Font = titleFont;
         serverPasswordTextBox.Hint = "Server Password";
         serverPasswordTextBox.PasswordCharacter = '*';
         serverPasswordTextBox.Position = new Point(Margin, serverPasswordLabel.Y + serverPasswordLabel.Height);
         serverPasswordTextBox.Size = new Point(Width, controlHeight);
         serverPasswordTextBox.TextFormatFlags = textFormatFlags;
         serverPasswordTextBox.Tag = 7;
         serverPasswordTextBox.MouseEntered = (control, x, y) => { selectedControlIndex = (int)control.Tag; };
         serverPasswordTextBox.Clicked = (control, button, x, y) => { control.Focus(); };
         FlatStyle.ApplyStyles(serverPasswordTextBox, flatStyles);
         itemsPanel.Controls.Add(serverPasswordTextBox);

         acceptButton = new Button();
         acceptButton.Font = titleFont;
         acceptButton.Text = "Join Party";
         acceptButton.Size = new Point(Width, controlHeight);
         acceptButton.TextFormatFlags = textFormatFlags;
         acceptButton.Clicked = OnAcceptClicked;
         // Join is index 8 and Back index 9. Their Clicked handlers are what let keyboard
         // selection stop on them.
         acceptButton.Tag = 8;
         acceptButton.MouseEntered = (control, x, y) => { selectedControlIndex = (int)control.Tag; };
         FlatStyle.ApplyStyles(acceptButton, flatStyles);
         // PlaceBelow puts the button under the password box, then it is pushed down one more
         // title-font line to separate the buttons from the fields.
         acceptButton.PlaceBelow(serverPasswordTextBox, 0);
         acceptButton.Y += titleFont.CharacterSet.LineHeight;
         itemsPanel.Controls.Add(acceptButton);

         cancelButton = new Button();
         cancelButton.Font = titleFont;
         cancelButton.Text = "Back";
         cancelButton.Position = new Point(Margin, acceptButton.Y + acceptButton.Height + Margin);
         cancelButton.Size = new Point(Width, controlHeight);
         cancelButton.TextFormatFlags = textFormatFlags;
         cancelButton.Clicked = OnCancelClicked;
         cancelButton.Tag = 9;
         cancelButton.MouseEntered = (control, x, y) => { selectedControlIndex = (int)control.Tag; };
         FlatStyle.ApplyStyles(cancelButton, flatStyles);
         itemsPanel.Controls.Add(cancelButton);

         // The items panel joins the screen panel before aligning, so RightAlign and TopAlign
         // place it within that parent.
         Panel.Controls.Add(itemsPanel);
         itemsPanel.RightAlign();
         itemsPanel.TopAlign();

         MappedActionLabel<InputDeviceGroup> cancelActionLabel = null, selectActionLabel = null;

         var keyTextures = Content.Load<TextureAtlas>(@"Data/pc_keys");
         var buttonTextures = Content.Load<TextureAtlas>(@"Data/xbox_buttons");

         Panel.Controls.Add(cancelActionLabel = new MappedActionLabel<InputDeviceGroup>()
         {
            Name = "cancelActionLabel",
            Text = "Cancel",
            Font = Content.Load<BitmapFont>(@"Fonts/PortLligatSlab"),
            TextIsOnRight = true,
            IconSize = 32
         });

         // Each action label shows the key and pad button for its action. Mapping starts on
         // keyboard-and-mouse, and Refresh applies it.
         CydeNo.Utilities.Helper.SetActionMaps(Engine, cancelActionLabel, "Esc", keyTextures, "B", buttonTextures);
         cancelActionLabel.CurrentMapping = InputDeviceGroup.KeyboardAndMouse;
         cancelActionLabel.Refresh();
         cancelActionLabel.RightAlign().BottomAlign();

         Panel.Controls.Add(selectActionLabel = new MappedActionLabel<InputDeviceGroup>()
         {
            Name = "selectActionLabel",
            Text = "Select",
            Font = Content.Load<BitmapFont>(@"Fonts/PortLligatSlab"),
            TextIsOnRight = true,
            IconSize = 32
         });

         CydeNo.Utilities.Helper.SetActionMaps(Engine, selectActionLabel, "Enter", keyTextures, "A", buttonTextures);
         selectActionLabel.CurrentMapping = InputDeviceGroup.KeyboardAndMouse;
         selectActionLabel.Refresh();
         // Select sits left of Cancel with a gap of 10, and both are on the bottom edge.
         selectActionLabel.BottomAlign().PlaceLeftOf(cancelActionLabel, 10);

         // The base load runs last, once every control is in the panel.
         base.LoadContent();
      }

      /// <summary>
      /// Up and Down move the selection, and Accept clicks the selected control: on a text box that
      /// focuses it, and on Join it runs OnAcceptClicked.
      /// </summary>
      public override void HandleInput(float delta)
      {
         if (Engine.Keybindings.IsActionReleased(PlayerAction.MoveUp, PlayerIndex.One, true))
            MoveSelectionUp();

         if (Engine.Keybindings.IsActionReleased(PlayerAction.MoveDown, PlayerIndex.One, true))
            MoveSelectionDown();

         if (Engine.Keybindings.IsActionReleased(PlayerAction.Accept, PlayerIndex.One, true))
            itemsPanel.Controls[selectedControlIndex].Click();

         base.HandleInput(delta);
      }
      #endregion
      #region Update/Draw

      /// <summary>
      /// Accumulates Update deltas while joining and is reset only in CancelConnect.
      /// </summary>
      private float timeOutCount = 0;

      /// <summary>
      /// Undoes a join attempt without leaving the screen. It resets the timeout, clears both
      /// flags, removes the connecting popup if one was shown, and re-enables the fields and Join.
      /// The popup's Cancel button calls it, and so does Update on a refused join and on timeout.
      /// </summary>
      private void CancelConnect()
      {
         timeOutCount = 0;

         joining = false;
         Engine.WaitingForInformation = false;

         if (connectingPopup != null)
            ScreenManager.RemoveScreen(connectingPopup);

         hostTextBox.IsEnabled = portTextBox.IsEnabled = usernameTextBox.IsEnabled = serverPasswordTextBox.IsEnabled = acceptButton.IsEnabled = true;
      }

      /// <summary>
      /// Order matters here: a null lobby cancels first, which clears joining, so the later checks
      /// are skipped for that frame.
      /// </summary>
      public override void Update(float delta, bool isCovered)
      {
         if (joining && Engine.CurrentLobby == null) // The host refused the join; its message is showing.
            CancelConnect();

         // Clearing WaitingForInformation elsewhere marks the join as complete. All screens are
         // cleared, the flag is raised again and the lobby screen is added.
         if (joining && !Engine.WaitingForInformation)
         {
            ScreenManager.Clear();
            Engine.WaitingForInformation = true;
            ScreenManager.AddScreen(new LobbyScreen());
         }

         if (joining)
         {
            timeOutCount += delta;

            // With deltas of 0.016 the limit is reached after about 313 frames, and the cancel
            // then adds a failure popup.
            if (timeOutCount >= 5)
            {
               CancelConnect();
               ScreenManager.AddScreen(new PopupScreen("Unable to connect to the specified host.", new string[] { "Okay" }, null));
            }
         }

         base.Update(delta, isCovered);
      }
      
      /// <summary>
      /// Draws the background, then two 32-by-32 regions of the highlight texture beside the
      /// selected control's text, and finally the controls through base.Draw.
      /// </summary>
      public override void Draw()
      {
         Renderer.Begin(0, 0);
         Renderer.DrawTexture(backgroundTexture, Vector2.Zero, Color.White);
         Renderer.End();

         var currentControl = itemsPanel.Controls[selectedControlIndex];
         var bounds = currentControl.GlobalBounds;
         float length = 0;

         // For a text box with blank text, the hint's width is measured instead.
         if (currentControl is TextBox)
            length = currentControl.Font.MeasureWidth(string.IsNullOrWhiteSpace(currentControl.Text) ? (currentControl as TextBox).Hint : currentControl.Text);
         else
            length = currentControl.Font.MeasureWidth(currentControl.Text);

         Renderer.Begin(0, 0);
         // The left marker sits one text width plus its own 32 in from the bounds' right edge, and
         // the right marker starts at that edge. Both are centred vertically by subtracting half
         // their height of 32. With Right at 500 and a text width of 120, they land at x 348 and
         // 500.
         float x = bounds.Right - length - 32, y = bounds.Center.Y - 16;
         Renderer.DrawTexture(highlightTexture, new Vector2(x, y), new Rectangle(96, 96, 32, 32), Color.White);
         x = bounds.Right;
         y = bounds.Center.Y - 16;
         Renderer.DrawTexture(highlightTexture, new Vector2(x, y), new Rectangle(64, 96, 32, 32), Color.White);
         Renderer.End();

         base.Draw();
      }
      #endregion
   }
}
