/*
 * Builds a main menu of six text entries stacked in a panel. The player moves the selection with
 * the up and down actions or by hovering the mouse, and activates it with the accept action or a
 * click. LoadContent fills selectableControls and sets each label's Tag to its array index, so the
 * hover handlers and the keyboard navigation share one selectedControlIndex, which Draw reads to
 * frame the chosen entry with two highlight glyphs. The party entries replace this screen with a
 * lobby screen, while profile and options stack a new screen on top of it. LoadContent must run
 * before HandleInput or Draw, because both index the array it creates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Yggdrasil;
using Yggdrasil.Core;
using Yggdrasil.UI;
using CydeNo.Core;
using CydeNo.Utilities;
using Yggdrasil.Utilities;
using Lust;
using Wrath;

namespace CydeNo.Screens
{
    /// <summary>
    /// A screen that shows a title screen to the player
    /// that allows him to select from the available game modes
    /// or exit the game.
    /// </summary>
    public sealed class TitleScreen : PanelScreen<GameEngine>
    {
        /// <summary>
        /// Index into selectableControls of the highlighted entry. It starts at 0, so "Create
        /// Party" is selected when the screen opens, and mouse hover, the up/down actions and Draw
        /// all read or write it.
        /// </summary>
        private int selectedControlIndex;
        /// <summary>
        /// Holds the six menu labels in display order. Its length sets the wrap-around range for
        /// keyboard navigation.
        /// </summary>
        private Control[] selectableControls;
        private Texture2D backgroundTexture;
        /// <summary>
        /// Atlas texture from which Draw cuts the two 32x32 selection markers.
        /// </summary>
        private Texture2D highlightTexture;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TitleScreen"/> class.
        /// </summary>
        public TitleScreen()
        {
        }        

        #endregion

        #region Logic

        /// <summary>
        /// Removes only this title screen from the manager, which leaves any screen pushed just
        /// before it in place.
        /// </summary>
        private void RemoveScreen()
        {
            ScreenManager.RemoveScreen(this);
        }

        /// <summary>
        /// Steps the selection backwards with wrap-around until it lands on an entry that exists,
        /// is enabled and has a Clicked handler. Example: from index 0 it goes to 5 ("Exit Game").
        /// If no entry qualifies, the loop stops once it comes back to originalIndex, so the
        /// selection ends where it started.
        /// </summary>
        private void MoveSelectionUp()
        {
            var originalIndex = this.selectedControlIndex;
            
            do
            {
                this.selectedControlIndex--;
                // Wrapping below zero jumps to the last entry, so pressing up on the first item
                // reaches the bottom of the menu.
                if (this.selectedControlIndex < 0)
                {
                    this.selectedControlIndex = this.selectableControls.Length - 1;
                }
                // Entries that are null, disabled or without a handler are skipped, so Accept
                // never lands on an entry that can't act.
                if (this.selectableControls[this.selectedControlIndex] != null
                    && this.selectableControls[this.selectedControlIndex].IsEnabled
                    && this.selectableControls[this.selectedControlIndex].Clicked != null)
                {
                    break;
                }
            } while (this.selectedControlIndex != originalIndex);
        }

        /// <summary>
        /// Same search as MoveSelectionUp, but forwards. From index 5 it wraps to 0.
        /// </summary>
        private void MoveSelectionDown()
        {
            var originalIndex = this.selectedControlIndex;

            do
            {
                this.selectedControlIndex++;
                if (this.selectedControlIndex >= this.selectableControls.Length)
                {
                    this.selectedControlIndex = 0;
                }
                if (this.selectableControls[this.selectedControlIndex] != null
                    && this.selectableControls[this.selectedControlIndex].IsEnabled
                    && this.selectableControls[this.selectedControlIndex].Clicked != null)
                {
                    break;
                }
            } while (this.selectedControlIndex != originalIndex);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Pushes the lobby screen before removing the title screen, so the manager is never left
        /// without a screen in between.
        /// </summary>
        private void OnCreateParty()
        {
            this.ScreenManager.AddScreen(new CreateLobbyScreen());
            RemoveScreen();
        }

        private void OnJoinParty()
        {
            this.ScreenManager.AddScreen(new JoinLobbyScreen());
            RemoveScreen();
        }

        /// <summary>
        /// Leaves the title screen in place under the profile screen. While covered, Update returns
        /// early, and the title menu is used again once the profile screen closes.
        /// </summary>
        private void OnProfile()
        {
            this.ScreenManager.AddScreen(new ProfileScreen());
        }

        private void OnOptions()
        {
            this.ScreenManager.AddScreen(new OptionsScreen());
        }

        /// <summary>
        /// The credits screen is built from the two font asset paths and the credits text. It needs
        /// no reference back to this menu.
        /// </summary>
        private void OnCredits()
        {
            CreditsScreen.Show(this.Engine,
                @"Fonts/PortLligatSlab_ExtraLarge",
                @"Fonts/PortLligatSlab",
                CydeNo.Core.Constants.Credits);
        }

        private void OnExitGame()
        {
            this.Engine.Exit();
        }

        #endregion

        #region Content/Input Handling

        /// <summary>
        /// Sets the panel to fill the engine's inner safe area, then adds the six menu labels, the
        /// "Select" input hint and the version label. base.LoadContent runs last, after every
        /// control has been added.
        /// </summary>
        public override void LoadContent()
        {
            this.backgroundTexture = Content.Load<Texture2D>(@"Textures/title_background");
            this.highlightTexture = Content.Load<Texture2D>(@"Textures/ui");

            var titleFont = Content.Load<BitmapFont>(@"Fonts/PortLligatSlab_ExtraLarge");
            var padding = 0;
            // One line of the large font sets each entry's height. With padding 0,
            // controlTopOffset equals that height, so entries stack with no gap. Example: a line
            // height of 48 puts the entries at y 0, 48, 96, 144, 192 and 240.
            var controlHeight = titleFont.CharacterSet.LineHeight;
            var controlTopOffset = controlHeight + (padding * 2);

            Engine.ClearColor = Color.Black;

            this.Panel.Bounds = Engine.InnerSafeArea;
            this.Panel.Font = titleFont;

            int offset;
            Label label = null;
            offset = 0;
            var controlIndex = 0;
            // The array holds exactly six entries, and each block below fills the slot given by
            // controlIndex before incrementing it.
            this.selectableControls = new Label[6];
            this.Panel.Controls.Add(this.selectableControls[controlIndex] = label = new Label
            {
                Name = "createPartyLabel",
                Position = new Point(padding, offset + padding),
                Size = new Point(300, controlHeight),
                Text = "Create Party",
                Font = titleFont,
                TextFormatFlags = TextFormatFlags.MiddleLeft,
                Tag = controlIndex++,
                Clicked = (control, button, x, y) => OnCreateParty(),
                MouseEntered = (control, x, y) => this.selectedControlIndex = (int) control.Tag,
            });
            label.RightAlign();
            
            offset += controlTopOffset;
            this.Panel.Controls.Add(this.selectableControls[controlIndex] = label = new Label
            {
                Name = "joinPartyLabel",
                Position = new Point(padding, offset + padding),
                Size = new Point(300, controlHeight),
                Text = "Join Party",
                Font = titleFont,
                TextFormatFlags = TextFormatFlags.MiddleLeft,
                Tag = controlIndex++,
                Clicked = (control, button, x, y) => OnJoinParty(),
                MouseEntered = (control, x, y) => this.selectedControlIndex = (int) control.Tag,
            });
            label.RightAlign();
            
            offset += controlTopOffset;
            this.Panel.Controls.Add(this.selectableControls[controlIndex] = label = new Label
            {
                Name = "profileLabel",
                Position = new Point(padding, offset + padding),
                Size = new Point(300, controlHeight),
                Text = "Profile",
                Font = titleFont,
                TextFormatFlags = TextFormatFlags.MiddleLeft,
                Tag = controlIndex++,
                Clicked = (control, button, x, y) => OnProfile(),
                MouseEntered = (control, x, y) => this.selectedControlIndex = (int)control.Tag,
            });
            label.RightAlign();

            offset += controlTopOffset;
            this.Panel.Controls.Add(this.selectableControls[controlIndex] = label = new Label
            {
                Name = "optionsLabel",
                Position = new Point(padding, offset + padding),
                Size = new Point(300, controlHeight),
                Text = "Options",
                Font = titleFont,
                TextFormatFlags = TextFormatFlags.MiddleLeft,
                Tag = controlIndex++,
                Clicked = (control, button, x, y) => OnOptions(),
                MouseEntered = (control, x, y) => this.selectedControlIndex = (int)control.Tag,
            });
            label.RightAlign();

            offset += controlTopOffset;
            this.Panel.Controls.Add(this.selectableControls[controlIndex] = label = new Label
            {
                Name = "creditsLabel",
                Position = new Point(padding, offset + padding),
                Size = new Point(300, controlHeight),
                Text = @"Credits",
                Font = titleFont,
                TextFormatFlags = TextFormatFlags.MiddleLeft,
                Tag = controlIndex++,
                Clicked = (control, button, x, y) => OnCredits(),
                MouseEntered = (control, x, y) => this.selectedControlIndex = (int)control.Tag,                
            });
            label.RightAlign();            

            offset += controlTopOffset;
            this.Panel.Controls.Add(this.selectableControls[controlIndex] = label = new Label()
            {
                Name = "exitLabel",
                Position = new Point(padding, offset + padding),
                Size = new Point(300, controlHeight),
                Text = "Exit Game",
                Font = titleFont,
                TextFormatFlags = TextFormatFlags.MiddleLeft,
                Tag = controlIndex++,
                Clicked = (control, button, x, y) => OnExitGame(),
                MouseEntered = (control, x, y) => this.selectedControlIndex = (int)control.Tag,
            });
            label.RightAlign();

            // The two atlases supply the key and button icons that the "Select" hint shows for
            // each input device.
            var pcKeysTextureAtlas = Content.Load<TextureAtlas>(@"Data/pc_keys");
            var xboxButtonsTextureAtlas = Content.Load<TextureAtlas>(@"Data/xbox_buttons");
            MappedActionLabel<InputDeviceGroup> selectActionLabel = null;
            this.Panel.Controls.Add(selectActionLabel = new MappedActionLabel<InputDeviceGroup>
                                          {
                                              Name = "selectActionLabel",
                                              Text = @"Select",
                                              Font = Content.Load<BitmapFont>(@"Fonts/PortLligatSlab"),
                                              TextIsOnRight = true,
                                              IconSize = 32,
                                          });

            // Maps the hint to the Enter key icon for the PC and the A button icon for the Xbox
            // controller.
            CydeNo.Utilities.Helper.SetActionMaps(this.Engine, selectActionLabel,
                                 @"Enter",
                                 pcKeysTextureAtlas,
                                 @"A",
                                 xboxButtonsTextureAtlas);

            // Starts the hint on the keyboard-and-mouse icon, and Refresh applies that choice
            // before the label is aligned.
            selectActionLabel.CurrentMapping = InputDeviceGroup.KeyboardAndMouse;
            selectActionLabel.Refresh();
            selectActionLabel.RightAlign().BottomAlign();
            
            offset += controlTopOffset;
            Label versionLabel = null;
            this.Panel.Controls.Add(versionLabel = new Label
                                                   {
                                                       Font = Content.Load<BitmapFont>(@"Fonts/PortLligatSlab_Small"),
                                                       AutoSize = true,
                                                       Text = CydeNo.Core.GameEngine.VersionKey,                                          
                                                   });
            versionLabel.LeftAlign().BottomAlign();

            
            base.LoadContent();
        }

        /// <summary>
        /// Handles input for the render screen.
        /// </summary>
        public override void HandleInput(float delta)
        {
            // The moves are handled before Accept, so if a move and Accept are both released in
            // the same frame, the newly selected entry is the one that gets clicked.
            if (this.Engine.Keybindings.IsActionReleased(PlayerAction.MoveUp, PlayerIndex.One))
                MoveSelectionUp();

            if (this.Engine.Keybindings.IsActionReleased(PlayerAction.MoveDown, PlayerIndex.One))
                MoveSelectionDown();
            
            // Invokes the selected label's Clicked handler, the same path a mouse click takes.
            if (this.Engine.Keybindings.IsActionReleased(PlayerAction.Accept, PlayerIndex.One))
                this.selectableControls[this.selectedControlIndex].Click();

            base.HandleInput(delta);
        }

        public override void Update(float delta, bool isCovered)
        {
            // While another screen covers this one, the base update is skipped entirely.
            if (isCovered)
            {
                return;
            }

            base.Update(delta, isCovered);
        }

        /// <summary>
        /// Draws the render screen.
        /// </summary>
        public override void Draw()
        {
            // The background is drawn at the origin in its own batch, before base.Draw renders the
            // panel on top of it.
            this.Renderer.Begin();
            this.Renderer.DrawTexture(this.backgroundTexture, Vector2.Zero, Color.White);
            this.Renderer.End();

            base.Draw();
            
            var control = this.selectableControls[this.selectedControlIndex];
            var bounds = control.GlobalBounds;
            var width = control.Font.MeasureWidth(control.Text);
            this.Renderer.Begin();
            // The left marker is placed 32 pixels before a span that is as wide as the text and
            // ends at the label's right edge. Subtracting 16 from the center Y centres the
            // 32-pixel glyph vertically. Example: Right 900 and text width 200 give x = 668, so
            // the marker covers 668 to 700.
            var x = bounds.Right - width - 32;
            var y = bounds.Center.Y - 16;
            this.Renderer.DrawTexture(this.highlightTexture, new Vector2(x, y), new Rectangle(96, 96, 32, 32), Color.White);
            // The right marker starts exactly at the label's right edge and uses a different
            // region of the same texture.
            x = bounds.Right;
            y = bounds.Center.Y - 16;
            this.Renderer.DrawTexture(this.highlightTexture, new Vector2(x, y), new Rectangle(64, 96, 32, 32), Color.White);
            this.Renderer.End();

        }

        #endregion
    }
}
