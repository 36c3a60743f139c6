/*
 * A full-screen panel that edits the profile's default username. It has a text box seeded from the
 * profile, an Accept entry that stores non-blank text and closes the screen, and a Cancel entry
 * that closes it without saving. LoadContent builds the controls and the selectableControls array,
 * which HandleInput and Draw index through selectedControlIndex, so both need LoadContent to have
 * run first. Keyboard or pad moves and mouse hovering all write that same index, and Draw marks
 * the selected entry with two highlight icons.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Yggdrasil.Core;
using Yggdrasil.UI;
using Yggdrasil.Utilities;

using Lust;

using CydeNo.Core;
using CydeNo.Screens;
using CydeNo.Utilities;

namespace CydeNo.Screens
{
	public sealed class ItemsScreen : PanelScreen<GameEngine>
	{
		private Label usernameLabel;
		private Label acceptLabel;
		private Label backLabel;
		private TextBox usernameTextBox;
		private Control[] selectableControls;
		private MappedActionLabel<Wrath.InputDeviceGroup> selectActionLabel;
		private MappedActionLabel<Wrath.InputDeviceGroup> cancelActionLabel;
		private Texture2D backgroundTexture;
		private Texture2D highlightTexture;
		/// <summary>
		/// Position in selectableControls of the highlighted entry; it starts at 0, which is the
		/// text box.
		/// </summary>
		private int selectedControlIndex;

		public override bool IsPopup
		{
			get { return false; }
		}

		public ItemsScreen()
		{

		}

		/// <summary>
		/// Steps backward with wrap-around, skipping null or disabled entries; if none is usable,
		/// the loop ends back at the starting index. With three entries, moving up from 0 lands on
		/// 2.
		/// </summary>
		private void MoveSelectionUp()
		{
			int currentIndex = selectedControlIndex;

			// We want to continue moving up until we find an enabled control again or until we no longer have ground to stand on.
			do
			{
				selectedControlIndex -= 1;
				if (selectedControlIndex < 0)
				{
					selectedControlIndex = selectableControls.Length - 1;
				}
				if (selectableControls[selectedControlIndex] != null && selectableControls[selectedControlIndex].IsEnabled)
				{
					break;
				}
			}
			while (selectedControlIndex != currentIndex);
		}

		/// <summary>
		/// Mirror of MoveSelectionUp: steps forward, wrapping from the last entry to 0, and stops
		/// at the first enabled entry or back where it started.
		/// </summary>
		private void MoveSelectionDown()
		{
			int currentIndex = selectedControlIndex;

			// We want to continue moving down until we find an enabled control again or until we no longer have ground to stand on.
			do
			{
				selectedControlIndex += 1;
				if (selectedControlIndex >= selectableControls.Length)
				{
					selectedControlIndex = 0;
				}
				if (selectableControls[selectedControlIndex] != null && selectableControls[selectedControlIndex].IsEnabled)
				{
					break;
				}
			}
			while (selectedControlIndex != currentIndex);
		}

		public override void LoadContent()
		{
			base.LoadContent();

			backgroundTexture = Content.Load<Texture2D>("Textures/title_background");
			highlightTexture = Content.Load<Texture2D>("Textures/ui");

			BitmapFont titleFont = Content.Load<BitmapFont>("Fonts/PortLligatSlab_ExtraLarge");
			BitmapFont regularFont = Content.Load<BitmapFont>("Fonts/PortLligatSlab");

			Panel.Font = titleFont;
			// The panel fills the engine's inner safe area, and the child widths below copy its
			// width so each row spans it.
			Panel.Bounds = Engine.InnerSafeArea;

			Panel.Controls.Add(usernameLabel = new Label());
			Panel.Controls.Add(usernameTextBox = new TextBox());
			Panel.Controls.Add(acceptLabel = new Label());
			Panel.Controls.Add(backLabel = new Label());

			usernameLabel.Font = regularFont;
			usernameLabel.Text = "Default Username";
			usernameLabel.Width = Panel.Width;
			usernameLabel.Height = usernameLabel.Font.CharacterSet.LineHeight;
			usernameLabel.TextFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;

			usernameTextBox.Hint = "Username";
			usernameTextBox.Position = new Point(0, usernameLabel.Y + usernameLabel.Height);
			usernameTextBox.Width = Panel.Width;
			usernameTextBox.Height = usernameTextBox.Font.CharacterSet.LineHeight;
			usernameTextBox.TextFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
			// Each Tag equals the control's position in selectableControls, so hovering sets
			// selectedControlIndex to the matching entry; tags and array order must stay in step.
			usernameTextBox.Tag = 0;
			usernameTextBox.MouseEntered = delegate(Control control, int x, int y)
			{
				this.selectedControlIndex = (int)control.Tag;
			};
			usernameTextBox.Text = Engine.Profile.Name;

			acceptLabel.AutoSize = false;
			acceptLabel.Text = "Accept";
			acceptLabel.Width = Panel.Width;
			acceptLabel.Height = titleFont.CharacterSet.LineHeight;
			acceptLabel.TextFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
			acceptLabel.Tag = 1;
			acceptLabel.MouseEntered = delegate(Control control, int x, int y)
			{
				selectedControlIndex = (int)control.Tag;
			};
			acceptLabel.Clicked = delegate(Control control, Wrath.MouseButton button, int x, int y)
			{
				// Blank or whitespace-only text leaves the stored name untouched, but the screen
				// still closes.
				if (!String.IsNullOrWhiteSpace(usernameTextBox.Text))
					Engine.Profile.Name = usernameTextBox.Text;
				ScreenManager.RemoveScreen(this);
			};
			acceptLabel.PlaceBelow(usernameTextBox, 0);

			backLabel.AutoSize = false;
			backLabel.Text = "Cancel";
			backLabel.Width = Panel.Width;
			backLabel.Height = titleFont.CharacterSet.LineHeight;
			backLabel.TextFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
			backLabel.Tag = 2;
			backLabel.MouseEntered = delegate(Control control, int x, int y)
			{
				selectedControlIndex = (int)control.Tag;
			};
			backLabel.Clicked = delegate(Control control, Wrath.MouseButton button, int x, int y)
			{
				ScreenManager.RemoveScreen(this);
			};
			backLabel.PlaceBelow(acceptLabel, 0);

			selectableControls = new Control[]
			{
				usernameTextBox, acceptLabel, backLabel
			};

			TextureAtlas keyAtlas = Content.Load<TextureAtlas>("Data/pc_keys");
			TextureAtlas buttonAtlas = Content.Load<TextureAtlas>("Data/xbox_buttons");

			Panel.Controls.Add(cancelActionLabel = new MappedActionLabel<Wrath.InputDeviceGroup>()
			{
				Name = "cancelActionLabel",
				Text = "Cancel",
				Font = Content.Load<BitmapFont>("Fonts/PortLligatSlab"),
				TextIsOnRight = true,
				IconSize = 32
			});
			CydeNo.Utilities.Helper.SetActionMaps(Engine, cancelActionLabel, "Esc", keyAtlas, "B", buttonAtlas);
			cancelActionLabel.CurrentMapping = Wrath.InputDeviceGroup.KeyboardAndMouse;
			cancelActionLabel.Refresh();
			// Cancel is placed at the bottom-right first because the select label is then
			// positioned relative to it, 10 pixels to its left.
			cancelActionLabel.RightAlign().BottomAlign();

			Panel.Controls.Add(selectActionLabel = new MappedActionLabel<Wrath.InputDeviceGroup>()
			{
				Name = "selectActionLabel",
				Text = "Select",
				Font = Content.Load<BitmapFont>("Fonts/PortLligatSlab"),
				TextIsOnRight = true,
				IconSize = 32
			});
			CydeNo.Utilities.Helper.SetActionMaps(Engine, selectActionLabel, "Enter", keyAtlas, "A", buttonAtlas);
			selectActionLabel.CurrentMapping = Wrath.InputDeviceGroup.KeyboardAndMouse;
			selectActionLabel.Refresh();
			selectActionLabel.BottomAlign().PlaceLeftOf(cancelActionLabel, 10);
		}

		public override void HandleInput(float delta)
		{
			if (Engine.Keybindings.IsActionReleased(PlayerAction.MoveUp, PlayerIndex.One, true))
			{
				this.MoveSelectionUp();
			}

			if (Engine.Keybindings.IsActionReleased(PlayerAction.MoveDown, PlayerIndex.One, true))
			{
				this.MoveSelectionDown();
			}

			if (Engine.Keybindings.IsActionReleased(PlayerAction.Accept, PlayerIndex.One, true))
			{
				// Accept becomes a left click at the centre of the selected control, so keyboard
				// and pad reuse each control's Clicked handler.
				Wrath.MouseEventArgs e = new Wrath.MouseEventArgs(Wrath.MouseButton.Left, this.selectableControls[this.selectedControlIndex].GlobalBounds.Center, 1, 0);
				this.selectableControls[this.selectedControlIndex].Click(e.Button, e.Position);
				// Every other selectable control then gets a simulated button-up with the same
				// event data.
				for (int i = 0; i < this.selectableControls.Length; i += 1)
				{
					if (i != this.selectedControlIndex)
						Yggdrasil.UI.Control.MouseSimulator.ButtonUp(this.selectableControls[i], e);
				}
			}

			if (Engine.Keybindings.IsActionReleased(PlayerAction.Cancel, PlayerIndex.One, true))
			{
				ScreenManager.RemoveScreen(this);
			}

			base.HandleInput(delta);
		}

		public override void Draw()
		{
			// The background is drawn in its own batch before the highlights and the panel
			// (base.Draw), so those later layers draw over it.
			Renderer.Begin(0f, 0f);
			Renderer.DrawTexture(backgroundTexture, Vector2.Zero, Color.White);
			Renderer.End();

			Control selectedControl = this.selectableControls[this.selectedControlIndex];
			Rectangle bounds = selectedControl.GlobalBounds;
			float stringWidth = 0.0f;
			// An empty text box is measured by its hint, so the markers follow whatever text is
			// shown.
			if (selectedControl is TextBox)
			{
				stringWidth = selectedControl.Font.MeasureWidth(String.IsNullOrWhiteSpace(selectedControl.Text) 
					? (selectedControl as TextBox).Hint : selectedControl.Text);
			}
			else
			{
				stringWidth = selectedControl.Font.MeasureWidth(selectedControl.Text);
			}

			Renderer.Begin(0f, 0f);

			// One 32-pixel icon sits just left of a span as wide as the text, measured back from
			// the control's right edge. The other starts at that edge, and both are centred
			// vertically by subtracting 16. For bounds.Right 800 and text 120 wide, the icons
			// start at x 648 and 800.
			float left = bounds.Right - stringWidth - 32;
			int top = bounds.Center.Y - 16;
			Renderer.DrawTexture(highlightTexture, new Vector2(left, top), new Rectangle(96, 96, 32, 32), Color.White);

			left = bounds.Right;
			top = bounds.Center.Y - 16;
			Renderer.DrawTexture(highlightTexture, new Vector2(left, top), new Rectangle(64, 96, 32, 32), Color.White);

			Renderer.End();

			base.Draw();
		}
	}
}
