using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SolnoLix.Core;
using SolnoLix.Core.Extensions;
using SolnoLix.Core.Utilities;

using Sloth;
using Sloth.Packets;

using Lust;
using Pride;

using Yggdrasil;
using Yggdrasil.Core;
using Yggdrasil.Components;
using Yggdrasil.Mechanics.Chrono;
using Yggdrasil.UI;

using CydeNo.Components;
using CydeNo.Packets;
using CydeNo.Screens;

namespace CydeNo.Core
{
	/// <summary>
	/// A lobby that represents a remote process.
	/// </summary>
	public sealed class RemoteLobby : ILobby
	{
		private object lockObject = new Object();

		/// <summary>
		/// Gets the delay, in seconds, between game state packets.
		/// </summary>
		private float GameStatePacketDelay
		{
			// The expression reduces to one over the rate. At 60 packets per second it gives (60 /
			// 60) / 60 = 1/60 s, about 0.0167 s. At 30 it would give (60 / 30) / 60 = 1/30 s.
			get { return (60f / gameStatePacketsPerSecond) / 60f; }
		}

		private int gameStatePacketsPerSecond = 60;
		private DelayTimer gameStatePacketTimer;

		private Music currentBackgroundMusic;

		/// <summary>
		/// Initializes a new instance of the <see cref="RemoteLobby"/> class.
		/// </summary>
		/// <param name="engine">The engine.</param>
		/// <param name="settings">The settings to use for this lobby.</param>
		public RemoteLobby(GameEngine engine, ClientSettings settings)
		{
			this.Engine   = engine;
			this.Clients  = new LobbyClientList();
			// Field initializers run first, so the timer starts with the 1/60 s delay. Changing
			// gameStatePacketsPerSecond later does not retime this timer.
			this.gameStatePacketTimer = new DelayTimer(GameStatePacketDelay);

			NetClient = new Client(GameEngine.VersionKey);

			// The date is zero-padded and DateTime.Ticks is appended, which keeps two log names
			// from the same day apart.
			NetClient.PacketLogFileName = String.Format("Client_{0:0000}{1:00}{2:00}_{3}.xml",
				DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Ticks);
			NetClient.LogPackets = false;
			NetClient.Settings = settings;
			// Add our packet types.
			NetClient.RegisterPacketType<LobbyInfoPacket>();
			NetClient.RegisterPacketType<LobbyActionPacket>();
			NetClient.RegisterPacketType<GameStatePacket>();
			NetClient.RegisterPacketType<ScriptPacket>();
			NetClient.RegisterPacketType<GameEventPacket>();
			NetClient.RegisterPacketType<ChatPacket>();
			NetClient.RegisterPacketType<PlayerInfoPacket>();

			NetClient.ConnectResponse = (packet) =>
			{
				// Every result other than Success drops this lobby before any alert is shown.
				if (packet.Result != ConnectResult.Success)
					Engine.CurrentLobby = null; // Refused: the client disconnects, and this lobby is done.
				switch (packet.Result)
				{
					// Results with no case below get no alert. For a refusal, the lobby has
					// already been cleared above.
					default: return;
					case ConnectResult.ServerFull:
						PopupScreen.Alert(Engine, "The game lobby is currently full.", null, "OK");
						break;

					case ConnectResult.InvalidPassword:
						PopupScreen.Alert(Engine, "The server password you entered is invalid.", null, "OK");
						break;

					case ConnectResult.IncompatibleVersions:
						PopupScreen.Alert(Engine, "Your version does not match the host's version.", null, "OK");
						break;

					case ConnectResult.HostDenied:
						PopupScreen.Alert(Engine, "You were denied connection by the host.", null, "OK");
						break;

					case ConnectResult.Success:
						// The profile must hold at least one character. LocalClient must also
						// resolve, so Clients needs an entry under NetClient.Key by the time the
						// connect succeeds.
						LocalClient.SelectedCharacter = Engine.Profile.Characters[0];
						LocalClient.SkinName = "Textures/" + Engine.Profile.DefaultSkin;
						
						// This is sent reliably and in order so the host learns this player's skin
						// and character.
						NetClient.SendPacket(new PlayerInfoPacket(LocalClient.SkinName, LocalClient.SelectedCharacter), DeliveryMethod.ReliableOrdered);

						break;
				}
			};
			NetClient.Connected    = (reason) =>
			{
			};
			NetClient.Disconnected = (reason) =>
			{
				if (Host != null) // Only a lobby that the host described has a game to end; a failed connect has none.
					Engine.CurrentLobby.OnGameEnd();
				Engine.ScreenManager.Clear();
				Engine.ScreenManager.AddScreen(new Screens.TitleScreen());
				PopupScreen.Alert(Engine, "You have been disconnected:\n" + (reason ?? "No reason supplied"), null, "OK");
			};
			// NetClient.Connect(engine) is called by whoever sets this lobby up as the engine's CurrentLobby, once its Map is set,
			// so that the host's first LobbyInfoPacket finds the lobby it describes.
		}

