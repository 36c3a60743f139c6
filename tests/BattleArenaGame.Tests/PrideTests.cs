/*
 * Runs the audio layer without a sound card. A module initializer steers OpenAL Soft to silent
 * output before any audio call. The tests build compiled sound-effect and song content in memory,
 * write it to temporary folders and load it through content managers. One test plays through
 * AudioManager, checking how master volumes combine and how a fade task driven by TaskManager
 * lowers a looping sound. The other drives FadeTask directly to check a fade shorter than one step
 * and a music fade acting on MediaPlayer.Volume.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Pride;
using SolnoLix.Core.Utilities;
using Xunit;

namespace BattleArenaGame.Tests
{
    internal static class HeadlessAudio
    {
        /// <summary>
        /// libc setenv is called directly because Environment.SetEnvironmentVariable on Unix
        /// changes only the runtime's own copy of the environment, which native OpenAL Soft never
        /// reads; an overwrite flag of 0 leaves an existing ALSOFT_DRIVERS value alone.
        /// </summary>
        [DllImport("libc", EntryPoint = "setenv")]
        private static extern int SetEnvironmentVariable(string name, string value, int overwrite);

        // Under Xvfb there is no sound card: OpenAL Soft opens ALSA's missing "default" device and MonoGame then throws
        // NoAudioHardwareException. Before any OpenAL call, point OpenAL Soft at its "null" output (which plays in silence)
        // unless the machine already chose its drivers.
        [ModuleInitializer]
        internal static void UseSilentOutputWithoutASoundCard()
        {
            // The first ALSA card's control device is taken as the sign of a sound card; on other
            // platforms nothing is changed.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux) && !File.Exists("/dev/snd/controlC0"))
                SetEnvironmentVariable("ALSOFT_DRIVERS", "null", 0);
        }
    }

    /// <summary>
    /// Tests sharing this xUnit collection never run in parallel with each other, so the
    /// process-wide MonoGame audio state (MediaPlayer.Volume, SoundEffect.MasterVolume) is never
    /// touched by two of them at once.
    /// </summary>
    [Collection("Yggdrasil graphics")]
    public class PrideTests
    {

        // A compiled sound effect as the content pipeline writes it: 0.1 s of 16-bit mono silence at 22050 Hz.
        private static byte[] CompileSilentSoundEffect()
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);
            writer.Write((byte)1); // type reader count (7-bit encoded)
            writer.Write("Microsoft.Xna.Framework.Content.SoundEffectReader, MonoGame.Framework");
            writer.Write(0);       // reader version
            writer.Write((byte)0); // shared resources
            writer.Write((byte)1); // object of type reader #1
            // 44100 is the average bytes per second (22050 samples of 2 bytes each), the block
            // align of 2 is one 16-bit mono sample, and the trailing 0 is the size of extra format
            // data.
            writer.Write(18);      // WAVEFORMATEX: PCM, mono, 22050 Hz, 16 bits
            writer.Write((short)1); writer.Write((short)1); writer.Write(22050); writer.Write(44100);
            writer.Write((short)2); writer.Write((short)16); writer.Write((short)0);
            // 4410 bytes of zeros: 22050 samples per second × 0.1 s × 2 bytes per sample.
            writer.Write(4410);
            writer.Write(new byte[4410]);
            writer.Write(0);       // loop start
            // 2205 samples of 2 bytes are the whole 4410-byte buffer, so the loop spans the full
            // sound.
            writer.Write(2205);    // loop length (samples)
            writer.Write(100);     // duration (ms)
            writer.Flush();

            // The assembled body is handed to XnbFile.Wrap, and its result is what the tests write
            // out as an .xnb file.
            return XnbFile.Wrap(body);
        }

        // A compiled song: the path of its Ogg Vorbis file (beside the .xnb) and its duration, as the content pipeline writes it.
        private static byte[] CompileSong(string oggFileName, int durationMs)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);
            // Two readers, because the duration follows the file name as a separate Int32 object
            // with its own reader index.
            writer.Write((byte)2); // type reader count (7-bit encoded)
            writer.Write("Microsoft.Xna.Framework.Content.SongReader, MonoGame.Framework");
            writer.Write(0);
            writer.Write("Microsoft.Xna.Framework.Content.Int32Reader, MonoGame.Framework");
            writer.Write(0);
            writer.Write((byte)0); // shared resources
            writer.Write((byte)1); // object of type reader #1
            writer.Write(oggFileName);
            writer.Write((byte)2); // the duration, an object of type reader #2
            writer.Write(durationMs);
            writer.Flush();

            return XnbFile.Wrap(body);
        }

        /// <summary>
        /// CallerFilePath fills sourceFile with the compile-time path of this source file, so
        /// Data/Pride is found in the source tree rather than beside the test binaries.
        /// </summary>
        private static string TestDataFolder([CallerFilePath] string sourceFile = null)
        {
            return Path.Combine(Path.GetDirectoryName(sourceFile), "Data", "Pride");
        }

        [Fact]
        public void L6_AudioManagerPlaysASoundAtTheMasterVolumesAndAFadeLowersItOverTime()
        {
            string directory = Path.Combine(Path.GetTempPath(), "pride-content-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(directory, "Sounds"));
            File.WriteAllBytes(Path.Combine(directory, "Sounds", "blip.xnb"), CompileSilentSoundEffect());
            Directory.CreateDirectory(Path.Combine(directory, "Music"));
            // The song's .xnb names theme.ogg, so the Ogg file is copied under that name into the
            // same Music folder.
            File.Copy(Path.Combine(TestDataFolder(), "silence.ogg"), Path.Combine(directory, "Music", "theme.ogg"));
            File.WriteAllBytes(Path.Combine(directory, "Music", "theme.wma.xnb"), CompileSong("theme.ogg", 500));
            try
            {
                // The game is not disposed: Game.Dispose shuts MonoGame's OpenAL down for the whole process.
                Game game = GameHost.Keep(new Game());
                {
                    // The GraphicsDeviceManager constructor registers itself as the game's
                    // graphics device service, which game.Content needs to load assets; the
                    // instance itself is not kept.
                    new GraphicsDeviceManager(game);
                    game.Content.RootDirectory = directory;
                    AudioManager audio = new AudioManager(game);
                    audio.MasterVolume = 0.8f;
                    audio.MasterMusicVolume = 0.25f;
                    audio.MasterSoundEffectVolume = 0.5f;
                    // Master volumes multiply: MediaPlayer gets 0.8 × 0.25 = 0.2 and
                    // SoundEffect.MasterVolume gets 0.8 × 0.5 = 0.4, both checked to three
                    // decimals.
                    Assert.Equal(0.2f, MediaPlayer.Volume, 3);
                    Assert.Equal(0.4f, Microsoft.Xna.Framework.Audio.SoundEffect.MasterVolume, 3);

                    Pride.SoundEffect blip = audio.LoadSoundEffect("blip");
                    // Looping keeps the 0.1-second sound playing across the fade steps that
                    // follow.
                    blip.IsLooping = true;
                    blip.Play();
                    Assert.True(blip.IsPlaying);

                    TaskManager tasks = new TaskManager();
                    tasks.Add(FadeTask.FadeOut(blip, 1f));
                    // Half of the 1-second fade has passed, so the volume is expected at 0.5; the
                    // next 0.75 s overshoots the end and must clamp to exactly 0.
                    tasks.Update(0.5f);
                    Assert.Equal(0.5f, blip.Volume, 3);
                    tasks.Update(0.75f);
                    Assert.Equal(0f, blip.Volume);
                    // The task is expected to be removed only on a further update, not on the step
                    // that reached zero.
                    tasks.Update(0.1f);
                    Assert.Equal(0, tasks.Count);
                    blip.Stop();

                    Music theme = audio.LoadMusic("theme");
                    theme.Play();
                    Assert.True(theme.IsPlaying);
                    Assert.Equal(MediaState.Playing, MediaPlayer.State);
                    // Play after Pause must resume, leaving MediaPlayer playing again.
                    theme.Pause();
                    theme.Play();
                    Assert.Equal(MediaState.Playing, MediaPlayer.State);
                    theme.Stop();
                    Assert.Equal(MediaState.Stopped, MediaPlayer.State);
                    audio.Unload();
                    audio.Dispose();
                }
            }
            finally
            {
                // The recursive delete also removes the Sounds and Music subfolders.
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void VeryShortFadesFinishOnTheirFirstStepAndMusicFadesTheMediaPlayer()
        {
            string directory = Path.Combine(Path.GetTempPath(), "pride-content-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            File.WriteAllBytes(Path.Combine(directory, "blip.xnb"), CompileSilentSoundEffect());
            GameServiceContainer services = new GameServiceContainer();
            services.AddService(typeof(Microsoft.Xna.Framework.Graphics.IGraphicsDeviceService), new NoGraphicsDeviceService());
            // A bare ContentManager with NoGraphicsDeviceService loads the MonoGame SoundEffect
            // without a Game; the folder is deleted right after, so the loaded sound must not
            // depend on the file.
            Microsoft.Xna.Framework.Audio.SoundEffect source = new Microsoft.Xna.Framework.Content.ContentManager(services, directory).Load<Microsoft.Xna.Framework.Audio.SoundEffect>("blip");
            Directory.Delete(directory, true);
            Pride.SoundEffect sound = new Pride.SoundEffect(source, 0f, 1f);
            FadeTask fadeIn = FadeTask.FadeIn(sound, 0.05f);
            // Although 0.016 s is less than the 0.05 s duration, the assertions expect the fade to
            // reach full volume and end on this first step.
            fadeIn.Update(0.016f);
            Assert.Equal(1f, sound.Volume);
            Assert.True(fadeIn.IsDead);

            // A Music with a null source is enough here, since the fade is expected to act on
            // MediaPlayer.Volume.
            Music music = new Music(null, 1f, 1f);
            FadeTask fadeOut = FadeTask.FadeOut(music, 2f);
            // 0.5 s into a 2-second fade-out: 1 − 0.5 / 2 = 0.75.
            fadeOut.Update(0.5f);
            Assert.Equal(0.75f, MediaPlayer.Volume, 3);
            // Killing the fade early is expected to jump straight to its end volume of 0 rather
            // than leave it at 0.75.
            fadeOut.Kill();
            Assert.Equal(0f, MediaPlayer.Volume);
            sound.Dispose();
        }
    }
}
