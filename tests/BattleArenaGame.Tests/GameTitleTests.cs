/*
 * Integration tests that start a real GameEngine in a fresh home folder through GameHost, drive
 * the title screen and the screens it opens with simulated key taps, and then check the screen
 * stack, private fields read by reflection, profile.sip and the user settings file. Each engine is
 * closed in a finally block, so its window is released even when an assertion fails. Several tests
 * start a second engine in the same home to show that what the first one wrote to disk is read
 * back. Choose turns the order in TitleEntries into a count of Down presses. Settings belong to
 * the whole process, so G2 resets them when it ends.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CydeNo.Core;
using CydeNo.Screens;
using Yggdrasil.Components;
using Yggdrasil.UI;
using Yggdrasil.Utilities;
using Xunit;

namespace BattleArenaGame.Tests
{
    // G1 start, G2 options, G3 profile, G4 credits and G12 exit: the title screen and what it opens, driven by the keys
    // that GameEngine binds (arrows, Enter = Accept, Right Shift = Cancel), and the content every screen loads.
    public class GameTitleTests
    {
        /// <summary>
        /// The order must match the title menu's selectable controls, as G1 asserts. Choose counts
        /// Down presses from it, so "Options" at index 3 gives three Downs and then Enter.
        /// </summary>
        private static readonly string[] TitleEntries = { "Create Party", "Join Party", "Profile", "Options", "Credits", "Exit Game" };

        private static T Field<T>(object screen, string name)
        {
            // GetField returns null for an unknown name, so a misspelt field fails with a
            // NullReferenceException. T must match the field's type, or the cast throws.
            return (T)screen.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen);
        }

        private static Panel PanelOf(object screen)
        {
            // Panel is a non-public property declared on the generic base PanelScreen<GameEngine>,
            // so it is looked up on that type rather than on the screen's own type.
            return (Panel)typeof(PanelScreen<GameEngine>).GetProperty("Panel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen);
        }

        /// <summary>CydeNo.Properties.Settings.Default (internal to the game).</summary>
        private static ApplicationSettingsBase Settings
        {
            // Default is static, so GetValue takes null. The type is found by name because it is
            // internal to the game assembly.
            get { return (ApplicationSettingsBase)typeof(GameEngine).Assembly.GetType("CydeNo.Properties.Settings").GetProperty("Default").GetValue(null); }
        }

        private static string ProfilePath(GameEngine engine)
        {
            return DataFolder.Data.GetFullPath("profile.sip", true, engine);
        }

        /// <summary>Selects the title entry with the arrow keys and presses Enter.</summary>
        private static void Choose(GameEngine engine, string entry)
        {
            // This counts from the first entry, so it is only used while the title's selection is
            // at the top, as it is right after a start. An entry not in the list gives IndexOf -1,
            // so there are no Downs and Enter opens "Create Party".
            for (int i = 0; i < Array.IndexOf(TitleEntries, entry); i++)
                engine.Tap(Keys.Down);
            engine.Tap(Keys.Enter);
        }

        private static void Taps(GameEngine engine, params Keys[] keys)
        {
            foreach (Keys key in keys)
                engine.Tap(key);
        }

        [Fact]
        public void G1_StartShowsTheTitleMenuAndWritesTheDefaultProfileThatTheNextStartReads()
        {
            // The returned home folder is kept so the profile path can be checked to lie inside
            // it.
            string home = GameHost.NewHome();
            string path;
            DateTime written;
            var engine = GameHost.Start();
            try
            {
                // Single also proves that the title is the only screen on the stack at start.
                var title = Assert.IsType<TitleScreen>(engine.Screens().Single());
                Assert.Equal(TitleEntries, Field<Control[]>(title, "selectableControls").Select(control => control.Text));

                path = ProfilePath(engine);
                Assert.StartsWith(Path.Combine(home, "Documents", "My Games", "CydeNo"), path);
                Assert.True(File.Exists(path));
                // The write time is recorded so the second start can show that it read the
                // existing profile and did not rewrite it.
                written = File.GetLastWriteTimeUtc(path);

                // The keys move through the menu: Down three times and Enter open the Options, Right Shift goes back.
                Choose(engine, "Options");
                Assert.IsType<OptionsScreen>(engine.Screens().Last());
                engine.Tap(Keys.RightShift);
                Assert.IsType<TitleScreen>(engine.Screens().Single());
            }
            finally
            {
                GameHost.Close(engine);
            }

            // NewHome is not called again, so this engine starts in the same home and finds the
            // profile written above.
            engine = GameHost.Start();
            try
            {
                Assert.Equal(written, File.GetLastWriteTimeUtc(path));
                Assert.Equal("Player", engine.Profile.Name);
                var character = Assert.Single(engine.Profile.Characters);
                Assert.Equal("wood_sword", character.Equipment.Weapon.Data.ItemId);
                Assert.Equal("crossbow", character.Equipment.Tool.Data.ItemId);
                // Assert.Same checks reference equality: the character's weapon is the instance
                // cached by the ContentManager, not a copy read from the profile.
                Assert.Same(engine.Content.Load<Item>("Data/wood_sword"), character.Equipment.Weapon.Data); // the item from the content
            }
            finally
            {
                GameHost.Close(engine);
            }
        }

        [Fact]
        public void G2_OptionsSavesTheSettingsAppliesThemToTheAudioManagerAndARestartReadsThemBack()
        {
            GameHost.NewHome();
            var engine = GameHost.Start();
            try
            {
                // The saved settings are shared by the whole test process, so the test first sets
                // a known starting point.
                Settings["MusicEnabled"] = true;
                Settings["MusicLevel"] = 49;
                Settings["SoundEffectsEnabled"] = true;
                Settings["SoundEffectsLevel"] = 100;

                // Cancel leaves everything as it was.
                Choose(engine, "Options");
                Taps(engine, Keys.Enter, Keys.RightShift);
                Assert.IsType<TitleScreen>(engine.Screens().Single());
                Assert.Equal(true, Settings["MusicEnabled"]);

                // Music level 49 -> 50, sound effects off, their level 100 -> 0 (the scroller wraps), Accept.
                Taps(engine, Keys.Enter, Keys.Down, Keys.Enter, Keys.Down, Keys.Enter, Keys.Down, Keys.Enter, Keys.Down, Keys.Enter);
                Assert.IsType<TitleScreen>(engine.Screens().Single());
                // MusicLevel 50 gives a master music volume of 0.5f, the level divided by 100.
                // Sound effects are off and at level 0, so their volume is 0f.
                Assert.Equal(0.5f, engine.AudioManager.MasterMusicVolume);
                Assert.Equal(0f, engine.AudioManager.MasterSoundEffectVolume);

                // This is the per-user config file. The next assertions check the saved text on
                // disk, not just the values in memory.
                string file = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
                Assert.Contains(Path.Combine(".local", "share"), file);
                Assert.Contains("<value>50</value>", File.ReadAllText(file));
            }
            finally
            {
                GameHost.Close(engine);
            }

            // A restart: the settings come from the file again, and the engine applies them to its AudioManager.
            Settings["MusicLevel"] = 7;
            // Reload throws away the in-memory 7 and rereads the file, so the values asserted next
            // can only have come from disk.
            Settings.Reload();
            Assert.Equal(new object[] { true, 50, false, 0 },
                new[] { Settings["MusicEnabled"], Settings["MusicLevel"], Settings["SoundEffectsEnabled"], Settings["SoundEffectsLevel"] });
            engine = GameHost.Start();
            try
            {
                Assert.Equal(0.5f, engine.AudioManager.MasterMusicVolume);
                Assert.Equal(0f, engine.AudioManager.MasterSoundEffectVolume);
            }
            finally
            {
                GameHost.Close(engine);
                Settings.Reset(); // the saved settings are the whole test process's: later engines start from the defaults
            }
        }

        [Fact]
        public void G3_ProfileChangesNameAndSkinSavesProfileSipAndTheNextStartReadsIt()
        {
            GameHost.NewHome();
            var engine = GameHost.Start();
            // The path is taken before try, so the second start below can reuse it.
            string path = ProfilePath(engine);
            try
            {
                Choose(engine, "Profile");
                var screen = Assert.IsType<ProfileScreen>(engine.Screens().Last());
                Assert.Equal("Player", Field<TextBox>(screen, "usernameTextBox").Text);

                // Back (Right Shift) writes nothing.
                Taps(engine, Keys.Down, Keys.Enter, Keys.RightShift);
                // The profile is read from the file, not from the engine, so the unchanged default
                // skin shows that Back wrote nothing.
                Assert.Equal("default-skin", PlayerProfile.ReadFromFile(path).DefaultSkin);

                // Enter on the name box, erase "Player", type "ada"; the skin twice on (Knight of Evil); Accept.
                engine.Tap(Keys.Enter);
                // Six Backs erase the six letters of "Player" before "ada" is typed.
                Taps(engine, Keys.Enter, Keys.Back, Keys.Back, Keys.Back, Keys.Back, Keys.Back, Keys.Back, Keys.A, Keys.D, Keys.A);
                Taps(engine, Keys.Down, Keys.Enter, Keys.Enter, Keys.Down, Keys.Enter);
                Assert.IsType<TitleScreen>(engine.Screens().Single());

                var saved = PlayerProfile.ReadFromFile(path);
                Assert.Equal("ada", saved.Name);
                Assert.Equal("knight-of-evil-skin", saved.DefaultSkin);
                // The character and its equipment are still in the rewritten file: saving the name
                // and skin keeps the rest of the profile.
                Assert.Equal("crossbow", Assert.Single(saved.Characters).Equipment.Tool.Data.ItemId);
            }
            finally
            {
                GameHost.Close(engine);
            }

            engine = GameHost.Start();
            try
            {
                Assert.Equal("ada", engine.Profile.Name);
                Choose(engine, "Profile");
                var screen = Assert.IsType<ProfileScreen>(engine.Screens().Last());
                Assert.Equal("ada", Field<TextBox>(screen, "usernameTextBox").Text);
                // The scroller shows the display name of the saved skin id "knight-of-evil-skin".
                Assert.Equal("Knight of Evil", Field<Control>(screen, "defaultSkinScroller").Text);
            }
            finally
            {
                GameHost.Close(engine);
            }
        }

        [Fact]
        public void G3_AMissingProfileReadsAsNullAndAnEmptyOneStopsTheStart()
        {
            string home = GameHost.NewHome();
            // profile.sip does not exist in the home root, so ReadFromFile returns null rather
            // than throwing.
            Assert.Null(PlayerProfile.ReadFromFile(Path.Combine(home, "profile.sip")));

            // ReadFromFile catches only a missing file: an empty profile.sip (which start-up does not rewrite) throws.
            string folder = Path.Combine(home, "Documents", "My Games", "CydeNo");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "profile.sip"), new byte[0]);
            // The engine is built directly and only registered with Keep, so its first frame runs
            // inside Assert.Throws below.
            var engine = GameHost.Keep(new GameEngine());
            try
            {
                Assert.Throws<EndOfStreamException>(() => engine.RunOneFrame());
                // The file's length is still 0: the failed start left it as it was.
                Assert.Equal(0, new FileInfo(Path.Combine(folder, "profile.sip")).Length);
            }
            finally
            {
                GameHost.Close(engine);
            }
        }

        [Fact]
        public void G4_CreditsShowConstantsCreditsScrollAndReturnToTheTitle()
        {
            GameHost.NewHome();
            var engine = GameHost.Start();
            try
            {
                Choose(engine, "Credits");
                var credits = Assert.IsType<CreditsScreen>(engine.Screens().Last());
                var panel = PanelOf(credits);
                // Each credits group becomes its heading (Item1) followed by its entries (Item2),
                // and this must match the panel's controls in order.
                Assert.Equal(Constants.Credits.SelectMany(group => new[] { group.Item1 }.Concat(group.Item2)),
                    panel.Controls.Select(control => control.Text));

                // The panel's Y is compared before and after ten frames. A smaller Y means the
                // credits moved up the screen.
                int top = panel.Y;
                engine.Frames(10);
                Assert.True(panel.Y < top, "the credits scroll up");

                engine.Tap(Keys.RightShift);
                Assert.IsType<TitleScreen>(engine.Screens().Single());
            }
            finally
            {
                GameHost.Close(engine);
            }
        }

        [Fact]
        public void G12_ExitGameEndsTheRunAndLeavesTheHostedLobby()
        {
            int port = GameHost.FreePort();
            GameHost.NewHome();
            var engine = GameHost.Start();
            try
            {
                // The hosted lobby opens a server on the port, which the probe at the end checks
                // has been freed.
                engine.CurrentLobby = new LocalLobby(engine, port, "hosty", ""); // as CreateLobbyScreen does
                engine.CurrentLobby.Map = engine.Content.Load<GameMap>("Data/lobby");
                Choose(engine, "Exit Game");

                // The platform's run loop stops after this frame; Game.Run then calls DoExiting (OnExiting). Run itself is not
                // used here: a second game window's run loop in one process crashes Mesa's GLX under Xvfb.
                object platform = typeof(Game).GetField("Platform", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(engine);
                // A non-zero _isExiting is the platform's flag that Exit was requested by choosing
                // "Exit Game".
                Assert.True((int)platform.GetType().GetField("_isExiting", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(platform) > 0);
                // DoExiting is called by hand because Run is not used, and it is what leads to
                // OnExiting clearing the lobby.
                typeof(Game).GetMethod("DoExiting", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(engine, null);

                Assert.True(engine.IsExiting);
                Assert.Null(engine.CurrentLobby);
                // TcpListener.Start throws a SocketException if the port is still bound, so
                // reaching Stop proves the lobby let it go.
                var probe = TcpListener.Create(port); // the lobby's server no longer holds its port
                probe.Start();
                probe.Stop();
            }
            finally
            {
                GameHost.Close(engine);
            }
        }

        [Fact]
        public void Content_EveryGeneratedAssetLoadsThroughItsOwnReader()
        {
            GameHost.NewHome();
            var engine = GameHost.Start();
            // This separate ContentManager keeps these loads out of the engine's cache, and its
            // Unload in finally leaves the engine's own assets alone.
            var content = new ContentManager(engine.Services, "Content");
            try
            {
                var expected = new System.Collections.Generic.Dictionary<string, Type[]>
                {
                    ["Textures"] = new[] { typeof(Texture2D) },
                    ["Fonts"] = new[] { typeof(BitmapFont) },
                    ["Effects"] = new[] { typeof(Effect) },
                    ["Sounds"] = new[] { typeof(SoundEffect) },
                    ["Music"] = new[] { typeof(Song) },
                    ["Data"] = new[] { typeof(Item), typeof(GameMap), typeof(Entity), typeof(TextureAtlas), typeof(StringTable) },
                };
                string root = Path.Combine(AppContext.BaseDirectory, "Content");
                // Each file becomes an asset name without extension and with forward slashes, so
                // Content/Data/lobby.xnb becomes "Data/lobby".
                var assets = Directory.GetFiles(root, "*.xnb", SearchOption.AllDirectories)
                    .Select(file => Path.ChangeExtension(Path.GetRelativePath(root, file), null).Replace('\\', '/')).ToList();
                // Every expected folder must hold at least one asset, so an empty folder cannot
                // pass by having nothing to check.
                Assert.All(expected.Keys, folder => Assert.Contains(assets, asset => asset.StartsWith(folder + "/")));

                foreach (string asset in assets)
                {
                    object loaded = content.Load<object>(asset); // the reader named in the file reads it
                    // The top folder picks the allowed types. An asset in a folder missing from
                    // expected throws a KeyNotFoundException here.
                    Assert.True(expected[asset.Split('/')[0]].Contains(loaded.GetType()), asset + " gave " + loaded.GetType());
                }
            }
            finally
            {
                content.Unload();
                GameHost.Close(engine);
            }
        }
    }
}