		#region ILobby Members

		/// <summary>
		/// Gets or sets the engine.
		/// </summary>
		public GameEngine Engine
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the network stream.
		/// </summary>
		public Client NetClient
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the map id.
		/// </summary>
		public String MapId
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the map.
		/// </summary>
		public GameMap Map
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the type of the game.
		/// </summary>
		public GameType GameType
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the statistics for this game.
		/// </summary>
		public GameStats Stats
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the statistics for the previous game.
		/// </summary>
		public GameStats PreviousGameStats
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the seconds in game.
		/// </summary>
		public float SecondsInGame
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the game has started.
		/// </summary>
		public Boolean GameHasStarted
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the day night cycle.
		/// </summary>
		public DayNightCycle DayNightCycle
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the host client.
		/// </summary>
		public LobbyClient Host
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the remote clients.
		/// </summary>
		public LobbyClientList Clients
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the local client.
		/// </summary>
		public LobbyClient LocalClient
		{
			// The local client must be present in Clients under NetClient.Key, or this lookup
			// fails.
			get { return Clients[NetClient.Key]; }
		}

		/// <summary>
		/// Gets the local client id.
		/// </summary>
		public String LocalClientId
		{
			get { return NetClient.Key; }
		}

		/// <summary>
		/// Gets a value indicating whether the local machine is the host.
		/// </summary>
		public Boolean IsHost
		{
			get { return false; }
		}

		/// <summary>
		/// Adds the player to the game.
		/// </summary>
		/// <param name="client">The client to add.</param>
		/// <param name="isLocal">if set to <c>true</c> if this is the local client.</param>
		public void AddPlayer(LobbyClient client, Boolean isLocal)
		{
			// Clients without a controlled entity are not placed on the map.
			if (client.ControlledEntity == null)
				return;

			// The duplicate guard matches entity ids against the client's Id, so it only holds
			// when the controlled entity carries the same Id as its client.
			if (Map.Entities.Find(entity => entity.Id == client.Id) == null)
				Map.Entities.Add(client.ControlledEntity);
		}

		/// <summary>
		/// Notifies the server that the client is ready.
		/// </summary>
		/// <param name="isReady">if set to <c>true</c> if the client is ready.</param>
		public void SetIsReady(Boolean isReady)
		{
			// The local flag changes first and the host is told afterwards. Both ready and cancel
			// go reliably and in order.
			Clients[NetClient.Key].IsReady = isReady;
			if (isReady)
				NetClient.SendPacket(LobbyActionPacket.ReadiedUp(), DeliveryMethod.ReliableOrdered);
			else
				NetClient.SendPacket(LobbyActionPacket.CancelledReady(), DeliveryMethod.ReliableOrdered);
		}

