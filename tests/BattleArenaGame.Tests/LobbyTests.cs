using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using CydeNo.Core;
using CydeNo.Data;
using CydeNo.Packets;
using CydeNo.Screens;
using CydeNo.UI;
using Sloth;
using Yggdrasil.Core;
using Yggdrasil.UI;
using Xunit;

namespace BattleArenaGame.Tests
{
    // G5, G6, G7, G12: parties hosted and joined between GameEngines in this process (each its own window), over 127.0.0.1.
    // The host's LocalLobby and the joiner's RemoteLobby are made by CreateLobbyScreen and JoinLobbyScreen, driven by keys.
    public class LobbyTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        /// <summary>Runs a frame of each engine as the game loop does, then a little wall-clock time for the network.</summary>
        private static void Step(params GameEngine[] engines)
        {
            foreach (GameEngine engine in engines)
            {
                engine.RunOneFrame();
                GameHost.RunQueuedWork();
            }
            GameHost.RunQueuedWork();
            Thread.Sleep(5);
        }

        /// <summary>Steps the given engines until the condition holds. An engine whose screens a packet changes is left out.</summary>
        private static void WaitFor(Func<bool> condition, string what, params GameEngine[] engines)
        {
            DateTime end = DateTime.UtcNow + Timeout;
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "Timed out waiting for " + what);
                Step(engines);
            }
        }

        private static void Taps(GameEngine engine, params Keys[] keys)
        {
            foreach (Keys key in keys)
                engine.Tap(key);
        }

        /// <summary>Enter focuses the selected text box; Back Space empties what the settings filled in; then the text.</summary>
        private static void Retype(GameEngine engine, string text)
        {
            engine.Tap(Keys.Enter);
            for (int i = 0; i < 16; i++)
                engine.Tap(Keys.Back);
            Type(engine, text);
        }

        private static void Type(GameEngine engine, string text)
        {
            foreach (char c in text)
                engine.Tap(c == '.' ? Keys.OemPeriod : char.IsDigit(c) ? Keys.D0 + (c - '0') : Keys.A + (char.ToLowerInvariant(c) - 'a'));
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static GameScreenBase Top(GameEngine engine)
        {
            return engine.Screens().Last();
        }

        private static string PopupText(GameEngine engine)
        {
            PopupScreen popup = engine.Screens().OfType<PopupScreen>().LastOrDefault();
            return popup == null ? null : Field<string>(popup, "message");
        }

        /// <summary>A setting's selector in the MenuLobbyScreen on top; its arrows call SelectNextValue.</summary>
        private static SettingSelectorControl Selector(GameEngine engine, string key)
        {
            SettingsList list = Field<SettingsList>(Top(engine), "settingsList");
            var controls = (List<Control>)typeof(Control).GetProperty("InternalControls", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
            return controls.OfType<SettingSelectorControl>().Single(control => control.Name == key);
        }

        private static GameEngine StartGame()
        {
            GameHost.NewHome();
            return GameHost.Start();
        }

        /// <summary>Title -> Create Party, types the port, Create Party.</summary>
        private static LocalLobby CreateParty(GameEngine host, int port)
        {
            host.Tap(Keys.Enter);
            Assert.IsType<CreateLobbyScreen>(Top(host));
            host.Tap(Keys.Down);
            Retype(host, port.ToString());
            Taps(host, Keys.Down, Keys.Down, Keys.Enter);
            Step(host);
            return Assert.IsType<LocalLobby>(host.CurrentLobby);
        }

        /// <summary>Title -> Join Party, types the host address (this machine unless another is given) and the port, Join Party.</summary>
        private static void JoinParty(GameEngine client, int port, string address = "127.0.0.1")
        {
            Taps(client, Keys.Down, Keys.Enter);
            Assert.IsType<JoinLobbyScreen>(Top(client));
            client.Tap(Keys.Down);
            Retype(client, address);
            client.Tap(Keys.Down);
            Retype(client, port.ToString());
            Taps(client, Keys.Down, Keys.Down, Keys.Enter);
        }

        /// <summary>Joins the host's party and waits until the joiner's LobbyScreen shows.</summary>
        private static RemoteLobby Join(GameEngine client, int port, GameEngine host)
        {
            JoinParty(client, port);
            WaitFor(() => Top(client) is LobbyScreen && !client.WaitingForInformation, "the joined lobby and the host's game state", host, client);
            return Assert.IsType<RemoteLobby>(client.CurrentLobby);
        }

        /// <summary>Leaves the lobbies one by one (the others taking the news first).</summary>
        private static void Close(params GameEngine[] engines)
        {
            GameHost.Close(engines);
        }

        [Fact]
        public void G5_CreatePartyHostsOnThePortAndOpensTheLobbyWhereTheHostPicksGameTypeSettingsAndMap()
        {
            int port = GameHost.FreePort();
            GameEngine host = StartGame();
            try
            {
                LocalLobby lobby = CreateParty(host, port);
                Assert.IsType<LobbyScreen>(Top(host));
                Assert.Same(host.Content.Load<GameMap>("Data/lobby"), lobby.Map);
                Assert.Contains(lobby.Host.ControlledEntity, lobby.Map.Entities);
                Assert.Equal(host.Profile.Name, lobby.Host.Name);
                using (TcpClient probe = new TcpClient())
                    probe.Connect(IPAddress.Loopback, port);

                host.Tap(Keys.Tab);
                Assert.IsType<MenuLobbyScreen>(Top(host));
                Selector(host, "gametype").SelectNextValue();
                Assert.Equal(GameTypes.TeamDeathmatch.Id, lobby.GameType.Id);
                Selector(host, "map").SelectNextValue(); // Data/maps offers one map here
                Assert.Equal("arena_map1", lobby.MapId);
                GameTypeSetting setting = lobby.GameType.Settings[0];
                int index = setting.CurrentIndex;
                Selector(host, setting.Data.Key).SelectNextValue();
                Assert.Equal((index + 1) % (setting.Data.MaxIndex + 1), lobby.GameType.Settings[0].CurrentIndex);
            }
            finally
            {
                Close(host);
            }
        }

        [Fact]
        public void G6_ASecondGameJoinsOverLoopbackAndBothLobbiesShowBothPlayers()
        {
            int port = GameHost.FreePort();
            GameEngine host = null, client = null;
            try
            {
                host = StartGame();
                LocalLobby hostLobby = CreateParty(host, port);
                client = GameHost.Start();
                JoinParty(client, port);
                WaitFor(() => Top(client) is LobbyScreen, "the joined lobby", host, client);
                RemoteLobby clientLobby = Assert.IsType<RemoteLobby>(client.CurrentLobby);
                WaitFor(() => hostLobby.Clients.Count == 1 && hostLobby.Clients[0].SkinName != null, "the joiner's PlayerInfoPacket", host, client);

                LobbyClient joiner = hostLobby.Clients[0];
                Assert.Equal(clientLobby.LocalClientId, joiner.Id);
                Assert.Equal(clientLobby.LocalClient.Name, joiner.Name);
                Assert.Equal("Textures/default-skin", joiner.SkinName);
                Assert.Equal(hostLobby.Host.Id, clientLobby.Host.Id);
                Assert.Equal(hostLobby.Host.Name, clientLobby.Host.Name);
                Assert.NotEqual(joiner.Name, hostLobby.Host.Name); // both profiles are called the same: Sloth numbers the second
                foreach (ILobby lobby in new ILobby[] { hostLobby, clientLobby })
                {
                    Assert.Contains(lobby.Map.Entities, entity => entity.Id == hostLobby.Host.Id);
                    Assert.Contains(lobby.Map.Entities, entity => entity.Id == joiner.Id);
                }

                // Of the joiner's script packets the host runs only a remote command for the joiner's own player.
                clientLobby.NetClient.SendPacket(new ScriptPacket { ScriptText = "@sent = true" }, DeliveryMethod.ReliableOrdered);
                clientLobby.NetClient.SendPacket(new ScriptPacket { ScriptText = string.Format("Remote_SpawnProjectile 1 '{0}' 'bolt' {1} {2} 0 0 1 0", joiner.Id, joiner.ControlledEntity.X, joiner.ControlledEntity.Y) }, DeliveryMethod.ReliableOrdered);
                WaitFor(() => hostLobby.Map.Entities.Any(entity => entity.Id == "bolt"), "the joiner's bolt", host, client);
                Assert.Null(host.ScriptVM["sent"]);
            }
            finally
            {
                Close(client, host);
            }
        }

        /// <summary>Holds a key down for some frames of one engine only (the keyboard is shared by the windows of this process).</summary>
        private static void Walk(GameEngine engine, Keys key, int frames)
        {
            GameHost.HoldKeys(key);
            for (int i = 0; i < frames; i++)
                Step(engine);
            GameHost.HoldKeys();
            Step(engine);
        }

        private static bool SamePlace(Yggdrasil.Components.Entity a, Yggdrasil.Components.Entity b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        [Fact]
        public void G7_BothSeeTheOtherWalk_SettingAndTeamChangesReachTheOther_ReadyAndTheHostsStartTakeBothIntoTheMatch()
        {
            int port = GameHost.FreePort();
            GameEngine host = null, client = null;
            try
            {
                host = StartGame();
                LocalLobby hostLobby = CreateParty(host, port);
                client = GameHost.Start();
                RemoteLobby clientLobby = Join(client, port, host);
                string joinerId = clientLobby.LocalClientId;
                WaitFor(() => hostLobby.Clients.Contains(joinerId), "the joiner on the host", host, client);

                var joiner = clientLobby.LocalClient.ControlledEntity;
                var joinerOnHost = hostLobby.Clients[joinerId].ControlledEntity;
                float x = joiner.X;
                Walk(client, Keys.Right, 20);
                Assert.True(joiner.X > x + 10, "the joiner walked");
                WaitFor(() => SamePlace(joinerOnHost, joiner), "the joiner's walk on the host's screen", host, client);

                var hostAvatar = hostLobby.Host.ControlledEntity;
                var hostOnClient = clientLobby.Host.ControlledEntity;
                float y = hostAvatar.Y;
                Walk(host, Keys.Down, 20);
                Assert.True(hostAvatar.Y > y + 10, "the host walked");
                WaitFor(() => SamePlace(hostOnClient, hostAvatar), "the host's walk on the joiner's screen", host, client);

                // The host picks another game type and a setting in its MenuLobbyScreen; the joiner picks another team in its own.
                host.Tap(Keys.Tab);
                Selector(host, "gametype").SelectNextValue();
                GameTypeSetting setting = hostLobby.GameType.Settings[0];
                Selector(host, setting.Data.Key).SelectNextValue();
                WaitFor(() => clientLobby.GameType.Id == GameTypes.TeamDeathmatch.Id
                    && clientLobby.GameType.GetSettingByKey(setting.Data.Key).CurrentIndex == setting.CurrentIndex, "the host's choices on the joiner", host, client);
                client.Tap(Keys.Tab);
                Assert.IsType<MenuLobbyScreen>(Top(client));
                Team team = clientLobby.LocalClient.Team;
                Selector(client, "team").SelectNextValue();
                Assert.NotEqual(team, clientLobby.LocalClient.Team);
                WaitFor(() => hostLobby.Clients[joinerId].Team == clientLobby.LocalClient.Team, "the joiner's team on the host", host, client);

                // Ready (Right Alt) on both, then the host starts (Enter).
                client.Tap(Keys.RightAlt);
                WaitFor(() => hostLobby.Clients[joinerId].IsReady, "the joiner's ready on the host", host, client);
                host.Tap(Keys.Enter);
                Assert.IsType<MenuLobbyScreen>(Top(host)); // the host is not ready yet
                host.Tap(Keys.RightAlt);
                WaitFor(() => clientLobby.Host.IsReady, "the host's ready on the joiner", host, client);
                host.Tap(Keys.Enter);
                Assert.IsType<InGameScreen>(Top(host));
                // The joiner's screens change on Sloth's thread when the StartedGame action arrives: only the host runs meanwhile.
                WaitFor(() => Top(client) is InGameScreen && !client.WaitingForInformation, "the joiner's match", host);
                Assert.True(clientLobby.GameHasStarted);
                Assert.Same(client.Content.Load<GameMap>("Data/" + hostLobby.MapId), clientLobby.Map);
                Step(host, client);
            }
            finally
            {
                Close(client, host);
            }
        }

        [Fact]
        public void G6_RefusedJoinsEndInTheirOwnMessage_OtherVersion_FullParty_WrongAddress_NoHostOnThePort()
        {
            GameEngine host = null, first = null, client = null;
            Server otherVersion = null;
            try
            {
                client = StartGame();

                // A host of another version.
                int port = GameHost.FreePort();
                otherVersion = new Server(new ServerSettings("lsba", port, "", "other", "", 7, false), "0.0.0.0-other");
                otherVersion.Start(null);
                JoinParty(client, port);
                WaitFor(() => PopupText(client) == "Your version does not match the host's version.", "the version refusal");
                otherVersion.Stop();
                Assert.Null(client.CurrentLobby);
                for (int i = 0; i < 330; i++) // past the join screen's five-second time-out: no second message
                    Step(client);
                Assert.Single(client.Screens().OfType<PopupScreen>());
                Assert.IsType<JoinLobbyScreen>(client.Screens()[0]);
                Taps(client, Keys.Enter, Keys.Down, Keys.Enter); // OK, Back
                Assert.IsType<TitleScreen>(Top(client));

                // A full party: this host takes one player.
                port = GameHost.FreePort();
                host = GameHost.Start();
                LocalLobby hostLobby = CreateParty(host, port);
                hostLobby.NetServer.Settings.MaximumNumberOfConnections = 1;
                first = GameHost.Start();
                Join(first, port, host);
                JoinParty(client, port);
                WaitFor(() => PopupText(client) == "The game lobby is currently full.", "the full party's refusal", host, first);
                Assert.Single(hostLobby.Clients);
                Taps(client, Keys.Enter, Keys.Down, Keys.Enter);

                // An address that answers no ping.
                JoinParty(client, port, "nohost.invalid");
                Assert.StartsWith("Could not contact the host that you entered.", PopupText(client));
                Assert.Null(client.CurrentLobby);
                Taps(client, Keys.Enter, Keys.Down, Keys.Enter);

                // This machine, but no party on the port.
                JoinParty(client, GameHost.FreePort());
                WaitFor(() => client.Screens()[0] is TitleScreen && PopupText(client) != null, "the failed connect");
                Assert.StartsWith("You have been disconnected:", PopupText(client));
                Assert.IsType<TitleScreen>(client.Screens()[0]);

                // The same game then hosts a party, and its lobby is alive: Delete opens the console.
                client.Tap(Keys.Enter);
                CreateParty(client, GameHost.FreePort());
                client.Tap(Keys.Delete);
                Assert.IsType<ConsoleScreen>(Top(client));
            }
            finally
            {
                if (otherVersion != null)
                    otherVersion.Stop();
                Close(client, first, host);
            }
        }

        [Fact]
        public void G12_APlayerLeavingReturnsOnlyItToTheTitle_TheHostQuittingReturnsEveryone()
        {
            int port = GameHost.FreePort();
            GameEngine host = null, leaver = null, stayer = null;
            try
            {
                host = StartGame();
                LocalLobby hostLobby = CreateParty(host, port);
                leaver = GameHost.Start();
                RemoteLobby leaverLobby = Join(leaver, port, host);
                stayer = GameHost.Start();
                RemoteLobby stayerLobby = Join(stayer, port, host);
                string leaverId = leaverLobby.LocalClientId;
                WaitFor(() => stayerLobby.Clients.Contains(leaverId), "the first joiner on the second", host, leaver, stayer);

                // The leaver sends a chat line from its console; it reaches the host.
                leaver.Tap(Keys.Delete);
                Type(leaver, "bye");
                leaver.Tap(Keys.Enter);
                WaitFor(() => host.NotificationManager.Notifications.Any(note => note.Message == "bye"), "the chat line", host, leaver, stayer);

                // Esc, Quit: the leaver is back at the title; the others drop it and stay in the lobby.
                leaver.Tap(Keys.Escape);
                Taps(leaver, Keys.Right, Keys.Enter);
                Assert.IsType<TitleScreen>(Top(leaver));
                Assert.Null(leaver.CurrentLobby);
                WaitFor(() => !hostLobby.Clients.Contains(leaverId) && !stayerLobby.Clients.Contains(leaverId), "the leaver gone", host, stayer);
                Assert.Same(stayerLobby, stayer.CurrentLobby);
                Assert.IsType<LobbyScreen>(Top(stayer));
                Assert.DoesNotContain(stayerLobby.Map.Entities, entity => entity.Id == leaverId);

                // The host's console lists the line of a sender no longer in the lobby, without a name.
                host.Tap(Keys.Delete);
                Assert.IsType<ConsoleScreen>(Top(host));
                Assert.Contains(Field<Panel>(Top(host), "messagesPanel").Controls, control => control.Text == "bye");
                host.Tap(Keys.RightShift);

                // The host quits: it and its remaining player are back at the title.
                host.Tap(Keys.Escape);
                Taps(host, Keys.Right, Keys.Enter);
                Assert.IsType<TitleScreen>(Top(host));
                Assert.Null(host.CurrentLobby);
                WaitFor(() => stayer.CurrentLobby == null && Top(stayer) is TitleScreen, "the remaining player at the title", host);
                Step(stayer);
                Assert.Equal(ConnectionState.Disconnected, stayerLobby.NetClient.ConnectionState);

                // The host hosts again and the leaver joins it: both lobbies list both players.
                port = GameHost.FreePort();
                hostLobby = CreateParty(host, port);
                leaverLobby = Join(leaver, port, host);
                Assert.True(hostLobby.Clients.Contains(leaverLobby.LocalClientId));
                Assert.Equal(hostLobby.Host.Id, leaverLobby.Host.Id);
                Assert.True(leaverLobby.Clients.Contains(leaverLobby.LocalClientId));
            }
            finally
            {
                Close(stayer, leaver, host);
            }
        }
    }
}
