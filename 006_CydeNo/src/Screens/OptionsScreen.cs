/*
 * Lets the player turn music and sound effects on or off and set their levels, then either save
 * the choices or leave without saving. LoadContent builds one column of caption and scroller rows,
 * seeded from the saved settings, followed by Accept and Cancel entries, and records the six
 * selectable controls in selectableControls in the same order as their Tag values.
 * selectedControlIndex is the shared cursor: actions in HandleInput move it with wrap-around,
 * mouse hover sets it through each control's Tag, and Draw places two highlight icons around the
 * control it names. Accept copies the scroller values into the settings, applies them to the audio
 * manager as volume fractions, saves and removes the screen; Cancel removes it without touching
 * the settings. LoadContent must run before HandleInput or Draw, since both index into
 * selectableControls.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Yggdrasil.UI;
using Wrath;
using CydeNo.Core;
using CydeNo.Utilities;
using Yggdrasil.Utilities;
using Yggdrasil.Core;
using Pride;
using Lust;
using CydeNo.UI;

namespace CydeNo.Screens
{
    public sealed class OptionsScreen : PanelScreen<GameEngine>
    {
        #region Fields
        /// <summary>
        /// Captions are display-only; acceptLabel and backLabel are the only labels that can be
        /// selected and clicked.
        /// </summary>
        private Label enableMusicLabel, enableSoundEffectsLabel, musicLevelLabel, soundEffectsLevelLabel,
                      acceptLabel, backLabel;
        /// <summary>
        /// Each offers the two items false and true, so Index 0 means off and Index 1 means on.
        /// </summary>
        private ArrayScroller<bool> enableMusicScroller, enableSoundEffectsScroller;
        /// <summary>
        /// Range 0 to 100, read as a percentage and divided by 100 when applied as a volume.
        /// </summary>
        private NumericScroller musicLevelScroller, soundEffectsLevelScroller;
        
        /// <summary>
        /// Navigation order for the cursor; each entry's position must equal its Tag, because mouse
        /// hover writes the Tag straight into selectedControlIndex.
        /// </summary>
        private Control[] selectableControls;
        /// <summary>
        /// Index into selectableControls of the highlighted control; it starts at 0, the music
        /// toggle.
        /// </summary>
        private int selectedControlIndex;

        private MappedActionLabel<InputDeviceGroup> selectActionLabel, cancelActionLabel;

        /// <summary>
        /// The background is drawn at the origin; highlightTexture supplies the two 32x32 highlight
        /// icons.
        /// </summary>
        private Texture2D backgroundTexture, highlightTexture;
        #endregion

        #region Constructors
        public OptionsScreen()
        {
        }
        #endregion

        #region Methods
        #region Navigation

                
        /// <summary>
        /// Steps backwards, wrapping from 0 to the last entry, until it reaches a non-null enabled
        /// control; if a full lap finds none, the loop ends back on the starting index. Example
        /// with six entries at index 0: it moves to 5, and to 4 if 5 is disabled.
        /// </summary>
        private void MoveSelectionUp()
        {
            Int32 initial = this.selectedControlIndex;
            do
            {
                this.selectedControlIndex--;
                if (this.selectedControlIndex < 0)
                {
                    this.selectedControlIndex = this.selectableControls.Length - 1;
                }
                if (this.selectableControls[this.selectedControlIndex] != null && this.selectableControls[this.selectedControlIndex].IsEnabled)
                {
                    break;
                }
            } while(this.selectedControlIndex != initial);
        }

        /// <summary>
        /// Mirror of MoveSelectionUp that wraps from the last entry to 0; with six enabled entries,
        /// index 5 moves to 0.
        /// </summary>
        private void MoveSelectionDown()
        {
            Int32 initial = this.selectedControlIndex;
            do
            {
                this.selectedControlIndex++;
                if (this.selectedControlIndex >= this.selectableControls.Length)
                {
                    this.selectedControlIndex = 0;
                }
                if (this.selectableControls[this.selectedControlIndex] != null && this.selectableControls[this.selectedControlIndex].IsEnabled)
                {
                    break;
                }
            } while(this.selectedControlIndex != initial);
        }
        #endregion

        public override void LoadContent()
        {
            base.LoadContent();
            this.backgroundTexture = this.Content.Load<Texture2D>("Textures/title_background");
            this.highlightTexture = this.Content.Load<Texture2D>("Textures/ui");
            var titleFont = this.Content.Load<BitmapFont>("Fonts/PortLligatSlab_ExtraLarge");
            var optionFont = this.Content.Load<BitmapFont>("Fonts/PortLligatSlab");
            this.Panel.Font = titleFont;
            
            // Every row below takes the panel's full width, so centred text lines up in one column
            // within the engine's inner safe area.
            this.Panel.Bounds = this.Engine.InnerSafeArea;
            
            // All ten controls are created and added up front so the layout code below can
            // position each one relative to the previous one.
            this.Panel.Controls.Add(this.enableMusicLabel = new Label());
            this.Panel.Controls.Add(this.enableMusicScroller = new ArrayScroller<Boolean>());
            this.Panel.Controls.Add(this.musicLevelLabel = new Label());
            this.Panel.Controls.Add(this.musicLevelScroller = new NumericScroller());

            this.Panel.Controls.Add(this.enableSoundEffectsLabel = new Label());
            this.Panel.Controls.Add(this.enableSoundEffectsScroller = new ArrayScroller<Boolean>());
            this.Panel.Controls.Add(this.soundEffectsLevelLabel = new Label());
            this.Panel.Controls.Add(this.soundEffectsLevelScroller = new NumericScroller());

            this.Panel.Controls.Add(this.acceptLabel = new Label());
            this.Panel.Controls.Add(this.backLabel = new Label());

            // Tracks the last placed control; each row is placed below it and then replaces it,
            // which builds the column top to bottom.
            var currentControl = (Control)null;
            
            this.enableMusicLabel.Font = optionFont;
            this.enableMusicLabel.Text = "Music";
            this.enableMusicLabel.Width = this.Panel.Width;
            this.enableMusicLabel.Height = optionFont.CharacterSet.LineHeight;
            this.enableMusicLabel.TextFormatFlags = TextFormatFlags.Center | TextFormatFlags.VerticalCenter;
            // The first caption gets no PlaceBelow call; every later row is positioned from it
            // down.
            currentControl = this.enableMusicLabel;
                        
            this.enableMusicScroller.Width = this.Panel.Width;
            this.enableMusicScroller.Height = titleFont.CharacterSet.LineHeight;
            this.enableMusicScroller.TextFormatFlags = TextFormatFlags.Center | TextFormatFlags.VerticalCenter;
            // Tag 0 matches this scroller's position in selectableControls, so hovering it moves
            // the cursor here.
            this.enableMusicScroller.Tag = 0;
            this.enableMusicScroller.MouseEntered = delegate(Control control, Int32 x, Int32 y)
            {
                this.selectedControlIndex = (Int32)control.Tag;
            };
            // Index 1 selects true, so a saved MusicEnabled of true shows "Enabled".
            this.enableMusicScroller.Items = new Boolean[] { false, true };
            this.enableMusicScroller.Index = Properties.Settings.Default.MusicEnabled ? 1 : 0;
            this.enableMusicScroller.Format = delegate(Boolean value)
            {
                return value ? "Enabled" : "Disabled";
            };
            this.enableMusicScroller.ButtonsAreVisible = false;
            // Refresh comes after Items, Index and Format are set, so the displayed text is built
            // from the final values.
            this.enableMusicScroller.Refresh();
            this.enableMusicScroller.PlaceBelow(currentControl);
            currentControl = this.enableMusicScroller;


            this.musicLevelLabel.Font = optionFont;
            this.musicLevelLabel.Text = "Music Level";
            this.musicLevelLabel.Width = this.Panel.Width;
            this.musicLevelLabel.Height = optionFont.CharacterSet.LineHeight;
            this.musicLevelLabel.TextFormatFlags = TextFormatFlags.Center | TextFormatFlags.VerticalCenter;
            // Half a line height of space separates each option group, while each scroller sits
            // directly under its caption with no gap argument.
            this.musicLevelLabel.PlaceBelow(currentControl, optionFont.CharacterSet.LineHeight / 2);
            currentControl = this.musicLevelLabel;

            this.musicLevelScroller.Width = this.Panel.Width;
            this.musicLevelScroller.Height = titleFont.CharacterSet.LineHeight;
            this.musicLevelScroller.TextFormatFlags = TextFormatFlags.Center | TextFormatFlags.VerticalCenter;
            this.musicLevelScroller.Tag = 1;
            this.musicLevelScroller.MouseEntered = delegate(Control control, Int32 x, Int32 y)
            {
                this.selectedControlIndex = (Int32)control.Tag;
            };
            // Levels run from 0 to 100 inclusive, and the saved MusicLevel is used directly as the
            // Index, so it is stored as a whole percentage.
            this.musicLevelScroller.MinimumIndex = 0;
            this.musicLevelScroller.MaximumIndex = 100;
            this.musicLevelScroller.Index = Properties.Settings.Default.MusicLevel;
            this.musicLevelScroller.ButtonsAreVisible = false;
            this.musicLevelScroller.Refresh();
            this.musicLevelScroller.PlaceBelow(currentControl);
            currentControl = this.musicLevelScroller;
            
            
            this.enableSoundEffectsLabel.Font = optionFont;
            this.enableSoundEffectsLabel.Text = "SoundEffects";
            this.enableSoundEffectsLabel.Width = this.Panel.Width;
            this.enableSoundEffectsLabel.Height = optionFont.CharacterSet.LineHeight;
            this.enableSoundEffectsLabel.TextFormatFlags = TextFormatFlags.Center | TextFormatFlags.VerticalCenter;
            this.enableSoundEffectsLabel.PlaceBelow(currentControl, optionFont.CharacterSet.LineHeight / 2);
            currentControl = this.enableSoundEffectsLabel;

            this.enableSoundEffectsScroller.Width = this.Panel.Width;
            this.enableSoundEffectsScroller.Height = titleFont.CharacterSet.LineHeight;
            this.enableSoundEffectsScroller.TextFormatFlags = TextFormatFlags.Center | TextFormatFlags.VerticalCenter;
            this.enableSoundEffectsScroller.Tag = 2;
            this.enableSoundEffectsScroller.MouseEntered = delegate(Control control, Int32 x, Int32 y)
            {
                this.selectedControlIndex = (Int32)control.Tag;
            };
            this.enableSoundEffectsScroller.Items = new Boolean[] { false, true };
            this.enableSoundEffectsScroller.Index = Properties.Settings.Default.SoundEffectsEnabled ? 1 : 0;
            this.enableSoundEffectsScroller.Format = delegate(Boolean value)
            {
                return value ? "Enabled" : "Disabled";
            };
            this.enableSoundEffectsScroller.ButtonsAreVisible = false;
            this.enableSoundEffectsScroller.Refresh();
            this.enableSoundEffectsScroller.PlaceBelow(currentControl);
            currentControl = this.enableSoundEffectsScroller;


            this.soundEffectsLevelLabel.Font = optionFont;
            this.soundEffectsLevelLabel.Text = "Sound Effects Level";
            this.soundEffectsLevelLabel.Width = this.Panel.Width;
            this.soundEffectsLevelLabel.Height = optionFont.CharacterSet.LineHeight;
            this.soundEffectsLevelLabel.TextFormatFlags = TextFormatFlags.Center | TextFormatFlags.VerticalCenter;
            this.soundEffectsLevelLabel.PlaceBelow(currentControl, optionFont.CharacterSet.LineHeight / 2);
            currentControl = this.soundEffectsLevelLabel;

            this.soundEffectsLevelScroller.Width = this.Panel.Width;
            this.soundEffectsLevelScroller.Height = titleFont.CharacterSet.LineHeight;
            this.soundEffectsLevelScroller.TextFormatFlags = TextFormatFlags.Center | TextFormatFlags.VerticalCenter;
            this.soundEffectsLevelScroller.Tag = 3;
            this.soundEffectsLevelScroller.MouseEntered = delegate(Control control, Int32 x, Int32 y)
            {
                this.selectedControlIndex = (Int32)control.Tag;
            };
            this.soundEffectsLevelScroller.MinimumIndex = 0;
            this.soundEffectsLevelScroller.MaximumIndex = 100;
            this.soundEffectsLevelScroller.Index = Properties.Settings.Default.SoundEffectsLevel;
            this.soundEffectsLevelScroller.ButtonsAreVisible = false;
            this.soundEffectsLevelScroller.Refresh();
            this.soundEffectsLevelScroller.PlaceBelow(currentControl);
            currentControl = this.soundEffectsLevelScroller;
            

            // AutoSize is turned off so that the panel-wide Width and the fixed Height set next
            // determine the label's size.
            this.acceptLabel.AutoSize = false;
            this.acceptLabel.Text = "Accept";
            this.acceptLabel.Width = this.Panel.Width;
            this.acceptLabel.Height = optionFont.CharacterSet.LineHeight;
            this.acceptLabel.TextFormatFlags = TextFormatFlags.Center | TextFormatFlags.VerticalCenter;
            this.acceptLabel.Tag = 4;
            this.acceptLabel.MouseEntered = delegate(Control control, Int32 x, Int32 y)
            {
                this.selectedControlIndex = (Int32)control.Tag;
            };
            // Writes the scroller values to settings first and then derives each volume from those
            // settings.
            this.acceptLabel.Clicked = delegate(Control control, MouseButton button, Int32 x, Int32 y)
            {
                Properties.Settings.Default.MusicEnabled = this.enableMusicScroller.Value;
                Properties.Settings.Default.MusicLevel = this.musicLevelScroller.Value;
                // Division by 100f keeps the fraction; level 75 enabled gives 0.75, level 75
                // disabled gives 0, and integer division would have turned 75/100 into 0.
                this.AudioManager.MasterMusicVolume =  Properties.Settings.Default.MusicEnabled ? Properties.Settings.Default.MusicLevel / 100f : 0f;

                Properties.Settings.Default.SoundEffectsEnabled = this.enableSoundEffectsScroller.Value;
                Properties.Settings.Default.SoundEffectsLevel = this.soundEffectsLevelScroller.Value;
                this.AudioManager.MasterSoundEffectVolume =  Properties.Settings.Default.SoundEffectsEnabled ? Properties.Settings.Default.SoundEffectsLevel / 100f : 0f;
                
                // The settings are saved before the screen is removed, so the values persist once
                // the screen closes.
                Properties.Settings.Default.Save();
                this.ScreenManager.RemoveScreen(this);
            };
            // Two line heights of space set the Accept and Cancel pair apart from the option rows;
            // Cancel then sits 5 units below Accept.
            this.acceptLabel.PlaceBelow(currentControl, 2 * optionFont.CharacterSet.LineHeight);
            currentControl = this.acceptLabel;
            
            this.backLabel.AutoSize = false;
            this.backLabel.Text = "Cancel";
            this.backLabel.Width = this.Panel.Width;
            this.backLabel.Height = optionFont.CharacterSet.LineHeight;
            this.backLabel.TextFormatFlags = TextFormatFlags.Center | TextFormatFlags.VerticalCenter;
            this.backLabel.Tag = 5;
            this.backLabel.MouseEntered = delegate(Control control, Int32 x, Int32 y)
            {
                this.selectedControlIndex = (Int32)control.Tag;
            };
            // Removes the screen without writing settings or volumes, so scroller changes are
            // discarded.
            this.backLabel.Clicked = delegate(Control control, MouseButton button, Int32 x, Int32 y)
            {
                this.ScreenManager.RemoveScreen(this);
            };
            this.backLabel.PlaceBelow(currentControl, 5);
            currentControl = this.backLabel;

            // The order must match the Tags 0 to 5 set above; captions are left out, so navigation
            // never lands on them.
            this.selectableControls = new Control[] { this.enableMusicScroller, this.musicLevelScroller, this.enableSoundEffectsScroller, this.soundEffectsLevelScroller, this.acceptLabel, this.backLabel };
            #region Keybindings Labels
            var keyButtonIcons = this.Content.Load<TextureAtlas>("Data/pc_keys");
            var xboxButtonIcons = this.Content.Load<TextureAtlas>("Data/xbox_buttons");

            this.Panel.Controls.Add(this.cancelActionLabel = new MappedActionLabel<InputDeviceGroup>() { Name = "cancelActionLabel", Text = "Cancel", Font = this.Content.Load<BitmapFont>("Fonts/PortLligatSlab"), TextIsOnRight = true, IconSize = 32 });
            // Passes the keyboard key name and the controller button name, each with the icon
            // atlas it is drawn from.
            CydeNo.Utilities.Helper.SetActionMaps(this.Engine, this.cancelActionLabel, "Esc", keyButtonIcons, "B", xboxButtonIcons);
            // Both hints start out showing the keyboard-and-mouse mapping.
            this.cancelActionLabel.CurrentMapping = InputDeviceGroup.KeyboardAndMouse;
            this.cancelActionLabel.Refresh();
            // The Cancel hint is anchored to the panel's bottom-right first, because the Select
            // hint is then placed 10 units to its left.
            this.cancelActionLabel.RightAlign().BottomAlign();

            this.Panel.Controls.Add(this.selectActionLabel = new MappedActionLabel<InputDeviceGroup>() { Name = "selectActionLabel", Text = "Select", Font = this.Content.Load<BitmapFont>("Fonts/PortLligatSlab"), TextIsOnRight = true, IconSize = 32 });
            CydeNo.Utilities.Helper.SetActionMaps(this.Engine, this.selectActionLabel, "Enter", keyButtonIcons, "A", xboxButtonIcons);
            this.selectActionLabel.CurrentMapping = InputDeviceGroup.KeyboardAndMouse;
            this.selectActionLabel.Refresh();
            this.selectActionLabel.BottomAlign().PlaceLeftOf(this.cancelActionLabel, 10);
            #endregion
        }

        public override void HandleInput(Single delta)
        {
            #region Keyboard
            // Each action is tested with IsActionReleased for player one.
            if (this.Engine.Keybindings.IsActionReleased(PlayerAction.MoveUp, PlayerIndex.One, true))
            {
                this.MoveSelectionUp();
            }
            if (this.Engine.Keybindings.IsActionReleased(PlayerAction.MoveDown, PlayerIndex.One, true))
            {
                this.MoveSelectionDown();
            }
            // Accept clicks the centre of the selected control, so its Clicked handler runs just
            // as for a real mouse click, then sends a button-up to every other selectable control.
            if (this.Engine.Keybindings.IsActionReleased(PlayerAction.Accept, PlayerIndex.One, true))
            {
                var args = new MouseEventArgs(MouseButton.Left, this.selectableControls[this.selectedControlIndex].GlobalBounds.Center, 1, 0);
                this.selectableControls[this.selectedControlIndex].Click(args.Button, args.Position);
                for (int x = 0; x < this.selectableControls.Length; x++)
                {
                    if (x != this.selectedControlIndex)
                    {
                        Control.MouseSimulator.ButtonUp(this.selectableControls[x], args);
                    }
                }
            }
            // Same result as the Cancel entry: the screen closes and the settings stay as they
            // were.
            if (this.Engine.Keybindings.IsActionReleased(PlayerAction.Cancel, PlayerIndex.One, true))
            {
                this.ScreenManager.RemoveScreen(this);
            }
            #endregion
            base.HandleInput(delta);
        }

        public override void Draw()
        {
            // The background goes in its own batch before anything else, so the highlights and
            // panel controls are layered over it.
            this.Renderer.Begin();
            this.Renderer.DrawTexture(this.backgroundTexture, Vector2.Zero, Color.White);
            this.Renderer.End();
            
            // The highlight follows whichever control selectedControlIndex names, whether it was
            // set by keys or by hover.
            var selectedControl = this.selectableControls[this.selectedControlIndex];
            var selectedControlBounds = selectedControl.GlobalBounds;
            var selectedControlTextWidth = 0f;
            
            // For a text box with blank text, the width of the hint is measured instead, since the
            // hint is what is shown.
            if (selectedControl is TextBox)
	        {
		        selectedControlTextWidth = selectedControl.Font.MeasureWidth(String.IsNullOrWhiteSpace(selectedControl.Text) ? (selectedControl as TextBox).Hint : selectedControl.Text);
	        }
            else
            {
                selectedControlTextWidth = selectedControl.Font.MeasureWidth(selectedControl.Text);
            }

            this.Renderer.Begin();
            // The left icon's x is the control's right edge minus the text width minus the
            // 32-pixel icon, and its y is the vertical centre minus half the icon's height; right
            // 800, text width 120 and centre 300 give (648, 284). The source rectangle is a 32x32
            // cell of the ui texture.
            var highlightPosition = new Vector2(selectedControlBounds.Right - selectedControlTextWidth - 32, selectedControlBounds.Center.Y - 16);
            this.Renderer.DrawTexture(this.highlightTexture, highlightPosition, new Rectangle?(new Rectangle(96, 96, 32, 32)), Color.White);
            // The right icon starts exactly at the control's right edge, on the same row, and uses
            // a neighbouring 32x32 cell.
            highlightPosition = new Vector2(selectedControlBounds.Right, selectedControlBounds.Center.Y - 16);
            this.Renderer.DrawTexture(this.highlightTexture, highlightPosition, new Rectangle?(new Rectangle(64, 96, 32, 32)), Color.White);
            this.Renderer.End();

            // base.Draw runs last, so the panel's controls are drawn over the background and the
            // highlights.
            base.Draw();
        }
        #endregion
    }
}
