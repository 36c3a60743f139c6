using System;
using System.Collections.Generic;
using SolnoLix.Core.Extensions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Pride
{
	using Audio = Microsoft.Xna.Framework.Audio;

	/// <summary>
	/// Manages the loading and playback of all game audio.
	/// </summary>
	public sealed class AudioManager : IDisposable
	{
		#region Fields

		private Game game;
		private float masterVolume;
		private float masterMusicVolume;
		private float masterSoundEffectVolume;
		private Dictionary<string, Song> rawMusic;
		private Dictionary<string, Music> music;
		private Dictionary<string, Audio.SoundEffect> soundEffects;
		private bool isDisposed;

		#endregion
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Pride.AudioManager"/> class.
		/// </summary>
		/// <param name="game">The game instance which controls this audio manager.</param>
		public AudioManager(Game game)
		{
			this.game = game;
			this.rawMusic = new Dictionary<string, Song>();
			this.music = new Dictionary<string, Music>();
			this.soundEffects = new Dictionary<string, Audio.SoundEffect>();

			// The chain assigns right to left, so MasterVolume is set last. Its setter pushes the
			// final products (1 × 1) to MediaPlayer and SoundEffect.MasterVolume. The
			// MasterMusicVolume step before it briefly applies 0 × 1, because masterVolume is
			// still 0 at that point.
			MasterVolume = MasterMusicVolume = masterSoundEffectVolume = 1;
		}

		#endregion
		#region Properties

		public float MasterVolume
		{
			get
			{
				return masterVolume;
			}
			set
			{
				masterVolume = value;

				OnMasterVolumeChanged();
			}
		}
		public float MasterMusicVolume
		{
			get
			{
				return masterMusicVolume;
			}
			set
			{
				masterMusicVolume = value;

				OnMasterMusicVolumeChanged();
			}
		}
		public float MasterSoundEffectVolume
		{
			get
			{
				return masterSoundEffectVolume;
			}
			set
			{
				masterSoundEffectVolume = value;

				OnMasterSoundEffectVolumeChanged();
			}
		}

		public bool IsDisposed
		{
			get { return isDisposed; }
			private set { isDisposed = value; }
		}

		#endregion
		#region Methods

		void OnMasterVolumeChanged()
		{
			OnMasterMusicVolumeChanged();
			OnMasterSoundEffectVolumeChanged();
		}
		/// <summary>
		/// Effective music volume is master × music. For example, 0.5 × 0.8 gives a VolumeScale of
		/// 0.4 on every tracked Music.
		/// </summary>
		void OnMasterMusicVolumeChanged()
		{
			foreach (var entry in this.music)
				entry.Value.VolumeScale = MasterVolume * MasterMusicVolume;

			// Each Music's VolumeScale setter already writes MediaPlayer.Volume, so this line
			// writes the same product again.
			MediaPlayer.Volume = MasterVolume * MasterMusicVolume;
		}
		void OnMasterSoundEffectVolumeChanged()
		{
			// SoundEffect.MasterVolume is static, so this scales every XNA sound effect in the
			// process.
			Audio.SoundEffect.MasterVolume = MasterVolume * MasterSoundEffectVolume;
		}
		/// <summary>
		/// With disposing false nothing is released.
		/// </summary>
		void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Dispose the sound effects in a last ditch effort to prevent a memory leak.
				foreach (Audio.SoundEffect sfx in soundEffects.Values)
					sfx.Dispose();

				foreach (Music song in music.Values)
					song.Dispose();

				foreach (Song song in rawMusic.Values)
					song.Dispose();

				// Dump the cached sound effects.
				rawMusic.Clear();
				soundEffects.Clear();
				music.Clear();
			}
		}

		/// <summary>
		/// Songs are cached by the unprefixed name. Every call still creates a new Music wrapper
		/// around the cached Song.
		/// </summary>
		public Music LoadMusic(string assetName, float volume = 1, float volumeScale = 1)
		{
			// We need to store the name where the song is not prefixed in case the developer elects to load
			// a song from different directories. This allows us to assume that these songs are uniquely named
			// and load them based on a single name.
			string name = assetName;
			assetName = StringExtensions.EnsurePrefixed(assetName, "Music/", false);

			// Ensure extension.
			if (!assetName.EndsWith(".wma"))
				assetName += ".wma";

			Song source;
			if (!rawMusic.TryGetValue(name, out source))
			{
				source = game.Content.Load<Song>(assetName);
				rawMusic.Add(name, source);
			}

			Music wrapper = new Music(source, volume, volumeScale);
			// Wrappers are keyed by name plus a running count, e.g. "Theme#0" and then "Theme#1",
			// so loading the same song twice adds two entries.
			music.Add(name + "#" + music.Count, wrapper);

			return wrapper;
		}

		/// <summary>
		/// Sound effects are cached by unprefixed name, but the returned wrappers are not tracked,
		/// so Unload never reaches them.
		/// </summary>
		public SoundEffect LoadSoundEffect(string assetName, float volume = 1, float volumeScale = 1)
		{
			// Store the name before we prefix it.
			string name = assetName;
			assetName = StringExtensions.EnsurePrefixed(assetName, "Sounds/", false);

			// Load the new sound effect if it has not been cached.
			Audio.SoundEffect soundEffect;
			if (!soundEffects.TryGetValue(name, out soundEffect))
			{
				soundEffect = game.Content.Load<Audio.SoundEffect>(assetName);
				soundEffects.Add(name, soundEffect);
			}

			// Create wrapper instance.
			return new SoundEffect(soundEffect, volume, volumeScale);
		}

		/// <summary>
		/// Stops and disposes every Music wrapper and empties the music map. Entries in rawMusic
		/// and soundEffects are kept.
		/// </summary>
		public void Unload()
		{
			foreach (Music m in music.Values)
			{
				if (m.IsPlaying)
					m.Stop();
				m.Dispose();
			}
			
			music.Clear();
		}

		public void Dispose()
		{
			IsDisposed = true;
			Dispose(true);
		}

		#endregion
	}
}
