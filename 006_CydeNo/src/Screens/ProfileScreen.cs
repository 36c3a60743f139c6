/*
 * Lets the player edit the profile name and default skin, then save or discard the changes.
 * LoadContent builds a vertical stack of labels, a text box, a skin scroller and Accept/Back
 * labels, plus two input-hint labels in the bottom-right corner. The four selectable controls live
 * in selectableControls, and selectedControlIndex is shared by keyboard/gamepad navigation, mouse
 * hover and Draw, which marks the selected control with two highlight icons. Accept copies the
 * edited values into Engine.Profile, writes it to profile.sip and closes the screen; Back and
 * Cancel close it without saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lust;
using Pride;
using Wrath;
using Yggdrasil.Core;
using Yggdrasil.UI;
using Yggdrasil.Utilities;
using Scribe;
using Sloth;
using CydeNo.Core;
using CydeNo.UI;
using CydeNo.Utilities;

namespace CydeNo.Screens
{
    public sealed class ProfileScreen : PanelScreen<GameEngine>
    {

        Label usernameLabel;
        Label defaultSkinLabel;
        Label acceptLabel;
        Label backLabel;
        TextBox usernameTextBox;
        ArrayScroller<Tuple<string,string>> defaultSkinScroller;
        /// <summary>
        /// Selectable controls in navigation order. Each control's Tag is set to its position in
        /// this array, so the hover handlers can store the Tag straight into selectedControlIndex.
        /// </summary>
        Control[] selectableControls;
        /// <summary>
        /// Index into selectableControls of the highlighted control. It starts at 0, the username
        /// box, and is read by Draw and by the Accept action.
        /// </summary>
        int selectedControlIndex;
        MappedActionLabel<InputDeviceGroup> selectActionLabel;
        MappedActionLabel<InputDeviceGroup> cancelActionLabel;

        Texture2D backgroundTexture;
        Texture2D highlightTexture;

        public ProfileScreen()
            : base()
        {

        }

        /// <summary>
        /// Steps backwards with wraparound, skipping null and disabled entries; from index 0 it
        /// lands on 3 (Back) when Back is enabled. If nothing else is selectable, the loop comes
        /// back to the starting index and stops there.
        /// </summary>
        void MoveSelectionUp()
        {
            int start = selectedControlIndex;
            do
            {
                selectedControlIndex--;
                if (selectedControlIndex < 0)
                {
                    selectedControlIndex = selectableControls.Length - 1;
                }
                if (selectableControls[selectedControlIndex] != null && selectableControls[selectedControlIndex].IsEnabled)
                {
                    return;
                }
            }
            while (selectedControlIndex != start);
        }

        /// <summary>
        /// Mirror of MoveSelectionUp: from the last index it wraps to 0, skipping null or disabled
        /// controls.
        /// </summary>
        void MoveSelectionDown()
        {
            int start = selectedControlIndex;
            do
            {
                selectedControlIndex++;
                if (selectedControlIndex >= selectableControls.Length)
                {
                    selectedControlIndex = 0;
                }
                if (selectableControls[selectedControlIndex] != null && selectableControls[selectedControlIndex].IsEnabled)
                {
                    return;
                }
            }
            while (selectedControlIndex != start);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            backgroundTexture = Content.Load<Texture2D>("Textures/title_background");
            highlightTexture = Content.Load<Texture2D>("Textures/ui");

            BitmapFont largeFont = Content.Load<BitmapFont>("Fonts/PortLligatSlab_ExtraLarge");
            BitmapFont smallFont = Content.Load<BitmapFont>("Fonts/PortLligatSlab");

            // The panel fills the engine's inner safe area, so every control width set below
            // equals that area's width.
            Panel.Font = largeFont;
            Panel.Bounds = Engine.InnerSafeArea;

            usernameLabel = new Label();
            usernameTextBox = new TextBox();
            defaultSkinLabel = new Label();
            defaultSkinScroller = new ArrayScroller<Tuple<string, string>>();
            acceptLabel = new Label();
            backLabel = new Label();
            Panel.Controls.Add(usernameLabel);
            Panel.Controls.Add(usernameTextBox);
            Panel.Controls.Add(defaultSkinLabel);
            Panel.Controls.Add(defaultSkinScroller);
            Panel.Controls.Add(acceptLabel);
            Panel.Controls.Add(backLabel);

            Control previousControl = null;
            // Counts up as each selectable control is configured, giving tags 0 to 3 in the same
            // order as selectableControls. Adding or reordering a control must keep the two in
            // step.
            int tagCount = 0;

            usernameLabel.Width = Panel.Width;
            usernameLabel.Height = smallFont.CharacterSet.LineHeight;
            usernameLabel.Text = "Username";
            usernameLabel.Font = smallFont;
            usernameLabel.TextFormatFlags = TextFormatFlags.Left;
            // previousControl chains the layout: each control is placed below the one configured
            // before it.
            previousControl = usernameLabel;

            usernameTextBox.Width = Panel.Width;
            usernameTextBox.Height = largeFont.CharacterSet.LineHeight;
            usernameTextBox.Hint = "Username";
            usernameTextBox.TextFormatFlags = TextFormatFlags.Left;
            usernameTextBox.Tag = tagCount++;
            // Prefilled from the current profile, so accepting without edits writes back the same
            // name.
            usernameTextBox.Text = Engine.Profile.Name;
            // Hovering with the mouse moves the keyboard selection to this control, keeping both
            // inputs on one highlight.
            usernameTextBox.MouseEntered = (control, x, y) =>
            {
                selectedControlIndex = (int)control.Tag;
            };
            usernameTextBox.PlaceBelow(previousControl);
            previousControl = usernameTextBox;

            defaultSkinLabel.Width = Panel.Width;
            defaultSkinLabel.Height = smallFont.CharacterSet.LineHeight;
            defaultSkinLabel.Text = "Default Skin";
            defaultSkinLabel.Font = smallFont;
            defaultSkinLabel.TextFormatFlags = TextFormatFlags.Left;
            // Half a large line of extra space separates the skin section from the username box.
            defaultSkinLabel.PlaceBelow(previousControl, largeFont.CharacterSet.LineHeight / 2);
            previousControl = defaultSkinLabel;

            // Each entry pairs the skin id stored in the profile (Item1) with the name shown to
            // the player (Item2).
            List<Tuple<string, string>> skins = new List<Tuple<string, string>>();
            skins.AddRange(new Tuple<string, string>[]
                {
                    new Tuple<string, string>("default-skin", "Default"),
                    new Tuple<string, string>("knight-of-good-skin", "Knight of Good"),
                    new Tuple<string, string>("knight-of-evil-skin", "Knight of Evil"),
                    new Tuple<string, string>("diamond-armor-skin", "Diamond Armor"),
                    new Tuple<string, string>("gold-armor-skin", "Gold Armor"),
                    new Tuple<string, string>("purple-armor-skin", "Purple Armor"),
                    new Tuple<string, string>("red-armor-skin", "Red Armor")
                });
            defaultSkinScroller.Width = Panel.Width;
            defaultSkinScroller.Height = largeFont.CharacterSet.LineHeight;
            defaultSkinScroller.Items = skins.ToArray();
            // FindIndex returns -1 when the profile's skin id is not in the list, and Math.Max
            // turns that into 0, so an unknown id shows Default.
            defaultSkinScroller.Index = Math.Max(0, skins.FindIndex(item => item.Item1 == Engine.Profile.DefaultSkin));
            defaultSkinScroller.ButtonsAreVisible = false;
            defaultSkinScroller.TextFormatFlags = TextFormatFlags.Left;
            defaultSkinScroller.Tag = tagCount++;
            defaultSkinScroller.MouseEntered = (control, x, y) =>
            {
                selectedControlIndex = (int)control.Tag;
            };
            // Shows only the display name, while the id stays in Item1 for saving.
            defaultSkinScroller.Format = item => item.Item2;
            defaultSkinScroller.PlaceBelow(previousControl);
            defaultSkinScroller.Refresh();
            previousControl = defaultSkinScroller;

            acceptLabel.AutoSize = false;
            acceptLabel.Text = "Accept";
            acceptLabel.Width = Panel.Width;
            acceptLabel.Height = largeFont.CharacterSet.LineHeight;
            acceptLabel.TextFormatFlags = TextFormatFlags.Right;
            acceptLabel.Tag = tagCount++;
            acceptLabel.MouseEntered = (control, x, y) =>
            {
                selectedControlIndex = (int)control.Tag;
            };
            // Reads the current text and the scroller's selected tuple, stores the tuple's id,
            // writes the profile to profile.sip under the data folder and closes the screen.
            acceptLabel.Clicked = (control, button, x, y) =>
            {
                Engine.Profile.Name = usernameTextBox.Text;
                Engine.Profile.DefaultSkin = defaultSkinScroller.Value.Item1;
                Engine.Profile.WriteToFile(DataFolder.Data.GetFullPath("profile.sip", true, Engine));
                ScreenManager.RemoveScreen(this);
            };
            // A full large line of space sets the Accept and Back labels apart from the fields
            // above.
            acceptLabel.PlaceBelow(previousControl, largeFont.CharacterSet.LineHeight);
            previousControl = acceptLabel;

            backLabel.AutoSize = false;
            backLabel.Text = "Back";
            backLabel.Width = Panel.Width;
            backLabel.Height = largeFont.CharacterSet.LineHeight;
            backLabel.TextFormatFlags = TextFormatFlags.Right;
            backLabel.Tag = tagCount++;
            backLabel.MouseEntered = (control, x, y) =>
            {
                selectedControlIndex = (int)control.Tag;
            };
            // Closes the screen without touching Engine.Profile, so any edits are discarded.
            backLabel.Clicked = (control, button, x, y) =>
            {
                ScreenManager.RemoveScreen(this);
            };
            backLabel.PlaceBelow(previousControl);
            previousControl = backLabel;

            // Same order as the tags assigned above. The two caption labels are not included, so
            // navigation never stops on them.
            selectableControls = new Control[]
                {
                    usernameTextBox,
                    defaultSkinScroller,
                    acceptLabel,
                    backLabel
                };

            TextureAtlas keyboardKeysAtlas = Content.Load<TextureAtlas>("Data/pc_keys");
            TextureAtlas gamepadButtonsAtlas = Content.Load<TextureAtlas>("Data/xbox_buttons");

            Panel.Controls.Add(cancelActionLabel = new MappedActionLabel<InputDeviceGroup>()
            {
                Name = "cancelActionLabel",
                Text = "Cancel",
                Font = Content.Load<BitmapFont>("Fonts/PortLligatSlab"),
                TextIsOnRight = true,
                IconSize = 32
            });
            // Passes a keyboard key name and a gamepad button name, each with its atlas, to the
            // shared helper. The label starts in keyboard-and-mouse mode.
            CydeNo.Utilities.Helper.SetActionMaps(Engine, cancelActionLabel, "Right Shift", keyboardKeysAtlas, "B", gamepadButtonsAtlas);
            cancelActionLabel.CurrentMapping = InputDeviceGroup.KeyboardAndMouse;
            cancelActionLabel.Refresh();
            cancelActionLabel
                .RightAlign()
                .BottomAlign();

            Panel.Controls.Add(selectActionLabel = new MappedActionLabel<InputDeviceGroup>()
            {
                Name = "selectActionLabel",
                Text = "Select",
                Font = Content.Load<BitmapFont>("Fonts/PortLligatSlab"),
                TextIsOnRight = true,
                IconSize = 32
            });
            CydeNo.Utilities.Helper.SetActionMaps(Engine, selectActionLabel, "Enter", keyboardKeysAtlas, "A", gamepadButtonsAtlas);
            selectActionLabel.CurrentMapping = InputDeviceGroup.KeyboardAndMouse;
            selectActionLabel.Refresh();
            // Must come after the Cancel label is aligned, because this label's position is taken
            // 10 pixels to the left of it.
            selectActionLabel
                .BottomAlign()
                .PlaceLeftOf(cancelActionLabel, 10);
        }

        public override void HandleInput(float delta)
        {
            // Each action is checked on release rather than while held.
            if (Engine.Keybindings.IsActionReleased(PlayerAction.MoveUp, PlayerIndex.One, true))
            {
                MoveSelectionUp();
            }

            if (Engine.Keybindings.IsActionReleased(PlayerAction.MoveDown, PlayerIndex.One, true))
            {
                MoveSelectionDown();
            }

            if (Engine.Keybindings.IsActionReleased(PlayerAction.Accept, PlayerIndex.One, true))
            {
                // Simulates a left click at the centre of the selected control, so keyboard and
                // gamepad run the same Clicked handlers as the mouse.
                MouseEventArgs mouseEvents = new MouseEventArgs(MouseButton.Left, selectableControls[selectedControlIndex].GlobalBounds.Center, 1, 0);
                selectableControls[selectedControlIndex].Click(mouseEvents.Button, mouseEvents.Position);
                // Every other selectable control then receives a button-up through the mouse
                // simulator.
                for (int i = 0; i < selectableControls.Length; i++)
                {
                    if (i != selectedControlIndex)
                    {
                        Control.MouseSimulator.ButtonUp(selectableControls[i], mouseEvents);
                    }
                }
            }

            // Cancel closes the screen like Back, discarding any edits.
            if (Engine.Keybindings.IsActionReleased(PlayerAction.Cancel, PlayerIndex.One, true))
            {
                ScreenManager.RemoveScreen(this);
            }

            base.HandleInput(delta);
        }

        public override void Draw()
        {
            // The background is drawn first in its own batch, so the highlight icons drawn next
            // appear over it.
            Renderer.Begin(0, 0);
            Renderer.DrawTexture(backgroundTexture, Vector2.Zero, Color.White);
            Renderer.End();

            Control selectedControl = selectableControls[selectedControlIndex];
            Rectangle selectedControlBounds = selectedControl.GlobalBounds;
            float selectedTextWidth = 0;
            // An empty or whitespace-only text box is measured by its hint instead of its text.
            if (selectedControl is TextBox)
            {
                selectedTextWidth = selectedControl.Font.MeasureWidth(String.IsNullOrWhiteSpace(selectedControl.Text) ? (selectedControl as TextBox).Hint : selectedControl.Text);
            }
            else
            {
                selectedTextWidth = selectedControl.Font.MeasureWidth(selectedControl.Text);
            }

            Renderer.Begin(0, 0);
            // The first 32x32 icon sits text-width plus 32 pixels left of the control's right
            // edge, and the second starts at that edge. Both are centred vertically by the
            // 16-pixel offset. For Right = 800 and a text width of 100, the icons are at x = 668
            // and x = 800.
            float x = selectedControlBounds.Right - selectedTextWidth - 32;
            int y = selectedControlBounds.Center.Y - 16;
            Renderer.DrawTexture(highlightTexture, new Vector2(x, y), new Rectangle(96, 96, 32, 32), Color.White);

            x = selectedControlBounds.Right;
            y = selectedControlBounds.Center.Y - 16;
            Renderer.DrawTexture(highlightTexture, new Vector2(x, y), new Rectangle(64, 96, 32, 32), Color.White);
            Renderer.End();

            base.Draw();
        }
    }
}