		/// <summary>
		/// Starts the game.
		/// </summary>
		public void StartGame()
		{
			// First, let's remove all of the players that we'll be re-adding.
			var playerIds = new List<String>();
			// Host must be set here. Removal runs on the outgoing map, before Map is replaced
			// below, so no player entity stays on it.
			playerIds.Add(Host.Id);
			playerIds.AddRange(Clients.Select(client => client.Id));
			Map.Entities.RemoveAll(entity => playerIds.Contains(entity.Id));

			lock (lockObject)
			{
				Map = Engine.Content.Load<GameMap>(MapId.EnsurePrefixed("Data/", false));
			}

			// Select a background song for this map.
			if (String.IsNullOrWhiteSpace(Map.BGMs) == false)
			{
				var backgroundSong = String.Empty;
				// BGMs is a ';'-separated list of music names, and one entry is picked with equal
				// odds.
				var backgroundSongs = Map.BGMs.Split(';');
				// A single name is used directly, without building a Random.
				if (backgroundSongs.Length == 1)
				{
					backgroundSong = backgroundSongs[0];
				}
				else
				{
					var r = new Random();
					backgroundSong = backgroundSongs[r.Next(backgroundSongs.Length)];
				}

				// The track is kept in currentBackgroundMusic so LeaveLobby, Update and OnGameEnd
				// can stop it.
				currentBackgroundMusic = Engine.AudioManager.LoadMusic(backgroundSong.EnsurePrefixed("Music/", false), 1f, 1f);
				currentBackgroundMusic.Play();
			}

			// Players go onto the newly loaded map: the host first, then every client.
			AddPlayer(Host, false);
			foreach (var client in Clients)
			{
				AddPlayer(client, client.Id == LocalClientId);
			}
			Stats = new GameStats();
			GameHasStarted = true;

			Engine.WaitingForInformation = true;

			// This unlocks local input. At this point the local client's entity must exist and
			// carry a FourWayInputComponent.
			LocalClient.ControlledEntity.GetComponent<FourWayInputComponent>().IsLocked = false;

			// Clearing first leaves the in-game screen as the only screen.
			Engine.ScreenManager.Clear();
			Engine.ScreenManager.AddScreen(new Screens.InGameScreen());
		}

		/// <summary>
		/// Attempts to leave the lobby.
		/// </summary>
		public void LeaveLobby()
		{
			// Unlike the other cleanup paths, this one tolerates a null Host, so it can run before
			// the host has been set.
			Map.Entities.RemoveAll(entity => (Host != null && entity.Id == Host.Id) || Clients.Any(client => client.Id == entity.Id));
			if (NetClient != null)
			{
				// LeftLobby is sent before Disconnect so it goes out while the connection is still
				// open.
				NetClient.SendPacket(LobbyActionPacket.LeftLobby(), DeliveryMethod.ReliableOrdered);
				NetClient.Disconnect("Client left lobby");
			}

			Engine.CurrentLobby = null;
			if (currentBackgroundMusic != null)
			{
				currentBackgroundMusic.Stop();
				currentBackgroundMusic = null;
			}
		}

