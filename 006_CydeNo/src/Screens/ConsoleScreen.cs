/*
 * Full-screen console with a single-line text box at the top and a panel below it listing recent
 * notifications. LoadContent sizes both controls to the engine's safe area. It then fills the
 * panel with as many of the newest notifications as fit. On input, Cancel closes the screen.
 * Accept runs text that starts with a colon as a script chunk, sends any other text as a lobby
 * message, and then closes the screen.
 */
using System;
using SolnoLix.Core.Extensions;
using Lust;
using Microsoft.Xna.Framework;
using CydeNo.Core;
using Yggdrasil.UI;
using Scribe;
using Yggdrasil.Utilities;

namespace CydeNo.Screens
{
	public sealed class ConsoleScreen : PanelScreen<GameEngine>
	{
		#region <Fields>

		private BitmapFont uiFont;
		TextBox textBox;
		Panel messagesPanel;
		#endregion

		#region <Properties>

		public override bool IsPopup
		{
			get { return false; }
		}
		#endregion

		#region <Constructors>

		public ConsoleScreen()
		{

		}
		#endregion

		#region <Methods>

		public override void LoadContent()
		{
			Panel.Bounds = Engine.InnerSafeArea;

			uiFont = Content.Load<BitmapFont>("Fonts/PortLligatSlab_Small");

			Panel.Controls.Add(textBox = new TextBox
			{
				X = 0,
				Y = 0,
				Width = Panel.Width,
				Height = uiFont.CharacterSet.LineHeight + 6,
				IsActive = true,
				Font = uiFont,
				TextFormatFlags = TextFormatFlags.SingleLine
			});

			// The text box takes focus at once so typing goes into it without a click.
			textBox.Focus();
			FlatStyle.ApplyStyles(textBox, new FlatStyle
			{
				BorderColor = Color.Black,
				BorderSize = 1,
				BackgroundColor = new Color(32, 32, 32, 255),
				TextColor = Color.White
			});

			// The message panel starts three pixels below the text box and takes the rest of the
			// safe-area height.
			messagesPanel = new Panel
			{
				Position = new Point(textBox.X, textBox.Y + textBox.Height + 3),
				Size = new Point(textBox.Width, Engine.InnerSafeArea.Height - textBox.Y - textBox.Height - 3)
			};
			FlatStyle.ApplyStyles(messagesPanel, new FlatStyle
			{
				BorderColor = Color.Black,
				BorderSize = 1,
				BackgroundColor = new Color(32, 32, 32, 255),
				TextColor = Color.White
			});

			Panel.Controls.Add(messagesPanel);

			GameNotification[] notifications = Engine.NotificationManager.Notifications;
			// Each row takes the line height plus 3 pixels of spacing. For example, a 300-pixel
			// panel with 17-pixel lines fits 15 rows, capped by the number of notifications.
			int count = Math.Min(messagesPanel.Height / (uiFont.CharacterSet.LineHeight + 3), notifications.Length);
			int py = 0;
			for (int i = 0; i < count; i++)
			{
				Label nextMessage = new Label
				{
					Font = uiFont,
					Position = new Point(0, py),
					Size = new Point(messagesPanel.Width, uiFont.CharacterSet.LineHeight),
				};
				// Notifications are read from the end of the array, so the newest appears at the
				// top. A source that is blank or not a client in the current lobby shows the
				// message alone; otherwise the client's name is prefixed.
				if (string.IsNullOrWhiteSpace(notifications[notifications.Length - 1 - i].Source)
					|| Engine.CurrentLobby.GetClientById(notifications[notifications.Length - 1 - i].Source) == null)
				{
					nextMessage.Text = notifications[notifications.Length - 1 - i].Message;
				}
				else
				{
					nextMessage.Text = string.Format("{0}: {1}",
						Engine.CurrentLobby.GetClientById(notifications[notifications.Length - 1 - i].Source).Name,
						notifications[notifications.Length - 1 - i].Message);
				}

				// The label height equals the line height, so each row advances by the same amount
				// used to count the rows above.
				py += nextMessage.Height + 3;

				messagesPanel.Controls.Add(nextMessage);
			}

			base.LoadContent();
		}

		public override void HandleInput(float delta)
		{
			if (Engine.Keybindings.IsActionReleased(PlayerAction.Cancel))
			{
				ScreenManager.RemoveScreen(this);
			}
			else if (Engine.Keybindings.IsActionReleased(PlayerAction.Accept))
			{
				if (!string.IsNullOrWhiteSpace(textBox.Text))
				{
					// A leading colon marks a script command, and the colon is stripped before the
					// chunk runs. An unrecognized command is ignored, so the console still closes.
					if (textBox.Text[0] == ':')
					{
						try
						{
							Engine.ScriptVM.RunChunk(textBox.Text.Substring(1));
						}
						catch (UnrecognizedCommandException)
						{
							; //do nothing
						}
					}
					else
					{
						Engine.CurrentLobby.SendMessage(textBox.Text);
						textBox.Text = string.Empty;
					}
				}
				// The screen closes on Accept even when the text box is blank.
				ScreenManager.RemoveScreen(this);
			}
			base.HandleInput(delta);
		}

		public override void Update(float delta, bool isCovered)
		{
			base.Update(delta, isCovered);
		}
		#endregion
	}
}
