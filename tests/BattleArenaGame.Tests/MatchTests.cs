using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using CydeNo.Components;
using CydeNo.Core;
using CydeNo.Data;
using CydeNo.Screens;
using CydeNo.Utilities;
using Sloth;
using SolnoLix.Core.Math;
using Xunit;

namespace BattleArenaGame.Tests
{
    /// <summary>
    /// A match (G8) and its stats (G9): a host's LocalLobby and a client's RemoteLobby, each in a GameEngine of its own,
    /// joined over 127.0.0.1 in the test process, played with the keys (both engines read the one keyboard, so a key
    /// reaches only the engines whose frames run while it is held).
    /// </summary>
    public class MatchTests
    {
        /// <summary>Runs a frame of the engine with its window focused, as the window of each player's own machine is
        /// (two windows on one display share the one focus).</summary>
        private static void Frame(GameEngine engine)
        {
            var platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(engine);
            platform.GetType().GetProperty("IsActive").SetValue(platform, true);
            engine.Frames(1);
        }

        /// <summary>Presses and releases a key over two frames of the engine.</summary>
        private static void Tap(GameEngine engine, Keys key)
        {
            GameHost.HoldKeys(key);
            Frame(engine);
            GameHost.HoldKeys();
            Frame(engine);
        }

        /// <summary>Runs frames of the given engines until the condition holds; false when the time is up.</summary>
        private static bool RunUntil(Func<bool> condition, double seconds, params GameEngine[] engines)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                    return false;
                foreach (var engine in engines)
                    Frame(engine);
                GameHost.RunQueuedWork(); // the content that packets load on the network threads
                Thread.Sleep(2);
            }
            return true;
        }

        /// <summary>Hosts a party as CreateLobbyScreen does.</summary>
        private static LocalLobby HostParty(GameEngine engine, int port, GameType gameType)
        {
            var lobby = new LocalLobby(engine, port, "Host", "");
            engine.CurrentLobby = lobby;
            lobby.GameType = gameType;
            lobby.MapId = "arena_map1";
            lobby.Map = engine.Content.Load<GameMap>("Data/lobby");
            lobby.AddPlayer(lobby.LocalClient, true);
            engine.ScreenManager.AddScreen(new LobbyScreen());
            return lobby;
        }

        /// <summary>Joins a party as JoinLobbyScreen does.</summary>
        private static RemoteLobby JoinParty(GameEngine engine, int port)
        {
            var lobby = new RemoteLobby(engine, new ClientSettings("lsba", "127.0.0.1", port, "", "Client"));
            engine.CurrentLobby = lobby;
            lobby.GameType = GameTypes.Deathmatch;
            lobby.MapId = "arena_map1";
            lobby.Map = engine.Content.Load<GameMap>("Data/lobby");
            engine.WaitingForInformation = true;
            lobby.NetClient.Connect(engine);
            return lobby;
        }

        /// <summary>The client joins (and picks a team), both players ready up and the host starts the match on
        /// arena_map1; both show InGameScreen.</summary>
        private static void StartMatch(GameEngine host, LocalLobby lobby, GameEngine join, RemoteLobby remote, Team? clientTeam = null)
        {
            Assert.True(RunUntil(() => lobby.Clients.Count == 1 && remote.Clients.Any(c => c.Id == remote.LocalClientId), 10, host, join), "the client did not join");
            if (clientTeam.HasValue)
            {
                remote.ChangePlayerTeam(clientTeam.Value);
                Assert.True(RunUntil(() => lobby.Clients[0].Team == clientTeam.Value, 5, host, join));
            }
            remote.SetIsReady(true);
            Assert.True(RunUntil(() => lobby.Clients[0].IsReady, 5, host, join));
            lobby.SetIsReady(true);
            lobby.StartGame();
            Assert.True(RunUntil(() => remote.GameHasStarted && !join.WaitingForInformation, 10, host, join), "the client did not start the match");
            Assert.IsType<InGameScreen>(host.Screens().Single());
            Assert.IsType<InGameScreen>(join.Screens().Single());
        }

        /// <summary>Holds a key while the frames of the engine run until the condition holds.</summary>
        private static void HoldUntil(Keys key, GameEngine engine, Func<bool> condition)
        {
            GameHost.HoldKeys(key);
            RunUntil(condition, 8, engine);
            GameHost.HoldKeys();
            Frame(engine);
            Frame(engine);
        }

        private static void Leave(params GameEngine[] engines)
        {
            RunUntil(() => false, 0.5, engines); // what is in flight (the script of a last swing) lands before the lobbies close
            GameHost.Close(engines);
        }

        private static Yggdrasil.UI.Panel PanelOf(GameStatsScreen screen)
        {
            return (Yggdrasil.UI.Panel)typeof(GameStatsScreen).GetProperty("Panel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(screen);
        }

        /// <summary>The end-of-match GameStatsScreen of the engine once it has loaded (the client's is added by its network thread).</summary>
        private static GameStatsScreen FinalStats(GameEngine engine)
        {
            try
            {
                var screen = engine.Screens().OfType<GameStatsScreen>().SingleOrDefault();
                // title, scores, player stats and "Return To Lobby", the last control LoadContent adds
                return screen != null && PanelOf(screen).Controls.Count() == 4 ? screen : null;
            }
            catch (InvalidOperationException) { return null; } // the list changed while read
            catch (ArgumentException) { return null; }
        }

        /// <summary>The rows GameStatsScreen shows: each player's name followed by the kills, deaths and K/D labels.</summary>
        private static string[] ShownRows(GameStatsScreen screen)
        {
            var panel = PanelOf(screen);
            var scores = panel.Controls.OfType<Yggdrasil.UI.ContainerControl>().First();
            var rows = scores.Controls.Where(c => c.Y > scores.Controls.First().Y).GroupBy(c => c.Y).OrderBy(g => g.Key);
            return rows.Select(row => string.Join(" ", row.OrderBy(c => c.X).Select(c => c.Text))).ToArray();
        }

        /// <summary>
        /// Both players walk down (arrows) from their spawn markers into the open row 2 of arena_map1 and the host turns
        /// east, towards the client; with a distance, the host walks up to the client.
        /// </summary>
        private static void FaceEachOther(GameEngine host, LocalLobby lobby, GameEngine join, RemoteLobby remote, float hostX)
        {
            var hostEntity = lobby.Host.ControlledEntity;
            HoldUntil(Keys.Down, host, () => hostEntity.Y >= 80);
            HoldUntil(Keys.Down, join, () => remote.LocalClient.ControlledEntity.Y >= 80);
            Assert.True(RunUntil(() => lobby.Clients[0].ControlledEntity.Y >= 76, 3, host, join));
            Tap(host, Keys.Right);
            HoldUntil(Keys.Right, host, () => hostEntity.X >= hostX);
            Assert.Equal(Direction.East, hostEntity.GetComponent<AvatarComponent>().Facing);
        }

        /// <summary>
        /// The host attacks the client with the key (Right Control: crossbow, Right Alt: sword) whenever the last action
        /// is over, until the condition holds (checked after each attack); a client back at its marker walks down again.
        /// </summary>
        private static bool AttackUntil(GameEngine host, LocalLobby lobby, GameEngine join, RemoteLobby remote, Keys attack, Func<bool> condition)
        {
            var avatar = lobby.Host.ControlledEntity.GetComponent<AvatarComponent>();
            var client = lobby.Clients[0];
            var ownEntity = remote.LocalClient.ControlledEntity;
            return RunUntil(() =>
            {
                if (client.WaitingToSpawn || (avatar.CurrentAction != null && !avatar.CurrentAction.IsFinished))
                    return false;
                if (ownEntity.Y < 76 || client.ControlledEntity.Y < 76)
                {
                    HoldUntil(Keys.Down, join, () => ownEntity.Y >= 80);
                    RunUntil(() => client.ControlledEntity.Y >= 76, 3, host, join);
                    return false;
                }
                var clientStats = client.ControlledEntity.GetComponent<StatsComponent>();
                int before = clientStats.Health;
                Tap(host, attack);
                RunUntil(() => clientStats.Health != before || client.WaitingToSpawn, 2, host, join);
                return condition();
            }, 60, host, join);
        }

        [Fact]
        public void AStateOfAnEntityThatIsNoPlayerKeepsTheClientInStep_ADroppedConnectionLeavesNoAvatarBehind()
        {
            GameHost.NewHome();
            var host = GameHost.Start();
            var join = GameHost.Start();
            try
            {
                int port = GameHost.FreePort();
                var lobby = HostParty(host, port, GameTypes.Deathmatch);
                var remote = JoinParty(join, port);
                Assert.True(RunUntil(() => lobby.Clients.Count == 1 && remote.Clients.Any(c => c.Id == remote.LocalClientId), 10, host, join), "the client did not join");

                // An entity with stats that is no player's (an NPC) stands on both maps, ahead of the players.
                lobby.Map.Entities.Insert(0, new Yggdrasil.Components.Entity("npc"));
                lobby.Map.Entities[0].Components.Add(new StatsComponent());
                remote.Map.Entities.Insert(0, new Yggdrasil.Components.Entity("npc"));
                remote.Map.Entities[0].Components.Add(new StatsComponent());
                join.WaitingForInformation = true;
                lobby.Host.ControlledEntity.X += 40;
                lobby.SendGameState(true);
                Assert.True(RunUntil(() => !join.WaitingForInformation && remote.Host.ControlledEntity.X == lobby.Host.ControlledEntity.X, 5, host, join),
                    "the client did not take the host's state");

                // The client's connection ends without a word: the host keeps no avatar of it.
                string clientId = lobby.Clients[0].Id;
                remote.NetClient.Disconnect("lost");
                Assert.True(RunUntil(() => lobby.Clients.Count == 0, 10, host), "the host did not see the client go");
                Assert.DoesNotContain(lobby.Map.Entities, entity => entity.Id == clientId);
            }
            finally
            {
                Leave(join, host);
            }
        }

        [Fact]
        public void HostHitsTheJoinedClientWithCrossbowAndSwordUntilTheKillLimitEndsTheMatch()
        {
            GameHost.NewHome();
            var host = GameHost.Start();
            var join = GameHost.Start();
            try
            {
                var gameType = GameTypes.Deathmatch;
                gameType.GetSettingByKey("kills").CurrentIndex = 1; // 5 kills
                gameType.GetSettingByKey("respawn").CurrentIndex = 0;
                int port = GameHost.FreePort();
                var lobby = HostParty(host, port, gameType);
                var remote = JoinParty(join, port);
                StartMatch(host, lobby, join, remote);

                var client = lobby.Clients[0];
                var clientStats = client.ControlledEntity.GetComponent<StatsComponent>();
                var ownStats = remote.LocalClient.ControlledEntity.GetComponent<StatsComponent>();
                var boltDamage = host.Content.Load<Item>("Data/crossbow").WeaponDamage - FormulaHelper.CalculateDefense(client.ControlledEntity);
                var swordDamage = FormulaHelper.CalculateDamage(lobby.Host.ControlledEntity, client.ControlledEntity) - FormulaHelper.CalculateDefense(client.ControlledEntity);
                Assert.Equal(12, boltDamage);  // the crossbow's weapon-damage, no armour
                Assert.Equal(20, swordDamage); // wood_sword's 10 * (1 + strength 17 / 10)
                var wearer = new Yggdrasil.Components.Entity("wearer");
                wearer.Components.Add(new EquipmentComponent());
                wearer.GetComponent<EquipmentComponent>()[EquipmentSlot.Body] = new ItemInstance { Data = new Item { ArmorDefense = 3, StatModifiers = new StatSet { Endurance = 5 } } };
                Assert.Equal(3, FormulaHelper.CalculateDefense(wearer)); // worn armour takes its armor-defense off each hit, not the endurance it adds
                int max = clientStats.MaxHealth;

                // A bolt across the arena takes the crossbow's damage, on the host and (mirrored) on the client.
                FaceEachOther(host, lobby, join, remote, 0);
                Assert.True(AttackUntil(host, lobby, join, remote, Keys.RightControl, () => clientStats.Health < max), "no bolt hit");
                Assert.Equal(max - boltDamage, clientStats.Health);
                Assert.True(RunUntil(() => ownStats.Health == max - boltDamage, 3, host, join), "the client did not see its damage");

                // The host walks up to the client and swings the sword until its 5th kill ends the match.
                HoldUntil(Keys.Right, host, () => lobby.Host.ControlledEntity.X >= 692);
                bool swordSeen = false;
                Assert.True(AttackUntil(host, lobby, join, remote, Keys.RightAlt, () =>
                {
                    if (!swordSeen)
                    {
                        Assert.Equal(max - boltDamage - swordDamage, clientStats.Health);
                        swordSeen = true;
                    }
                    return lobby.PreviousGameStats != null;
                }), string.Format("the kill limit did not end the match: kills {0}, client health {1}",
                    lobby.Stats.GetTotalKillCount(lobby.Host.Id, true), clientStats.Health));

                // The host's 5th kill ended the match: both show GameStatsScreen over the lobby again.
                Assert.True(RunUntil(() => FinalStats(join) != null, 10, host, join), "the client shows no GameStatsScreen");
                Assert.NotNull(FinalStats(host));
                Assert.Equal(5, lobby.PreviousGameStats.GetTotalKillCount(lobby.Host.Id, true));
                Assert.Equal(5, lobby.PreviousGameStats.GetDeathCount(client.Id));
                Assert.Equal(5, remote.PreviousGameStats.GetTotalKillCount(lobby.Host.Id, true));
                Assert.Equal(5, remote.PreviousGameStats.GetDeathCount(client.Id));
            }
            finally
            {
                Leave(join, host);
            }
        }

        [Fact]
        public void GameStatsScreenShowsEachPlayersKillsAndDeathsDuringAndAfterTheMatch()
        {
            GameHost.NewHome();
            var host = GameHost.Start();
            var join = GameHost.Start();
            try
            {
                var gameType = GameTypes.Deathmatch;
                gameType.GetSettingByKey("kills").CurrentIndex = 0;     // unlimited
                gameType.GetSettingByKey("timelimit").CurrentIndex = 1; // 1 minute
                gameType.GetSettingByKey("respawn").CurrentIndex = 5;   // 5 seconds
                int port = GameHost.FreePort();
                var lobby = HostParty(host, port, gameType);
                var remote = JoinParty(join, port);
                StartMatch(host, lobby, join, remote);
                var client = lobby.Clients[0];
                FaceEachOther(host, lobby, join, remote, 692);
                Assert.True(AttackUntil(host, lobby, join, remote, Keys.RightAlt, () => lobby.Stats.GetDeathCount(client.Id) == 1));
                // More sword hits on the body where it fell count no further kill or death.
                var hostAvatar = lobby.Host.ControlledEntity.GetComponent<AvatarComponent>();
                for (int i = 0; i < 3; i++)
                {
                    Assert.True(RunUntil(() => hostAvatar.CurrentAction == null || hostAvatar.CurrentAction.IsFinished, 2, host, join));
                    Tap(host, Keys.RightAlt);
                }
                Assert.True(client.WaitingToSpawn);
                Assert.Equal(1, lobby.Stats.GetTotalKillCount(lobby.Host.Id, true));
                Assert.Equal(1, lobby.Stats.GetDeathCount(client.Id));
                var expected = new[] { "Host 1 0 1", "Client 0 1 0" }; // Player, Kills, Deaths, K/D; team One, then team Two

                // Tab on the client: the running stats, as the host's game state packets brought them.
                Assert.True(RunUntil(() => remote.Stats.GetDeathCount(client.Id) == 1, 3, host, join));
                GameHost.HoldKeys(Keys.Tab);
                Frame(join); Frame(join);
                Assert.Equal(expected, ShownRows(join.Screens().OfType<GameStatsScreen>().Single()));
                GameHost.HoldKeys();
                Frame(join); Frame(join);
                Assert.IsType<InGameScreen>(join.Screens().Single());

                // The match reaches its minute: the host and the client show the final stats over their lobbies.
                lobby.SecondsInGame = 59.5f;
                Assert.True(RunUntil(() => FinalStats(join) != null, 5, host, join), "the time limit did not end the match on the client");
                Assert.Equal(expected, ShownRows(FinalStats(host)));
                Assert.Equal(expected, ShownRows(FinalStats(join)));
                // Right Shift returns both from the stats to the lobby, where the client stands again at the spot the
                // host spawned it on (the host's lobby map holds it).
                Tap(host, Keys.RightShift);
                Tap(join, Keys.RightShift);
                Assert.IsType<LobbyScreen>(host.Screens().Single());
                Assert.IsType<LobbyScreen>(join.Screens().Single());
                Assert.Contains(client.ControlledEntity, lobby.Map.Entities);
                var own = remote.LocalClient.ControlledEntity;
                Assert.True(RunUntil(() => own.Position == client.ControlledEntity.Position, 3, host, join),
                    "the client stands at " + own.Position + ", the host put it at " + client.ControlledEntity.Position);
            }
            finally
            {
                Leave(join, host);
            }
        }

        [Fact]
        public void LastManStandingEndsWhenTheOthersHaveLostTheirLivesAndTheDeadStayDead()
        {
            GameHost.NewHome();
            var host = GameHost.Start();
            var join = GameHost.Start();
            try
            {
                var gameType = GameTypes.LastManStanding;
                gameType.GetSettingByKey("lives").CurrentIndex = 1;
                gameType.GetSettingByKey("respawn").CurrentIndex = 0;
                int port = GameHost.FreePort();
                var lobby = HostParty(host, port, gameType);
                var remote = JoinParty(join, port);
                StartMatch(host, lobby, join, remote);
                var client = lobby.Clients[0];
                FaceEachOther(host, lobby, join, remote, 692);
                float secondsToSpawn = 0;
                Assert.True(AttackUntil(host, lobby, join, remote, Keys.RightAlt, () =>
                {
                    if (client.WaitingToSpawn)
                        secondsToSpawn = client.SecondsToSpawn;
                    return client.WaitingToSpawn || lobby.PreviousGameStats != null;
                }));
                Assert.Equal(-100f, secondsToSpawn); // no respawn: the one life is gone
                Assert.True(client.IsDead);
                Assert.True(RunUntil(() => lobby.PreviousGameStats != null, 3, host, join), "the last man standing did not end the match");
                Assert.Equal(1, lobby.PreviousGameStats.GetDeathCount(client.Id));
                Assert.True(RunUntil(() => FinalStats(join) != null, 5, host, join));
            }
            finally
            {
                Leave(join, host);
            }
        }

        [Fact]
        public void TeamMatesTakeDamageOnlyWithFriendlyFire()
        {
            GameHost.NewHome();
            var host = GameHost.Start();
            var join = GameHost.Start();
            try
            {
                var gameType = GameTypes.TeamDeathmatch; // friendly fire: No
                int port = GameHost.FreePort();
                var lobby = HostParty(host, port, gameType);
                var remote = JoinParty(join, port);
                StartMatch(host, lobby, join, remote, Team.One);
                var client = lobby.Clients[0];
                var clientStats = client.ControlledEntity.GetComponent<StatsComponent>();
                int max = clientStats.MaxHealth;
                Assert.True(lobby.AreTeamMembers(lobby.Host.Id, client.Id));
                // both stand on team One's marker: the sword reaches
                Assert.InRange((lobby.Host.ControlledEntity.Position - client.ControlledEntity.Position).Length(), 0, 32);
                var avatar = lobby.Host.ControlledEntity.GetComponent<AvatarComponent>();

                Tap(host, Keys.RightAlt);
                Assert.NotNull(avatar.CurrentAction); // the swing
                RunUntil(() => avatar.CurrentAction == null || avatar.CurrentAction.IsFinished, 2, host, join);
                Assert.Equal(max, clientStats.Health);

                gameType.GetSettingByKey("friendlyfire").CurrentIndex = 0; // Yes
                Tap(host, Keys.RightAlt);
                Assert.True(RunUntil(() => clientStats.Health < max, 2, host, join));
                Assert.Equal(max - FormulaHelper.CalculateDamage(lobby.Host.ControlledEntity, client.ControlledEntity), clientStats.Health);
            }
            finally
            {
                Leave(join, host);
            }
        }

        /// <summary>A host alone starts a match of the given game type on arena_map1.</summary>
        private static LocalLobby StartAlone(GameEngine host, int port, GameType gameType)
        {
            var lobby = HostParty(host, port, gameType);
            Frame(host); Frame(host);
            lobby.SetIsReady(true);
            lobby.StartGame();
            Frame(host); Frame(host);
            Assert.Equal("InGameScreen", string.Join(",", host.Screens().Select(x => x.GetType().Name)));
            return lobby;
        }

        [Fact]
        public void DeathsRespawnAsTheGameTypeSaysAndSuicidesCountAsNegativeKills()
        {
            GameHost.NewHome();
            var host = GameHost.Start();
            try
            {
                // Deathmatch, respawn after 1 second: the player who kills himself loses a kill, gains a death,
                // waits and comes back at his team's marker with full health.
                var deathmatch = GameTypes.Deathmatch;
                deathmatch.GetSettingByKey("respawn").CurrentIndex = 1;
                var lobby = StartAlone(host, GameHost.FreePort(), deathmatch);
                var me = lobby.Host;
                var stats = me.ControlledEntity.GetComponent<StatsComponent>();
                HoldUntil(Keys.Down, host, () => me.ControlledEntity.Y >= 80);
                lobby.DealDamage(me.Id, me.Id, stats.MaxHealth);
                Assert.True(me.IsDead);
                Assert.Equal(1f, me.SecondsToSpawn);
                Assert.Equal(-1, lobby.Stats.GetTotalKillCount(me.Id, true));
                Assert.Equal(1, lobby.Stats.GetDeathCount(me.Id));
                var watch = Stopwatch.StartNew();
                Assert.True(RunUntil(() => !me.IsDead, 5, host));
                Assert.InRange(watch.Elapsed.TotalSeconds, 0.8, 3);
                Assert.Equal(stats.MaxHealth, stats.Health);
                Assert.Equal(48f, me.ControlledEntity.Y); // the Team One marker
            }
            finally
            {
                Leave(host);
            }
        }

    }
}