		/// <summary>
		/// Updates this lobby.
		/// </summary>
		/// <param name="delta">The time, in seconds, since the last update.</param>
		public void Update(float delta)
		{
			// Once disconnected, the lobby tears itself down here and returns, so no game state is
			// sent on a closed client.
			if (NetClient.ConnectionState == ConnectionState.Disconnected)
			{
				// The client has disconnected.

				// first get this mess OUT of memory.
				var playerIds = new List<String>();
				// Host must be non-null here as well.
				playerIds.Add(Host.Id);
				playerIds.AddRange(Clients.Select(client => client.Id));
				Map.Entities.RemoveAll(entity => playerIds.Contains(entity.Id));

				Engine.ScreenManager.Clear();
				Engine.ScreenManager.AddScreen(new Screens.TitleScreen());

				// This blocks the calling thread for 250 ms before the lobby is dropped.
				Thread.Sleep(250);
				Engine.CurrentLobby = null;

				if (currentBackgroundMusic != null)
				{
					currentBackgroundMusic.Stop();
					currentBackgroundMusic = null;
				}

				PopupScreen.Alert(Engine, "You have been disconnected.", null, "OK");
				return;
			}

			// Send whatever information the server might need.
			if (gameStatePacketTimer.Update(delta))
			{
				// The false argument has no effect, because SendGameState always sends the local
				// client's state.
				Engine.CurrentLobby.SendGameState(false);
			}

			// We need to do this for all clients.
			var clients = new List<LobbyClient>();
			// Host is included so skin changes apply to its avatar as well as to each client's.
			clients.Add(Host);
			clients.AddRange(Clients);

			foreach (var currentClient in clients)
			{
				var controlledEntity = currentClient.ControlledEntity;
				if (controlledEntity != null)
				{						
					var clientAvatarComponent = controlledEntity.GetComponent<AvatarComponent>();
					// If the skin was changed, load the new base texture.
					if (clientAvatarComponent != null)
					{
						// The texture is reloaded only when its name differs from the prefixed
						// skin name. An unchanged skin costs a string compare per update rather
						// than a load.
						if (!String.IsNullOrWhiteSpace(currentClient.SkinName)
							&& clientAvatarComponent.BaseTexture.Name != currentClient.SkinName.EnsurePrefixed("Textures/", false))
						{
							clientAvatarComponent.BaseTexture = Engine.Content.Load<Texture2D>(currentClient.SkinName.EnsurePrefixed("Textures/", false));
						}
					}
				}
			}
		}

		/// <summary>
		/// Handles the game end.
		/// </summary>
		public void OnGameEnd()
		{
			Engine.ScreenManager.Clear();
			// Stats rotate here: the finished game's stats become PreviousGameStats and a fresh
			// set starts. GameEventPacket assigns the received stats to Stats just before calling
			// this.
			PreviousGameStats = Stats;
			Stats = new GameStats();

			var playerIds = new List<String>();
			// Host must be set.
			playerIds.Add(Host.Id);
			playerIds.AddRange(Clients.Select(client => client.Id));
			// Remove all of the players.
			Map.Entities.RemoveAll(entity => playerIds.Contains(entity.Id));

			// Go back to the lobby.
			Engine.WaitingForInformation = true;

			if (currentBackgroundMusic != null)
			{
				currentBackgroundMusic.Stop();
				currentBackgroundMusic = null;
			}

			// Players are removed above, before the lobby map replaces the game map.
			Map = Engine.Content.Load<GameMap>("Data/lobby");
			// This blocks the calling thread for 250 ms before the lobby screen is added.
			Thread.Sleep(250);
			Engine.ScreenManager.AddScreen(new Screens.LobbyScreen());
		}

		/// <summary>
		/// Gets the client by id.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		public LobbyClient GetClientById(String id)
		{
			// A null, empty or blank id resolves to the host, as does the host's own id. An id
			// that matches nobody yields null.
			if (String.IsNullOrWhiteSpace(id) || Host.Id == id)
				return Host;

			foreach (var other in Clients)
			{
				if (other.Id == id)
				{
					return other;
				}
			}

			return null;
		}

		/// <summary>
		/// Sends the game state.
		/// </summary>
		/// <param name="forceState">if set to <c>true</c> the game state to sent will be forced.</param>
		public void SendGameState(bool forceState)
		{
			NetClient.SendPacket(new GameStatePacket(LocalClient), DeliveryMethod.Standard);
		}

		/// <summary>
		/// Sends a chat message.
		/// </summary>
		/// <param name="message">The message.</param>
		public void SendMessage(string message)
		{
			var packet = new ChatPacket(NetClient.Key, message);
			NetClient.SendPacket(packet, DeliveryMethod.ReliableOrdered);

			Engine.NotificationManager.AddNotification(packet.ToNotification());
		}

