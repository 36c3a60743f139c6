/*
 * Runs the hosting side of a match. It owns the network server, keeps the host and joined clients
 * as LobbyClient records with one controlled entity each, and pushes lobby info and game-state
 * packets to everyone. Joins and leaves arrive as server events that add or remove a client and
 * its entity on the current map. StartGame loads the chosen map, re-adds the player entities and
 * switches to the in-game screen, while OnGameEnd keeps the stats as PreviousGameStats and returns
 * everyone to the lobby map. Update, called every frame, drives the periodic state broadcast,
 * respawn countdowns and skin reloads, and damage and deaths feed GameStats and respawn timers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolnoLix.Core;
using SolnoLix.Core.Extensions;
using SolnoLix.Core.Utilities;
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Pride;
using Scribe;
using Sloth;
using Sloth.Packets;
using CydeNo.Components;
using CydeNo.Utilities;
using CydeNo.Packets;
using CydeNo.Screens;
using CydeNo.UI;
using Yggdrasil;
using Yggdrasil.Components;
using Yggdrasil.Core;
using Yggdrasil.Mechanics.Chrono;
using Yggdrasil.UI;

namespace CydeNo.Core
{
    public sealed class LocalLobby : ILobby
    {
        private ServerSettings serverSettings;
        private Random random;

        private DelayTimer gameStatePacketTimer;
        private Music currentBackgroundMusic;

        /// <summary>
        /// Works out to 1 / gameStatePacketsPerSecond seconds: 60 / 60 / 60 gives about 0.0167 s,
        /// and 30 per second would give 60 / 30 / 60, about 0.033 s.
        /// </summary>
        private float GameStatePacketDelay { get { return 60f / gameStatePacketsPerSecond / 60f; } }
        private object lockObject = new object();
        private int gameStatePacketsPerSecond = 60;

        public GameEngine Engine { get; set; }
        public Server NetServer { get; set; }
        public string MapId { get; set; }
        public GameMap Map { get; set; }
        public GameType GameType { get; set; }
        public GameStats Stats { get; private set; }
        public GameStats PreviousGameStats { get; private set; }
        public float SecondsInGame { get; set; }
        public bool GameHasStarted { get; set; }
        public DayNightCycle DayNightCycle { get; set; }
        public LobbyClient Host { get; set; }
        public LobbyClientList Clients { get; set; }
        /// <summary>
        /// The host is the local player, so the local client and the host are the same record.
        /// </summary>
        public LobbyClient LocalClient { get { return Host; } }
        public string LocalClientId { get { return NetServer.Key; } }
        public bool IsHost { get { return true; } }

        public LocalLobby(GameEngine engine, int portNumber, string username, string serverPassword)
        {
            Engine = engine;
            Engine.WaitingForInformation = false; // The host waits for no one, whatever a failed join or a lost party left.
            random = new Random();
            // Field initializers run before this body, so gameStatePacketsPerSecond is already 60
            // and the timer's delay is about 1/60 s.
            gameStatePacketTimer = new DelayTimer(GameStatePacketDelay);

            serverSettings = new ServerSettings("lsba", portNumber,
                string.Empty, username, serverPassword, 7, false);
            NetServer = new Server(serverSettings, GameEngine.VersionKey);
            // The tick count is added to the date so that each run's log file gets its own name.
            // Packet logging itself is switched off on the next line.
            NetServer.PacketLogFileName = string.Format("Server_{0:0000}{1:00}{2:00}_{3}.xml", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Ticks);
            NetServer.LogPackets = false;

            NetServer.RegisterPacketType<LobbyActionPacket>();
            NetServer.RegisterPacketType<GameStatePacket>();
            NetServer.RegisterPacketType<ScriptPacket>();
            NetServer.RegisterPacketType<ChatPacket>();
            NetServer.RegisterPacketType<PlayerInfoPacket>();

            // Refuses every connection attempt once StartGame has set GameHasStarted, so players
            // can only join from the lobby.
            NetServer.ConnectCheckCallback = (connectPacket) =>
            {
                return !GameHasStarted;
            };

            // A new client gets an entity keyed by its connection key. The entity has the default
            // skin, fixed starting stats, the default profile's first character and the first team
            // not yet taken. It is placed on the current map, the list is re-sorted, and everyone
            // gets fresh lobby info and a forced game state.
            NetServer.ClientConnected += (sender, args) =>
            {
                ClientConnection connection = args.Client;
                LobbyClient client = null;
                Entity controlledEntity = new Entity(connection.Key);
                controlledEntity.Components.Add(new AvatarComponent(Engine.Content.Load<Texture2D>("Textures/default-skin")));
                controlledEntity.Components.Add(new StatsComponent(0, 0, 1, 1677, 40, 5, 5, 5, 5));
                controlledEntity.Components.Add(new EquipmentComponent());
                controlledEntity.Components.Add(new CollisionComponent(new Rectangle(-12, -12, 24, 20)));
                Clients.Add(client = new LobbyClient()
                {
                    Id = connection.Key,
                    Name = args.Client.Username,
                    IsHost = false,
                    Team = GetUnusedTeam(),
                    ControlledEntity = controlledEntity,
                    SelectedCharacter = PlayerProfile.Default.Characters[0]
                });
                // AddPlayer also spawns the entity at a team marker, so Map must already be loaded
                // and hold a marker for the assigned team.
                AddPlayer(client, false);
                Clients.SortByTeam();
                BroadcastLobbyInfo();
                SendGameState(true);
            };

            // Finds the departing client by connection key and tells the others with a message
            // that leaves out that key. It then drops the client's entity from the map and its
            // record from the list.
            NetServer.ClientDisconnected += (sender, args) =>
            {
                ClientConnection connection = args.Client;
                for (int i = 0; i < Clients.Count; i++)
                    if (Clients[i] != null && Clients[i].Id == connection.Key)
                    {
                        NetServer.Broadcast(new MessagePacket()
                        {
                            Message = string.Format("{0} has disconnected.", Clients[i].Name)
                        }, DeliveryMethod.ReliableOrdered, connection.Key);
                        Map.Entities.RemoveAll(entity => entity.Id == connection.Key);
                        Clients.Remove(Clients[i]);
                        break;
                    }
                // Sent whether or not a record matched, and without the departed key.
                BroadcastLobbyInfo(connection.Key);
            };

            // Host below takes its Id from NetServer.Key, which LocalClientId also returns.
            NetServer.Start(engine);
            Stats = new GameStats();

            Host = new LobbyClient()
            {
                Id = NetServer.Key,
                IsHost = true,
                Name = username,
                Team = Team.One,
                SkinName = Engine.Profile.DefaultSkin
            };
            // Unlike joined clients, the host uses its own profile's first character, skin, stats
            // and equipment. It is the only one given a FourWayInputComponent.
            Host.SelectedCharacter = Engine.Profile.Characters[0];
            Host.ControlledEntity = new Entity(NetServer.Key);
            Host.ControlledEntity.Components.Add(new AvatarComponent(Engine.Content.Load<Texture2D>("Textures/" + Engine.Profile.DefaultSkin)));
            Host.ControlledEntity.Components.Add(new StatsComponent(LocalClient.SelectedCharacter.ExperienceLevel, LocalClient.SelectedCharacter.ExperiencePoints,
                1, 1677, 40, LocalClient.SelectedCharacter.BaseStats));
            Host.ControlledEntity.Components.Add(new EquipmentComponent(LocalClient.SelectedCharacter.Equipment));
            Host.ControlledEntity.Components.Add(new CollisionComponent(new Rectangle(-12, -12, 24, 20)));
            // StartGame later clears IsLocked on this component to let the host move.
            Host.ControlledEntity.Components.Add(new FourWayInputComponent()
            {
                PlayerGamePadIndex = PlayerIndex.One,
                ThumbstickDeadZone = 0.5f,
                IsAssignedToKeyboard = true,
                Speed = 160.0f
            });

            // Clients is assigned last, and the join and leave handlers above read it only when
            // they fire.
            Clients = new LobbyClientList();
        }

        /// <summary>
        /// Lists every Team value except None and the host's team, then strikes each client's team.
        /// With teams One to Four, the host on One and a client on Two, the result is Three. First
        /// throws InvalidOperationException when no team is left.
        /// </summary>
        private Team GetUnusedTeam()
        {
            List<Team> allTeams = ((Team[])Enum.GetValues(typeof(Team))).Where(team => team != Team.None && team != Host.Team).ToList();
            for (int i = 0; i < Clients.Count; i++)
                allTeams.Remove(Clients[i].Team);
            return allTeams.First();
        }

        /// <summary>
        /// Keys passed in are left out of the broadcast.
        /// </summary>
        private void BroadcastLobbyInfo(params string[] excludedClients)
        {
            NetServer.Broadcast(new LobbyInfoPacket(this), DeliveryMethod.ReliableOrdered, excludedClients);
        }

        /// <summary>
        /// Unlike GetClientById, a null or blank id returns null here rather than the host.
        /// </summary>
        private LobbyClient GetPlayer(string id)
        {
            if (id == Host.Id)
                return Host;
            for (int i = 0; i < Clients.Count; i++)
                if (Clients[i].Id == id)
                    return Clients[i];
            return null;
        }

        private Marker PickMarker(IEnumerable<Marker> markers)
        {
            int index;
            // Random.Next excludes its upper bound, so the index runs 0 to Count - 1. With no
            // markers it is 0, and ElementAt throws ArgumentOutOfRangeException.
            index = random.Next(0, markers.Count());
            return markers.ElementAt(index);
        }

        /// <summary>
        /// Gathers the markers whose first Team property names the client's team and places the
        /// entity at a random one. It then clears the respawn state, restores full health, revives
        /// the avatar and forces a reliable state broadcast.
        /// </summary>
        private void SpawnPlayer(LobbyClient client)
        {
            List<Marker> teamMarkers = new List<Marker>();
            string teamName;

            // Reads the map through Engine.CurrentLobby rather than this.Map.
            foreach (Marker marker in Engine.CurrentLobby.Map.Markers)
            {
                teamName = null;
                foreach (KeyValuePair<string, string> property in marker.Properties)
                {
                    if (property.Key == "Team")
                    {
                        teamName = property.Value;
                        break;
                    }
                }

                // Markers with no Team property or a blank one are skipped. Enum.Parse is
                // case-sensitive and throws on a name that is not a Team value.
                if (!string.IsNullOrWhiteSpace(teamName) && client.Team == (Team)Enum.Parse(typeof(Team), teamName))
                    teamMarkers.Add(marker);
            }

            Marker spawnMarker = PickMarker(teamMarkers);
            client.ControlledEntity.Position = spawnMarker.Position;
            client.WaitingToSpawn = false;
            client.SecondsToSpawn = 0.0f;
            StatsComponent stats = client.ControlledEntity.GetComponent<StatsComponent>();
            stats.Health = stats.MaxHealth;
            AvatarComponent avatar = client.ControlledEntity.GetComponent<AvatarComponent>();
            avatar.IsDead = false;
            SendGameState(true);
        }

        public void AddPlayer(LobbyClient client, bool isLocal)
        {
            // Clients without an entity are neither added nor spawned.
            if (client.ControlledEntity == null)
                return;
            
            // An entity with the client's id is added only once, so calling this again just
            // respawns the player.
            if (Map.Entities.Find(entity => entity.Id == client.Id) == null)
                Map.Entities.Add(client.ControlledEntity);

            SpawnPlayer(client);
            StatsComponent stats = client.ControlledEntity.GetComponent<StatsComponent>();
            stats.Health = stats.MaxHealth;
        }

        /// <summary>
        /// Only the host's flag changes here; StartGame checks it together with every client's
        /// flag.
        /// </summary>
        public void SetIsReady(bool isReady)
        {
            Host.IsReady = isReady;
            NetServer.Broadcast(new LobbyInfoPacket(Engine.CurrentLobby), DeliveryMethod.ReliableOrdered);
        }

        public void StartGame()
        {
            // The game starts only when the host and every client are ready; otherwise the call
            // does nothing.
            if (!Host.IsReady)
                return;
            foreach (LobbyClient client in Clients)
                if (!client.IsReady)
                    return;

            List<string> playerIds = new List<string>();
            playerIds.Add(Host.Id);
            playerIds.AddRange(Clients.Select(client => client.Id));

            // Player entities are removed from the old map before it is replaced, and AddPlayer
            // below puts each one into the newly loaded map.
            Map.Entities.RemoveAll(entity => playerIds.Contains(entity.Id));

            Map = Engine.Content.Load<GameMap>(MapId.EnsurePrefixed("Data/"));

            string bgm;
            string[] bgmOptions;
            // BGMs holds one or more track names separated by semicolons. One entry is used
            // directly; otherwise one is picked at random, so "a;b;c" splits into three and
            // Next(3) returns 0 to 2.
            if (!string.IsNullOrWhiteSpace(Map.BGMs))
            {
                bgm = string.Empty;
                bgmOptions = Map.BGMs.Split(';');
                if (bgmOptions.Length == 1)
                    bgm = bgmOptions[0];
                else
                {
                    Random rnd = new Random();
                    bgm = bgmOptions[rnd.Next(bgmOptions.Length)];
                }
                currentBackgroundMusic = Engine.AudioManager.LoadMusic(bgm.EnsurePrefixed("Music/"));
                currentBackgroundMusic.Play();
            }

            AddPlayer(Host, true);
            foreach (LobbyClient client in Clients)
                AddPlayer(client, false);

            // Stats and the clock restart only after the players are placed.
            Stats = new GameStats();
            SecondsInGame = 0;
            // The start notice goes out before the forced state. GameHasStarted is set only after
            // both, and from then on ConnectCheckCallback refuses new joins.
            NetServer.Broadcast(LobbyActionPacket.StartedGame(), DeliveryMethod.ReliableOrdered);
            SendGameState(true);
            GameHasStarted = true;
            // The host entity must carry a FourWayInputComponent, as the constructor adds, or this
            // call throws.
            LocalClient.ControlledEntity.GetComponent<FourWayInputComponent>().IsLocked = false;
            Engine.ScreenManager.Clear();
            Engine.ScreenManager.AddScreen(new InGameScreen());
        }

        public void LeaveLobby()
        {
            // Removes the host's and clients' entities and notifies the clients while the server
            // is still running. Only then does it stop the server and return to the title screen.
            Map.Entities.RemoveAll(entity => entity.Id == Host.Id || Clients.Any(client => client.Id == entity.Id));
            NetServer.Broadcast(LobbyActionPacket.LeftLobby(), DeliveryMethod.ReliableOrdered);
            Engine.ScreenManager.Clear();
            NetServer.Stop();
            Engine.CurrentLobby = null;
            Engine.ScreenManager.Clear();
            Engine.ScreenManager.AddScreen(new TitleScreen());

            // Music exists only if StartGame found BGMs on the map.
            if (currentBackgroundMusic != null)
            {
                currentBackgroundMusic.Stop();
                currentBackgroundMusic = null;
            }
        }

        public void Update(float delta)
        {
            SecondsInGame += delta;
            // When the timer's Update returns true, a non-forced state broadcast goes out.
            if (gameStatePacketTimer.Update(delta))
                Engine.CurrentLobby.SendGameState(false);

            // The host is handled first, then each joined client.
            List<LobbyClient> clients = new List<LobbyClient>();
            clients.Add(Host);
            clients.AddRange(Clients);

            foreach (LobbyClient client in clients)
            {
                // Only positive countdowns tick, so the -100 that OnPlayerDeath sets when lives
                // run out leaves the player unspawned. A countdown that reaches zero or below
                // respawns the player on that frame.
                if (client.SecondsToSpawn > 0)
                {
                    client.SecondsToSpawn -= delta;
                    if (client.SecondsToSpawn <= 0.0f)
                    {
                        client.SecondsToSpawn = 0.0f;
                        SpawnPlayer(client);
                    }
                }

                Entity entity = client.ControlledEntity;
                if (entity != null)
                {
                    AvatarComponent avatar = entity.GetComponent<AvatarComponent>();
                    // Reloads the avatar texture when the client's SkinName, prefixed with
                    // Textures/, differs from the loaded texture's name. A blank SkinName keeps
                    // the current texture.
                    if (avatar != null && !string.IsNullOrWhiteSpace(client.SkinName) &&
                        avatar.BaseTexture.Name != client.SkinName.EnsurePrefixed("Textures/"))
                    {
                        avatar.BaseTexture = Engine.Content.Load<Texture2D>(client.SkinName.EnsurePrefixed("Textures/"));
                    }
                }
            }
        }

        public void OnGameEnd()
        {
            // Sends the final stats first, then keeps them as PreviousGameStats and starts an
            // empty set.
            NetServer.Broadcast(GameEventPacket.GameEnded(Stats), DeliveryMethod.ReliableOrdered);
            Engine.ScreenManager.Clear();
            PreviousGameStats = Stats;
            Stats = new GameStats();

            List<string> playerIds = new List<string>();
            playerIds.Add(Host.Id);
            playerIds.AddRange(Clients.Select(client => client.Id));
            // Player entities leave the finished map before the lobby map is loaded.
            Map.Entities.RemoveAll(entity => playerIds.Contains(entity.Id));

            if (currentBackgroundMusic != null)
            {
                currentBackgroundMusic.Stop();
                currentBackgroundMusic = null;
            }

            Map = Engine.Content.Load<GameMap>("Data/lobby");
            // Everyone must ready up again before StartGame will run.
            Host.IsReady = false;
            foreach (LobbyClient client in Clients)
            {
                client.IsReady = false;
                AddPlayer(client, false);
            }
            NetServer.Broadcast(new LobbyInfoPacket(this), DeliveryMethod.ReliableOrdered);
            // Blocks the calling thread for 250 ms after the lobby broadcast, before the lobby
            // screen is added.
            System.Threading.Thread.Sleep(250);
            Engine.ScreenManager.AddScreen(new LobbyScreen());
            // The host is added last, after the lobby screen is pushed.
            AddPlayer(LocalClient, true);
        }

        public LobbyClient GetClientById(string id)
        {
            // A null or blank id resolves to the host, so a caller without an id acts as the host.
            if (string.IsNullOrWhiteSpace(id) || Host.Id == id)
                return Host;
            foreach (LobbyClient client in Clients)
                if (client.Id == id)
                    return client;
            return null;
        }

        public void SendGameState(bool forceState)
        {
            // Forced states go reliable and ordered; the periodic ones from Update use Standard
            // delivery.
            NetServer.Broadcast(new GameStatePacket(Engine, forceState), forceState ? DeliveryMethod.ReliableOrdered : DeliveryMethod.Standard);
        }

        public void SendMessage(string message)
        {
            ChatPacket packet = new ChatPacket(NetServer.Key, message);
            // In team games the enemy players' ids are passed as exclusions, so only teammates
            // receive the chat. The host shows its own message through the notification manager.
            if (GameType.SupportsTeams)
                NetServer.Broadcast(packet, DeliveryMethod.ReliableOrdered,
                    GetEnemyPlayers(LocalClient.Team).Select(client => client.Id).ToArray());
            else
                NetServer.Broadcast(packet, DeliveryMethod.ReliableOrdered);
            Engine.NotificationManager.AddNotification(packet.ToNotification());
        }

        /// <summary>
        /// Includes the host when it is on the team, so the host's own team never counts as empty
        /// in the team searches below.
        /// </summary>
        public LobbyClient[] GetTeamPlayers(Team team)
        {
            List<LobbyClient> teamPlayers = new List<LobbyClient>();
            if (Host.Team == team)
                teamPlayers.Add(Host);
            for (int i = 0; i < Clients.Count; i++)
                if (Clients[i] != null && Clients[i].Team == team)
                    teamPlayers.Add(Clients[i]);
            return teamPlayers.ToArray();
        }

        /// <summary>
        /// Works like GetTeamPlayers in reverse: it takes the host and each client not on the given
        /// team.
        /// </summary>
        public LobbyClient[] GetEnemyPlayers(Team team)
        {
            List<LobbyClient> enemyPlayers = new List<LobbyClient>();
            if (Host.Team != team)
                enemyPlayers.Add(Host);
            for (int i = 0; i < Clients.Count; i++)
                if (Clients[i] != null && Clients[i].Team != team)
                    enemyPlayers.Add(Clients[i]);
            return enemyPlayers.ToArray();
        }

        /// <summary>
        /// Blank ids resolve to the host through GetClientById, and an unknown id makes the result
        /// false.
        /// </summary>
        public bool AreTeamMembers(string playerOneId, string playerTwoId)
        {
            LobbyClient playerOne = GetClientById(playerOneId);
            LobbyClient playerTwo = GetClientById(playerTwoId);
            if (playerOne == null || playerTwo == null)
                return false;
            return playerOne.Team == playerTwo.Team;
        }

        public void ChangePlayerTeam(Team newTeam)
        {
            Host.Team = newTeam;
            BroadcastLobbyInfo();
        }

        /// <summary>
        /// In a team game, before the host is ready, the host simply steps to the previous team.
        /// Otherwise it walks backwards to the first team with no players and joins it. If a full
        /// cycle finds none, the team stays unchanged.
        /// </summary>
        public void SelectPreviousTeam()
        {
            if (GameType.SupportsTeams && !LocalClient.IsReady)
            {
                ChangePlayerTeam(TeamHelper.PreviousTeam(Host.Team));
                return;
            }

            Team initialTeam = Host.Team;
            Team testingTeam = Host.Team;
            do
            {
                // A step that lands on None takes one more step, so None is never chosen.
                testingTeam = TeamHelper.PreviousTeam(testingTeam);
                if (testingTeam == Team.None)
                    testingTeam = TeamHelper.PreviousTeam(testingTeam);
                LobbyClient[] teamPlayers = GetTeamPlayers(testingTeam);
                if (teamPlayers.Length == 0)
                {
                    ChangePlayerTeam(testingTeam);
                    break;
                }
            }
            while (initialTeam != testingTeam);
        }

        /// <summary>
        /// Runs the same search as SelectPreviousTeam, forward. With teams One to Four, the host on
        /// One and a client on Two, Two is occupied and Three is empty, so the host moves to Three.
        /// </summary>
        public void SelectNextTeam()
        {
            if (GameType.SupportsTeams && !LocalClient.IsReady)
            {
                ChangePlayerTeam(TeamHelper.NextTeam(Host.Team));
                return;
            }

            Team initialTeam = Host.Team;
            Team testingTeam = Host.Team;
            do
            {
                testingTeam = TeamHelper.NextTeam(testingTeam);
                if (testingTeam == Team.None)
                    testingTeam = TeamHelper.NextTeam(testingTeam);
                LobbyClient[] teamPlayers = GetTeamPlayers(testingTeam);
                if (teamPlayers.Length == 0)
                {
                    ChangePlayerTeam(testingTeam);
                    break;
                }
            }
            while (initialTeam != testingTeam);
        }

        public void DealDamage(string attackerId, string targetId, int amount)
        {
            // A blank target id resolves to the host. A target id that matches no LobbyClient is
            // handled by DealDamageToNPC.
            LobbyClient attacker = GetClientById(attackerId);
            LobbyClient target = GetClientById(targetId);
            if (target == null)
            {
                DealDamageToNPC(attackerId, targetId, amount);
                return;
            }

            Entity entity = target.ControlledEntity;
            StatsComponent stats = entity.GetComponent<StatsComponent>();
            // Defense is subtracted and the result floored at zero: amount 30 against defense 12
            // deals 18, and against defense 40 deals 0.
            int damage = Math.Max(0, amount - FormulaHelper.CalculateDefense(entity));
            // Entities with a DummyComponent lose no health but still show the damage label.
            if (stats != null && !entity.HasComponent<DummyComponent>())
                stats.Health -= damage;
            FloatingLabel floatingLabel = new FloatingLabel(160, Engine.ScreenRectangle, 0.5f)
            {
                Font = Engine.Content.Load<BitmapFont>("Fonts/PortLligatSlab_Small"),
                Text = string.Format("-{0}", damage),
                AutoSize = true
            };
            floatingLabel.Refresh();
            // Centers the label horizontally on the entity and puts its bottom at the entity's Y.
            // Subtracting the camera position converts world space to screen space.
            floatingLabel.Position = new Point((int)(entity.X - Engine.Camera.X - floatingLabel.Width / 2), (int)(entity.Y - Engine.Camera.Y - floatingLabel.Height));
            FlatStyle.ApplyStyles(floatingLabel, new FlatStyle()
            {
                TextColor = Color.Red
            });
            UIEnvironment.AddControl(floatingLabel);

            // Any hit that leaves health at or below zero counts as a death, including a 0-damage
            // hit on an entity already at 0.
            if (stats.Health <= 0)
                OnPlayerDeath(target.Id, attacker.Id);
        }

        /// <summary>
        /// Applies the same damage and label steps as DealDamage to a map entity found by id. An id
        /// that matches no entity is ignored, and this path only lowers health and shows the label.
        /// </summary>
        private void DealDamageToNPC(string attackerId, string targetId, int amount)
        {
            LobbyClient attacker = GetClientById(attackerId);
            Entity entity = Map.Entities.Find(e => e.Id == targetId);
            if (entity == null)
                return;

            StatsComponent stats = entity.GetComponent<StatsComponent>();
            int damage = Math.Max(0, amount - FormulaHelper.CalculateDefense(entity));
            if (stats != null && !entity.HasComponent<DummyComponent>())
                stats.Health -= damage;
            FloatingLabel floatingLabel = new FloatingLabel(160, Engine.ScreenRectangle, 0.5f)
            {
                Font = Engine.Content.Load<BitmapFont>("Fonts/PortLligatSlab_Small"),
                Text = string.Format("-{0}", damage),
                AutoSize = true
            };
            floatingLabel.Refresh();
            floatingLabel.Position = new Point((int)(entity.X - Engine.Camera.X - floatingLabel.Width / 2), (int)(entity.Y - Engine.Camera.Y - floatingLabel.Height));
            FlatStyle.ApplyStyles(floatingLabel, new FlatStyle()
            {
                TextColor = Color.Red
            });
            UIEnvironment.AddControl(floatingLabel);
        }

        public void OnPlayerDeath(string deceasedId, string killerId)
        {
            // Resolves both ids with GetPlayer, so blank or unknown ids become null.
            OnPlayerDeath(GetPlayer(deceasedId), GetPlayer(killerId));
        }

        public void OnPlayerDeath(LobbyClient deceased, LobbyClient killer)
        {
            GameTypeSetting respawnSetting = GameType.GetSettingByKey("respawn");
            // The respawn delay defaults to 9 s. A respawn setting's value is cast to int and
            // raised to at least 0.1 s, so a setting of 0 respawns after 0.1 s.
            float respawnTime = 9.0f;
            if (respawnSetting != null)
                respawnTime = Math.Max((int)respawnSetting.CurrentValue, 0.1f);

            Stats.AddKill(killer.Id, deceased.Id);
            Stats.AddDeath(deceased.Id);

            GameTypeSetting livesSetting = GameType.GetSettingByKey("lives");
            // Once the death count reaches the lives setting, the delay becomes -100, which Update
            // never counts down. With lives 3, the third death leaves the player out.
            if (livesSetting != null && Stats.GetDeathCount(deceased.Id) >= (int)livesSetting.CurrentValue)
            {
                respawnTime = -100.0f;
            }

            deceased.WaitingToSpawn = true;
            // Update's countdown reads these two fields, and SpawnPlayer clears them.
            deceased.SecondsToSpawn = respawnTime;
            NetServer.Broadcast(GameEventPacket.PlayerDied(killer, deceased), DeliveryMethod.ReliableSequenced);
            AvatarComponent avatar = deceased.ControlledEntity.GetComponent<AvatarComponent>();
            avatar.IsDead = true;
            avatar.LocalPlayerIsDead = Engine.CurrentLobby.LocalClient.IsDead;

            Engine.NotificationManager.AddNotification(new GameNotification()
            {
                Message = string.Format("{0} killed {1}", killer.Name, deceased.Name),
                Source = null,
                TimeReceived = DateTime.Now
            });
        }
    }
}
