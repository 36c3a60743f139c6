/*
 * Drives the game's own GameEngine frame by frame through GameHost to test the console: each test
 * hosts a LocalLobby on a free port, opens the console with Delete and types lines key by key, as
 * a player would. Run wraps every test so that a fresh home folder and engine are made first and
 * the lobby is left and the engine closed afterwards, even when an assertion fails. The checks
 * read the screen stack, the map's entities, the notification manager and, through reflection, the
 * console screen's private messagesPanel.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using CydeNo.Components;
using CydeNo.Core;
using CydeNo.Data;
using CydeNo.Screens;
using Yggdrasil.Components;
using Yggdrasil.UI;
using Xunit;

namespace BattleArenaGame.Tests
{
    // G10: the console (Delete) in the lobby and in a match: ':' lines run through the engine's ScriptVM, other lines are chat.
    public class ConsoleItemsTests
    {
        /// <summary>Hosts a party as CreateLobbyScreen does and shows its LobbyScreen.</summary>
        private static LocalLobby HostLobby(GameEngine engine, int port)
        {
            // The name "hosty" is the prefix the console list later shows before each of the
            // host's lines, as in "hosty: Hello all".
            var lobby = new LocalLobby(engine, port, "hosty", "");
            engine.CurrentLobby = lobby;
            lobby.GameType = GameTypes.Deathmatch;
            lobby.MapId = "arena_map1";
            lobby.Map = engine.Content.Load<GameMap>("Data/lobby");
            lobby.AddPlayer(lobby.LocalClient, true);
            engine.ScreenManager.AddScreen(new LobbyScreen());
            // Three frames let the screen manager take in the new LobbyScreen, which the tests
            // then expect as the last screen.
            engine.Frames(3);
            return lobby;
        }

        /// <summary>Types a line and presses Enter.</summary>
        private static void TypeLine(GameEngine engine, string text)
        {
            Type(engine, text);
            engine.Tap(Keys.Enter);
        }

        /// <summary>Types text key by key (Left Shift for ':' and capitals), as a player does.</summary>
        private static void Type(GameEngine engine, string text)
        {
            foreach (char c in text)
            {
                // Digits and letters are offsets from D0 and A: '7' gives D0 + 7 = D7, 'h' gives A
                // + 7 = H. Only colon, quote, space, digits and ASCII letters are mapped, so typed
                // lines keep to these.
                Keys key = c == ':' ? Keys.OemSemicolon : c == '\'' ? Keys.OemQuotes : c == ' ' ? Keys.Space
                    : char.IsDigit(c) ? Keys.D0 + (c - '0') : Keys.A + (char.ToLowerInvariant(c) - 'a');
                // Colon and capitals are typed with Left Shift held; the quote key is pressed
                // without it.
                if (c == ':' || char.IsUpper(c)) GameHost.HoldKeys(Keys.LeftShift, key); else GameHost.HoldKeys(key);
                // One frame down and one frame up, so that each character is a fresh key press
                // even when a letter repeats, as in "ll".
                engine.Frames(1);
                GameHost.HoldKeys();
                engine.Frames(1);
            }
        }

        private static T Field<T>(object screen, string name)
        {
            // Reads a private instance field by name; a name the screen's type does not have makes
            // GetField return null and this call fail.
            return (T)screen.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen);
        }

        private static string[] ConsoleMessages(GameEngine engine)
        {
            // The console screen must be the top screen here, so callers tap Delete just before.
            return Field<Panel>(engine.Screens().Last(), "messagesPanel").Controls.Select(control => control.Text).ToArray();
        }

        private static void FramesUntil(GameEngine engine, Func<bool> condition, string what)
        {
            // A ten-second wall-clock deadline; each round runs a frame, runs the work other
            // threads queued for the game's thread, then sleeps 5 ms.
            DateTime end = DateTime.UtcNow + TimeSpan.FromSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "Timed out waiting for " + what);
                engine.Frames(1);
                GameHost.RunQueuedWork();
                Thread.Sleep(5);
            }
        }

        private static void Run(int port, Action<GameEngine, LocalLobby> test)
        {
            GameHost.NewHome();
            var engine = GameHost.Start();
            try
            {
                test(engine, HostLobby(engine, port));
            }
            finally
            {
                // The lobby is left before Close, so Close's own LeaveLobby only runs if the lobby
                // is still set.
                if (engine.CurrentLobby != null) engine.CurrentLobby.LeaveLobby();
                GameHost.Close(engine);
            }
        }

        [Fact]
        public void G10_ColonLineInAMatchRunsAScriptProxyCommandThroughTheEnginesScriptVM()
        {
            Run(GameHost.FreePort(), (engine, lobby) =>
            {
                lobby.SetIsReady(true);
                lobby.StartGame();
                engine.Frames(3);
                Assert.IsType<InGameScreen>(engine.Screens().Last());

                engine.Tap(Keys.Delete);
                Assert.IsType<ConsoleScreen>(engine.Screens().Last());
                Entity host = lobby.Host.ControlledEntity;
                // The host's id and truncated position go into the line; the last argument is what
                // the test later finds as the bolt's Damage.
                TypeLine(engine, string.Format(":SpawnProjectile 1 '{0}' 'bolt' {1} {2} 0 1 64 3", host.Id, (int)host.X, (int)host.Y));

                // Enter closes the console at once, but the bolt appears only later, hence the
                // wait that follows.
                Assert.IsType<InGameScreen>(engine.Screens().Last());
                FramesUntil(engine, () => lobby.Map.Entities.Any(e => e.Id == "bolt"), "the bolt");
                ProjectileComponent bolt = lobby.Map.Entities.First(e => e.Id == "bolt").GetComponent<ProjectileComponent>();
                Assert.Same(host, bolt.Shooter);
                Assert.Equal(3, bolt.Damage);

                engine.ScriptProxy.Remote_PerformMeleeAttack("gone"); // the last swing of a player no longer on the map
            });
        }

        // A joined client's line arrives as a ChatPacket and takes the same way from there (LobbyTests joins a second game in
        // this process); here the line is the host's own, through its LocalLobby.
        [Fact]
        public void G10_ChatLineInTheLobbyGoesToTheNotificationsAndTheConsoleList()
        {
            Run(GameHost.FreePort(), (engine, lobby) =>
            {
                engine.Tap(Keys.Delete);
                TypeLine(engine, "Hello all");

                GameNotification last = engine.NotificationManager.Notifications.Last();
                Assert.Equal(lobby.LocalClientId, last.Source);
                Assert.Equal("Hello all", last.Message);
                Assert.IsType<LobbyScreen>(engine.Screens().Last());

                engine.Tap(Keys.Delete);
                // Index 0 is the newest line, prefixed by the sender's name.
                Assert.Equal("hosty: Hello all", ConsoleMessages(engine)[0]);
            });
        }

        [Fact]
        public void UnknownCommandIsIgnoredAndCancelOrABlankLineSendNothing()
        {
            Run(GameHost.FreePort(), (engine, lobby) =>
            {
                int entities = lobby.Map.Entities.Count;
                engine.Tap(Keys.Delete);
                TypeLine(engine, ":nosuch 1 2");
                // The pause and five frames give an unknown command time to act before the entity
                // count is compared.
                Thread.Sleep(200);
                engine.Frames(5);
                Assert.IsType<LobbyScreen>(engine.Screens().Last());
                Assert.Equal(entities, lobby.Map.Entities.Count);

                engine.Tap(Keys.Delete);
                // A blank line, then "hi" typed and closed with Right Shift; neither may add a
                // notification.
                TypeLine(engine, "   ");
                engine.Tap(Keys.Delete);
                Type(engine, "hi");
                engine.Tap(Keys.RightShift);
                Assert.IsType<LobbyScreen>(engine.Screens().Last());
                Assert.Empty(engine.NotificationManager.Notifications);
            });
        }

        [Fact]
        public void ConsoleListShowsTheNewestMessagesFirstWhenMoreArriveThanItHolds()
        {
            Run(GameHost.FreePort(), (engine, lobby) =>
            {
                for (int i = 0; i < 100; i++)
                    lobby.SendMessage("line " + i);

                engine.Tap(Keys.Delete);
                string[] messages = ConsoleMessages(engine);
                Assert.InRange(messages.Length, 2, 99);
                Assert.Equal("hosty: line 99", messages[0]);
                Assert.Equal("hosty: line 98", messages[1]);
            });
        }
    }
}