		/// <summary>
		/// Gets the team players.
		/// </summary>
		/// <param name="team">The team.</param>
		/// <returns></returns>
		public LobbyClient[] GetTeamPlayers(Team team)
		{
			var players = new List<LobbyClient>();
			if (Host.Team == team)
			{
				players.Add(Host);
			}
			for (int i = 0; i < Clients.Count; i++)
			{
				var client = Clients[i];
				// Null slots in Clients are skipped, but Host must not be null.
				if (client != null && client.Team == team)
				{
					players.Add(client);
				}
			}
			return players.ToArray();
		}
		/// <summary>
		/// Gets the enemy players.
		/// </summary>
		/// <param name="team">The team.</param>
		/// <returns></returns>
		public LobbyClient[] GetEnemyPlayers(Team team)
		{
			var players = new List<LobbyClient>();
			if (Host.Team != team)
			{
				players.Add(Host);
			}
			for (int i = 0; i < Clients.Count; i++)
			{
				var client = Clients[i];
				if (client != null && client.Team != team)
				{
					players.Add(client);
				}
			}
			return players.ToArray();
		}
		/// <summary>
		/// Determines whether the specified player ids are team members.
		/// </summary>
		/// <param name="playerOneId">The player one id.</param>
		/// <param name="playerTwoId">The player two id.</param>
		/// <returns></returns>
		public bool AreTeamMembers(string playerOneId, string playerTwoId)
		{
			var playerOne = GetClientById(playerOneId);
			var playerTwo = GetClientById(playerTwoId);

			// If either player doesn't exist...they won't on team so...
			if (playerOne == null || playerTwo == null)
				return false;

			// Because a blank id resolves to the host, two blank ids count as teammates.
			return (playerOne.Team == playerTwo.Team);
		}
		/// <summary>
		/// Changes the player's team.
		/// </summary>
		/// <param name="newTeam">The new team.</param>
		public void ChangePlayerTeam(Team newTeam)
		{
			// The local copy changes before the host is told.
			var player = Clients[NetClient.Key];

			player.Team = newTeam;

			var packet = LobbyActionPacket.ChangedTeam(newTeam);

			NetClient.SendPacket(packet, DeliveryMethod.ReliableOrdered);
		}

		/// <summary>
		/// Selects the previous team.
		/// </summary>
		public void SelectPreviousTeam()
		{
			// Free team choice is allowed only while teams are supported and the local player is
			// not ready.
			if (GameType.SupportsTeams && LocalClient.IsReady == false)
			{
				ChangePlayerTeam(LocalClient.Team.PreviousTeam());
			}
			else
			{
				// Eek a lobby host can bypass this...should be fine since this shouldn't happen normally...
				var start = Host.Team;
				// Otherwise this walks backwards from the host's team, skipping Team.None, and
				// joins the first team with no players. If every team is occupied, the walk
				// returns to the start and nothing changes.
				var current = Host.Team;
				do
				{
					current = current.PreviousTeam();
					if (current == Team.None)
						current = current.PreviousTeam();

					var teamPlayers = GetTeamPlayers(current);
					if (teamPlayers.Length == 0)
					{
						ChangePlayerTeam(current);
						break;
					}
				} while (start != current);
			}
		}
		/// <summary>
		/// Selects the next team.
		/// </summary>
		public void SelectNextTeam()
		{
			if (GameType.SupportsTeams && LocalClient.IsReady == false)
			{
				ChangePlayerTeam(LocalClient.Team.NextTeam());
			}
			else
			{
				// Eek a lobby host can bypass this...should be fine since this shouldn't happen normally..
				var start = Host.Team;
				var current = Host.Team;
				do
				{
					current = current.NextTeam();
					if (current == Team.None)
						current = current.NextTeam();

					var teamPlayers = GetTeamPlayers(current);
					if (teamPlayers.Length == 0)
					{
						ChangePlayerTeam(current);
						break;
					}
				} while (start != current);
			}
		}

