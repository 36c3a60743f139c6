using System;
using System.Collections.Generic;
using System.Linq;
using SolnoLix.Core;
using SolnoLix.Core.Extensions;
using SolnoLix.Core.Utilities;
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Scribe;
using CydeNo.Core;
using CydeNo.Data;
using CydeNo.Packets;
using CydeNo.UI;
using CydeNo.Utilities;
using Sloth;
#if ANDROID
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Media;
#elif MONOMAC
using MonoMac.AppKit.View;
#elif UMBRELLA
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
#elif WINDOWS_PHONE
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
#endif
using Yggdrasil;
using Yggdrasil.Core;
using Yggdrasil.Utilities;
using Yggdrasil.UI;
namespace CydeNo.Screens
{
	public sealed class MenuLobbyScreen : PanelScreen<GameEngine>
	{
		#region Fields
		private TextureBox mapPreviewTextureBox;
		private Label[] playerLabels;
		private Label[] playerReadyBoxes;
		private MappedActionLabel<Wrath.InputDeviceGroup> readyUpActionLabel;
		private MappedActionLabel<Wrath.InputDeviceGroup> cancelActionLabel;
		private MappedActionLabel<Wrath.InputDeviceGroup> startGameActionLabel;
		private MappedActionLabel<Wrath.InputDeviceGroup> statsActionLabel;
		private SettingsList settingsList;
		#endregion
		#region Properties
		public override Boolean IsPopup { get { return false; } }
		#endregion
		#region Constructors
		public MenuLobbyScreen()
		{
		}
		#endregion
		#region Methods
		private void ToggleReady() {
			if(this.Engine.CurrentLobby.LocalClient.IsReady) {
				this.Engine.CurrentLobby.SetIsReady(false);
				this.readyUpActionLabel.Text = "Ready";
			}
			else {
				this.Engine.CurrentLobby.SetIsReady(true);
				this.readyUpActionLabel.Text = "Not Ready";
			}
		}
		private void BackToLobby() {
			this.Engine.ScreenManager.RemoveScreen(this); // Will automatically go back to the lobby screen.
		}
		private void MapChanged(SettingValue settingValue) {
			if(this.Engine.CurrentLobby.IsHost) {
				(this.Engine.CurrentLobby as LocalLobby).MapId = (String)settingValue.Value;
				// We don't want to do anything if the game type is null.
				if(this.Engine.CurrentLobby.GameType != null) {
					foreach(LobbyClient lobbyClient in this.Engine.CurrentLobby.Clients) {
						lobbyClient.IsReady = false;
					}
					(this.Engine.CurrentLobby as LocalLobby).NetServer.Broadcast(new LobbyInfoPacket(this.Engine.CurrentLobby), DeliveryMethod.ReliableOrdered);
				}
			}
			Texture2D mapTexture = this.Content.Load<Texture2D>(String.Format("Textures/{0}_preview", this.Engine.CurrentLobby.MapId));
			this.mapPreviewTextureBox.SelectedTexture = mapTexture;
		}
		private void GameTypeChanged(SettingValue settingValue) {
			this.Engine.CurrentLobby.GameType = (GameType)settingValue.Value;
			this.settingsList.Settings = this.Engine.CurrentLobby.GameType.Settings;
			if(this.Engine.CurrentLobby.IsHost) {
				foreach(LobbyClient lobbyClient in this.Engine.CurrentLobby.Clients) {
					lobbyClient.IsReady = false;
				}
				(this.Engine.CurrentLobby as LocalLobby).NetServer.Broadcast(new LobbyInfoPacket(this.Engine.CurrentLobby), DeliveryMethod.ReliableOrdered);
			}
		}
		private void SettingChanged(SettingValue settingValue) {
			if(settingValue != null) {
				if(settingValue.Value is Team) {
					this.Engine.CurrentLobby.ChangePlayerTeam((Team)settingValue.Value);
				}
				else if(settingValue.Value is String&& ((String)settingValue.Value).EndsWith("skin")) {
					this.Engine.CurrentLobby.LocalClient.SkinName = (String)settingValue.Value;
					if(this.Engine.CurrentLobby.LocalClient.IsHost) {
						(this.Engine.CurrentLobby as LocalLobby).NetServer.Broadcast(new PlayerInfoPacket(this.Engine.CurrentLobby.LocalClient.SkinName, this.Engine.CurrentLobby.LocalClient.SelectedCharacter), DeliveryMethod.ReliableOrdered);
					}
					else {
						(this.Engine.CurrentLobby as RemoteLobby).NetClient.SendPacket(new PlayerInfoPacket(this.Engine.CurrentLobby.LocalClient.SkinName, this.Engine.CurrentLobby.LocalClient.SelectedCharacter), DeliveryMethod.ReliableOrdered);
					}
				}
			}
			if(this.Engine.CurrentLobby.IsHost && this.Engine.CurrentLobby.MapId != null && this.Engine.CurrentLobby.GameType != null) {
				foreach(LobbyClient lobbyClient in this.Engine.CurrentLobby.Clients) {
					lobbyClient.IsReady = false;
				}
				(this.Engine.CurrentLobby as LocalLobby).NetServer.Broadcast(new LobbyInfoPacket(this.Engine.CurrentLobby), DeliveryMethod.ReliableOrdered);
			}
		}
		private void StartGame() {
			if(!this.Engine.CurrentLobby.IsHost) {
				return;
			}
			if(!this.Engine.CurrentLobby.Host.IsReady) {
				return;
			}
			foreach(LobbyClient lobbyClient in this.Engine.CurrentLobby.Clients) {
				if(!lobbyClient.IsReady) {
					return;
				}
			}
			(this.Engine.CurrentLobby as LocalLobby).NetServer.Broadcast(new LobbyInfoPacket(this.Engine.CurrentLobby), DeliveryMethod.ReliableOrdered);
			this.Engine.CurrentLobby.StartGame();
		}
		private void ExitGame() {
			this.Engine.CurrentLobby.LeaveLobby();
			this.Engine.ScreenManager.Clear();
			this.Engine.ScreenManager.AddScreen(new TitleScreen());
		}
		private void ShowStats() {
			if(this.Engine.CurrentLobby.PreviousGameStats != null) {
				this.ScreenManager.AddScreen(new GameStatsScreen(this.Engine.CurrentLobby.PreviousGameStats, true));
			}
		}
		#region Overrides
		public override void LoadContent() {
			base.LoadContent();
			StringTable maps = this.Content.Load<StringTable>("Data/maps");
			this.Panel.Bounds = this.Engine.InnerSafeArea;
			this.Panel.Font = this.Content.Load<BitmapFont>("Fonts/PortLligatSlab");
			int x = 0;
			int y = 0;
			this.Panel.Controls.Add(
				this.mapPreviewTextureBox = new TextureBox() {
					Position = new Point(x + 3, y + 3),
					Size = new Point(400, 266),
					DrawMode = TextureBoxDrawMode.Scale,
				}
			);
			y = this.mapPreviewTextureBox.Y + this.mapPreviewTextureBox.Height + 3;
			this.settingsList = new SettingsList() {
				IsHost = this.Engine.CurrentLobby.IsHost,
				Font = this.Panel.Font,
				Size = new Point(this.mapPreviewTextureBox.Width, this.Panel.Bounds.Height - this.mapPreviewTextureBox.Y - this.mapPreviewTextureBox.Height - 48),
				Position = new Point(this.mapPreviewTextureBox.X, this.mapPreviewTextureBox.Y + this.mapPreviewTextureBox.Height + 8),
				MapChanged = this.MapChanged,
				GameTypeChanged = this.GameTypeChanged,
				SettingChanged = this.SettingChanged,
				MapSetting = new GameTypeSetting() {
					Data = new Setting("map", "Map", "The map you are going to compete in.", maps.Select(map => new SettingValue(map.Key, map.Value)).ToArray()),
				},
				GameTypeSetting = new GameTypeSetting() {
					Data = new Setting("gametype", "Game Type", "The game type you want to use.", new SettingValue[] {
						new SettingValue(GameTypes.Deathmatch, GameTypes.Deathmatch.Name),
						new SettingValue(GameTypes.TeamDeathmatch, GameTypes.TeamDeathmatch.Name),
						new SettingValue(GameTypes.LastManStanding, GameTypes.LastManStanding.Name),
						new SettingValue(GameTypes.TeamLastManStanding, GameTypes.TeamLastManStanding.Name),
						new SettingValue(GameTypes.WarmUp, GameTypes.WarmUp.Name),
					}),
				},
			};
			List<SettingValue> teams = new List<SettingValue>();
			foreach(Team team in (Team[])Enum.GetValues(typeof(Team))) {
				if(team != Team.None) {
					teams.Add(new SettingValue(team, team.ToString()));
				}
			}
			Setting teamSetting = new Setting("team", "Team", "The team you're playing on.", teams.ToArray());
			List<SettingValue> skins = new List<SettingValue>();
			skins.AddRange(new SettingValue[] {
				new SettingValue("Textures/default-skin", "Default"),
				new SettingValue("Textures/knight-of-good-skin", "Knight of Good"),
				new SettingValue("Textures/knight-of-evil-skin", "Knight of Evil"),
				new SettingValue("Textures/diamond-armor-skin", "Diamond Armor"),
				new SettingValue("Textures/gold-armor-skin", "Gold Armor"),
				new SettingValue("Textures/purple-armor-skin", "Purple Armor"),
				new SettingValue("Textures/red-armor-skin", "Red Armor"),
			});
			Setting skinSetting = new Setting("skin", "Skin", "The skin to use for your avatar.", skins.ToArray());
			this.settingsList.ExtraSettings = new GameTypeSetting[] {
				new GameTypeSetting() {
					Data = teamSetting,
					CurrentIndex = Math.Max(0, teamSetting.GetValueIndex(this.Engine.CurrentLobby.LocalClient.Team)),
				},
				new GameTypeSetting() {
					Data = skinSetting,
					CurrentIndex = Math.Max(0, skinSetting.GetValueIndex(this.Engine.CurrentLobby.LocalClient.SkinName.EnsurePrefixed("Textures/"))),
				},
			};
			this.settingsList.Refresh();
			this.Panel.Controls.Add(this.settingsList);
			if(this.Engine.CurrentLobby.MapId != null && this.Engine.CurrentLobby.GameType != null) {
				GameTypeSetting[] before = this.Engine.CurrentLobby.GameType.Settings;
				this.settingsList.SetMap(this.Engine.CurrentLobby.MapId, true);
				this.settingsList.SetGameType(this.Engine.CurrentLobby.GameType, true);
				this.settingsList.UpdateValues(before);
			}
			else {
				this.settingsList.SetMap(0, true);
				this.settingsList.SetGameType(0, true);
			}
			x = this.mapPreviewTextureBox.X + this.mapPreviewTextureBox.Width + 3;
			y = this.mapPreviewTextureBox.Y - 3;
			int allowedPlayerLabelWidth = this.Engine.InnerSafeArea.Width - x - 32;
			this.playerLabels = new Label[8];
			this.playerReadyBoxes = new Label[8];
			for(int i = 0; i < 8; i++) {
				// Create the player label
				this.Panel.Controls.Add(
					this.playerLabels[i] = new Label() {
						Position = new Point(x + 3, y + 3),
						Size = new Point(allowedPlayerLabelWidth, 20),
						Text = "Empty",
					}
				);
				FlatStyle.ApplyStyles(this.playerLabels[i], new FlatStyle() {
					BackgroundColor = Color.Transparent,
					BorderSize = 0,
					TextColor = TeamHelper.GetTeamColor(Team.None),
				});
				// Create its respective ready box.
				this.Panel.Controls.Add(
					this.playerReadyBoxes[i] = new Label() {
						Position = new Point(this.playerLabels[i].X + this.playerLabels[i].Width, this.playerLabels[i].Y),
						Size = new Point(32, 32),
						IsVisible = false,
					}
				);
				FlatStyle.ApplyStyles(this.playerReadyBoxes[i],
					new KeyValuePair<ControlState, IStyle>(
						ControlState.Normal,
						new TextureStyle() {
							BackgroundColor = Color.Red,
							StyleTexture = this.Content.Load<Texture2D>("Textures/ui"),
							StyleTextureRegion = new Rectangle(32, 64, 32, 32),
							StyleDrawingMode = TextureStyleDrawingMode.Stretch,
						}
					),
					new KeyValuePair<ControlState, IStyle>(
						ControlState.Selected,
						new TextureStyle() {
							BackgroundColor = Color.Green,
							StyleTexture = this.Content.Load<Texture2D>("Textures/ui"),
							StyleTextureRegion = new Rectangle(0, 64, 32, 32),
							StyleDrawingMode = TextureStyleDrawingMode.Stretch,
						}
					),
					new KeyValuePair<ControlState, IStyle>(
						ControlState.Hover,
						new TextureStyle() {
							BackgroundColor = Color.Green,
							StyleTexture = this.Content.Load<Texture2D>("Textures/ui"),
							StyleTextureRegion = new Rectangle(0, 64, 32, 32),
							StyleDrawingMode = TextureStyleDrawingMode.Stretch,
						}
					),
					new KeyValuePair<ControlState, IStyle>(
						ControlState.Active,
						new TextureStyle() {
							BackgroundColor = Color.Green,
							StyleTexture = this.Content.Load<Texture2D>("Textures/ui"),
							StyleTextureRegion = new Rectangle(0, 64, 32, 32),
							StyleDrawingMode = TextureStyleDrawingMode.Stretch,
						}
					),
					new KeyValuePair<ControlState, IStyle>(
						ControlState.Disabled,
						new TextureStyle() {
							BackgroundColor = Color.Green,
							StyleTexture = this.Content.Load<Texture2D>("Textures/ui"),
							StyleTextureRegion = new Rectangle(0, 64, 32, 32),
							StyleDrawingMode = TextureStyleDrawingMode.Stretch,
						}
					)
				);
				y = this.playerLabels[i].Y + this.playerLabels[i].Height + 3;
			}
			// Create the action labels.
			TextureAtlas PCkeys = this.Content.Load<TextureAtlas>("Data/pc_keys");
			TextureAtlas XBkeys = this.Content.Load<TextureAtlas>("Data/xbox_buttons");
		
			Control previousActionLabel = null;
			this.Panel.Controls.Add(
				this.readyUpActionLabel = new MappedActionLabel<Wrath.InputDeviceGroup>() {
					Text = "Not Ready",
					Font = this.Content.Load<BitmapFont>("Fonts/PortLligatSlab"),
					TextIsOnRight = true,
					Clicked = (clickedControl, clickedButton, clickedX, clickedY) => {
						this.ToggleReady();
					},
				}
			);
			CydeNo.Utilities.Helper.SetActionMaps(this.Engine, this.readyUpActionLabel, "Right Alt", PCkeys, "X", XBkeys);
			this.readyUpActionLabel.CurrentMapping = Wrath.InputDeviceGroup.KeyboardAndMouse; // The current (initial) mapping. This is the input that should be shown first.
			this.readyUpActionLabel.Refresh();
			this.readyUpActionLabel.Text = this.Engine.CurrentLobby.LocalClient.IsReady ? "Not Ready" : "Ready";
			this.readyUpActionLabel.LeftAlign().BottomAlign();
			previousActionLabel = this.readyUpActionLabel;
			this.Panel.Controls.Add(
				this.cancelActionLabel = new MappedActionLabel<Wrath.InputDeviceGroup>() {
					Text = "Back to Lobby",
					Font = this.Content.Load<BitmapFont>("Fonts/PortLligatSlab"),
					TextIsOnRight = true,
					Clicked = (clickedControl, clickedButton, clickedX, clickedY) => {
						this.BackToLobby();
					},
				}
			);
			CydeNo.Utilities.Helper.SetActionMaps(this.Engine, this.cancelActionLabel, "Right Shift", PCkeys, "B", XBkeys);
			this.cancelActionLabel.CurrentMapping = Wrath.InputDeviceGroup.KeyboardAndMouse; // The current (initial) mapping. This is the input that should be shown first.
			this.cancelActionLabel.Refresh();
			this.cancelActionLabel.PlaceRightOf(previousActionLabel, 32).AlignTopSide(previousActionLabel);
			previousActionLabel = this.cancelActionLabel;
			this.Panel.Controls.Add(
				this.statsActionLabel = new MappedActionLabel<Wrath.InputDeviceGroup>() {
					Text = "Stats",
					Font = this.Content.Load<BitmapFont>("Fonts/PortLligatSlab"),
					TextIsOnRight = true,
					Clicked = (clickedControl, clickedButton, clickedX, clickedY) => {
						this.ShowStats();
					},
					IsEnabled = this.Engine.CurrentLobby.PreviousGameStats != null,
				}
			);
			CydeNo.Utilities.Helper.SetActionMaps(this.Engine, this.statsActionLabel, "Tab", PCkeys, "Back", XBkeys);
			this.statsActionLabel.CurrentMapping = Wrath.InputDeviceGroup.KeyboardAndMouse; // The current (initial) mapping. This is the input that should be shown first.
			this.statsActionLabel.Refresh();
			this.statsActionLabel.PlaceRightOf(previousActionLabel, 32).AlignTopSide(previousActionLabel);
			previousActionLabel = this.statsActionLabel;
			if(this.Engine.CurrentLobby.IsHost) {
				this.Panel.Controls.Add(
					this.startGameActionLabel = new MappedActionLabel<Wrath.InputDeviceGroup>() {
						Text = "Start Game",
						Font = this.Content.Load<BitmapFont>("Fonts/PortLligatSlab"),
						TextIsOnRight = true,
						Clicked = (clickedControl, clickedButton, clickedX, clickedY) => {
							this.StartGame();
						},
					}
				);
				CydeNo.Utilities.Helper.SetActionMaps(this.Engine, this.startGameActionLabel, "Enter", PCkeys, "Start", XBkeys);
				this.startGameActionLabel.CurrentMapping = Wrath.InputDeviceGroup.KeyboardAndMouse; // The current (initial) mapping. This is the input that should be shown first.
				this.startGameActionLabel.Refresh();
				this.startGameActionLabel.PlaceRightOf(previousActionLabel, 32).AlignTopSide(previousActionLabel);
				previousActionLabel = this.startGameActionLabel;
			}
			previousActionLabel = this.statsActionLabel;
		}
		public override void HandleInput(float delta) {
			if(this.Engine.Keybindings.IsActionReleased(PlayerAction.Attack)) {
				this.ToggleReady();
			}
			if(this.Engine.Keybindings.IsActionReleased(PlayerAction.Cancel)) {
				this.BackToLobby();
			}
			if(this.Engine.Keybindings.IsActionReleased(PlayerAction.Stats)) {
				this.ShowStats();
			}
			if(this.Engine.Keybindings.IsActionReleased(PlayerAction.Accept)) {
				this.StartGame();
			}
			base.HandleInput(delta);
		}
		public override void Update(float delta, Boolean isCovered) {
			int i = -1;
			LobbyClient[] clients = this.Engine.CurrentLobby.Clients.SortByTeam();
			for(; i < clients.Length; i++) {
				LobbyClient client = (i == -1) ? this.Engine.CurrentLobby.Host : clients[i];
				if(client == null) {
					break;
				}
				Label label = this.playerLabels[i + 1];
				label.Text = String.Format("{0}", client.Name);
				FlatStyle.ApplyStyles(label, new FlatStyle() {
					BackgroundColor = Color.Transparent,
					BorderSize = 0,
					TextColor = TeamHelper.GetTeamColor(client.Team),
				});
				Label readyBox = this.playerReadyBoxes[i + 1];
				readyBox.IsEnabled = client.IsReady;
				readyBox.IsVisible = true;
			}
			for(; i < 7; i++) {
				Label label = this.playerLabels[i + 1];
				label.Text = "Empty";
				FlatStyle.ApplyStyles(label, new FlatStyle() {
					BackgroundColor = Color.Transparent,
					BorderSize = 0,
					TextColor = TeamHelper.GetTeamColor(Team.None),
				});
				Label readyBox = this.playerReadyBoxes[i + 1];
				readyBox.IsEnabled = false;
				readyBox.IsVisible = false;
			}
			if(!this.Engine.CurrentLobby.IsHost) {
				this.settingsList.SetMap(this.Engine.CurrentLobby.MapId);
				this.settingsList.SetGameType(this.Engine.CurrentLobby.GameType);
				this.settingsList.UpdateValues(this.Engine.CurrentLobby.GameType.Settings);
				this.settingsList.Refresh();
			}
			base.Update(delta, isCovered);
		}
		
		public override void Draw() {
			this.Renderer.Begin();
			this.Renderer.DrawFilledRectangle(0, 0, this.Engine.ScreenWidth, this.Engine.ScreenHeight, Color.FromNonPremultiplied(0, 0, 0, 128));
			this.Renderer.End();
			base.Draw();
		}
		#endregion
		#endregion
	}
}
