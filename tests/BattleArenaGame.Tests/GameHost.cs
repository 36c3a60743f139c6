using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using CydeNo.Core;

namespace BattleArenaGame.Tests
{
    /// <summary>
    /// Runs the game's own GameEngine in the test process (under Xvfb), frame by frame, with a home folder of its own
    /// so that the profile and the saved settings of a test never touch the user's.
    /// </summary>
    internal static class GameHost
    {
        /// <summary>Makes a fresh home folder and points HOME (profile, settings) at it.</summary>
        public static string NewHome()
        {
            // Each call gets a new folder, so no two tests in the process share a profile or
            // settings.
            string home = Path.Combine(Path.GetTempPath(), "cydeno-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            // HOME is process-wide, so it must be set before Start for the engine to pick it up.
            Environment.SetEnvironmentVariable("HOME", home);
            return home;
        }

        /// <summary>Starts the game as Program.Main does, up to its first frame.</summary>
        public static GameEngine Start()
        {
            // RunOneFrame is used instead of Run, because Run would start the platform's own run
            // loop.
            var engine = Keep(new GameEngine());
            engine.RunOneFrame();
            return engine;
        }

        private static readonly List<Microsoft.Xna.Framework.Game> games = new List<Microsoft.Xna.Framework.Game>();

        /// <summary>
        /// Keeps a game reachable to the end of the test run. A game left to the garbage collector is finalized on the
        /// finalizer thread, and the SDL and GL calls made there corrupt the process under the games still running.
        /// </summary>
        public static T Keep<T>(T game) where T : Microsoft.Xna.Framework.Game
        {
            lock (games)
                games.Add(game);
            return game;
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Frames(this GameEngine engine, int count = 1)
        {
            for (int i = 0; i < count; i++)
                engine.RunOneFrame();
        }

        /// <summary>Runs the work that other threads (e.g. a script loading a texture) queued for the game's thread,
        /// as the platform's run loop does after each frame (RunOneFrame does not).</summary>
        public static void RunQueuedWork()
        {
            // Threading is internal to MonoGame, so it is reached by reflection. If it were
            // renamed, GetType gives null and this throws a NullReferenceException.
            typeof(Microsoft.Xna.Framework.Game).Assembly.GetType("Microsoft.Xna.Framework.Threading")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, null);
        }

        /// <summary>A port on 127.0.0.1 that no server holds now, for a test's own server.</summary>
        public static int FreePort()
        {
            // Port 0 lets the system choose a free port; Stop releases it again before the test's
            // server binds it.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Holds the given keys down, as the platform's event loop does when keys go down or up.</summary>
        public static void HoldKeys(params Keys[] keys)
        {
            // SetKeys replaces the whole set of held keys, so a call with no keys releases
            // everything.
            typeof(Microsoft.Xna.Framework.Input.Keyboard).GetMethod("SetKeys", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { new List<Keys>(keys) });
        }

        /// <summary>Presses and releases a key over two frames.</summary>
        public static void Tap(this GameEngine engine, Keys key)
        {
            HoldKeys(key);
            engine.RunOneFrame();
            HoldKeys();
            engine.RunOneFrame();
        }

        /// <summary>The screens the engine's screen manager holds now, bottom first.</summary>
        public static List<Yggdrasil.Core.GameScreenBase> Screens(this GameEngine engine)
        {
            var screens = (List<Yggdrasil.Core.GameScreenBase>)typeof(Yggdrasil.Core.GameScreenManager)
                .GetField("screens", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(engine.ScreenManager);
            // The copy keeps the caller's list unchanged as screens are added or removed later.
            return new List<Yggdrasil.Core.GameScreenBase>(screens);
        }

        /// <summary>
        /// Ends the given engines' part in the test: each leaves its lobby, and the others take its LeftLobby packet
        /// before the next one leaves. The engines are not disposed: MonoGame's Dispose shuts SDL and the sound system
        /// down for the whole process, under every other game in it.
        /// </summary>
        public static void Close(params GameEngine[] engines)
        {
            foreach (var engine in engines)
            {
                // A null entry is skipped, so a test can pass engines that never started.
                if (engine == null) continue;
                try { if (engine.CurrentLobby != null) engine.CurrentLobby.LeaveLobby(); }
                catch (Exception e) { Console.WriteLine("LeaveLobby: " + e.Message); }
                // About 300 ms (30 × 10 ms) of queued work and waiting lets the others take the
                // LeftLobby packet before the next engine leaves.
                for (int i = 0; i < 30; i++)
                {
                    RunQueuedWork();
                    System.Threading.Thread.Sleep(10);
                }
            }
        }
    }
}