		/// <summary>
		/// Deals damage to a client by another client.
		/// </summary>
		/// <param name="attackerId">The attacker's id.</param>
		/// <param name="targetId">The target's id.</param>
		/// <param name="amount">The amount of damage to deal.</param>
		public void DealDamage(string attackerId, string targetId, int amount)
		{
			var attacker = GetClientById(attackerId);
			var target   = GetClientById(targetId);

			// An id that resolves to no client is treated as an NPC entity id. A blank id never
			// reaches here, because it resolves to the host.
			if (target == null)
			{
				// This must be an NPC.
				DealDamageToNPC(attackerId, targetId, amount);

				return;
			}

			var targetEntity = target.ControlledEntity;
			var targetStats  = targetEntity.GetComponent<StatsComponent>();

			// Damage after defense is floored at zero. An amount of 10 against defense 4 deals 6;
			// against defense 15 it deals 0 and the label reads -0.
			var totalDamage = Math.Max(0, amount - Utilities.FormulaHelper.CalculateDefense(targetEntity));

			// Entities with a DummyComponent keep their health but still show the label.
			if (targetStats != null && targetEntity.HasComponent<DummyComponent>() == false)
				targetStats.Health -= totalDamage;
			
			var floatingLabel = new UI.FloatingLabel(160f, Engine.ScreenRectangle, 0.5f);

			floatingLabel.Font = Engine.Content.Load<BitmapFont>("Fonts/PortLligatSlab_Small");
			floatingLabel.Text = String.Format("-{0}", totalDamage);
			floatingLabel.AutoSize = true;
			// Width and Height are read for positioning below, so this runs after Text and
			// AutoSize are set.
			floatingLabel.Refresh();
			// The label is centred above the entity in screen space. Entity X 500, camera X 300
			// and label width 40 give x = 500 - 300 - 20 = 180. The label's bottom sits at the
			// entity's screen Y.
			floatingLabel.Position = new Point(
				(int)(targetEntity.X - Engine.Camera.X - (floatingLabel.Width / 2)),
				(int)(targetEntity.Y - Engine.Camera.Y - (floatingLabel.Height)));
			FlatStyle.ApplyStyles(floatingLabel, new FlatStyle { TextColor = Color.Red });

			UIEnvironment.AddControl(floatingLabel);
		}
		private void DealDamageToNPC(string attackerId, string targetId, int amount)
		{
			var attacker = GetClientById(attackerId);
			var target   = Map.Entities.Find(entity => entity.Id == targetId);

			if (target == null)
			{
				// Don't throw an exception, just do nothing.
				// The client will get the message saying the NPC is dead, but will ignore it for damage purposes.
				return;
			}

			var targetStats  = target.GetComponent<StatsComponent>();

			// This uses the same formula as for players: max(0, amount - defense).
			var totalDamage = Math.Max(0, amount - Utilities.FormulaHelper.CalculateDefense(target));

			if (targetStats != null && target.HasComponent<DummyComponent>() == false)
				targetStats.Health -= totalDamage;
			
			var floatingLabel = new UI.FloatingLabel(160f, Engine.ScreenRectangle, 0.5f);

			floatingLabel.Font = Engine.Content.Load<BitmapFont>("Fonts/PortLligatSlab_Small");
			floatingLabel.Text = String.Format("-{0}", totalDamage);
			floatingLabel.AutoSize = true;
			floatingLabel.Refresh();
			floatingLabel.Position = new Point(
				(int)(target.X - Engine.Camera.X - (floatingLabel.Width / 2)),
				(int)(target.Y - Engine.Camera.Y - (floatingLabel.Height)));
			FlatStyle.ApplyStyles(floatingLabel, new FlatStyle { TextColor = Color.Red });

			UIEnvironment.AddControl(floatingLabel);
		}

		/// <summary>
		/// Called when a player has died.
		/// </summary>
		/// <param name="deceasedId">The deceased id.</param>
		/// <param name="killerId">The killer id.</param>
		public void OnPlayerDeath(string deceasedId, string killerId)
		{
			// Who died?
			var killer   = GetClientById(killerId);
			// The parameter order is deceased first, killer second. GameEventPacket passes its
			// stored ids swapped to match.
			var deceased = GetClientById(deceasedId);

			// Now we just need to create the proper death notification...

			Engine.NotificationManager.AddNotification(
				new GameNotification
				{
					Message = String.Format("{0} killed {1}", killer.Name, deceased.Name),
					Source = null,
					TimeReceived = DateTime.Now
				});
		}

		#endregion
	}
}
