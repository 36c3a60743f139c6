/*
 * Wraps one Song and drives the static MediaPlayer, so every Music instance shares a single
 * player, volume and repeat setting. The effective player volume is Volume times VolumeScale,
 * pushed whenever either changes; the constructor only stores them, so the player keeps its
 * previous volume until one is set. IsPlaying is tracked by this object rather than read back from
 * the player.
 */
using Microsoft.Xna.Framework.Media;
using System;

namespace Pride
{
	using Media = Microsoft.Xna.Framework.Media;

	public sealed class Music : ISound
	{
		#region Fields

		private Song song;
		private bool isPlaying;
		private float volume = 1;
		private float volumeScale = 1;
		private bool isDisposed;

		#endregion
		#region Constructors

		public Music(Song source, float startingVolume, float volumeScale)
		{
			this.song = source;
			this.volume = startingVolume;
			this.volumeScale = volumeScale;
		}

		#endregion
		#region Methods

		public void Prepare()
		{ }

		public void Play()
		{
			// Resume only if the player is paused on this very song; otherwise Play starts it over
			// from the beginning. Because Pause leaves IsPlaying true, a paused song passes the
			// guard below.
			bool isPaused = Media.MediaPlayer.State == MediaState.Paused && Media.MediaPlayer.Queue.ActiveSong == song;
			if (IsPlaying && !isPaused)
				throw new InvalidOperationException("The song is already playing.");

			if (isPaused)
				Media.MediaPlayer.Resume();
			else
				Media.MediaPlayer.Play(song);
			IsPlaying = true;
		}

		public void Pause()
		{
			if (!IsPlaying)
				throw new InvalidOperationException("The song cannot be paused if it is not playing.");

			Media.MediaPlayer.Pause();
		}

		public void Stop()
		{
			if (!IsPlaying)
				throw new InvalidOperationException("The song cannot be stopped if it is not playing.");

			Media.MediaPlayer.Stop();
			IsPlaying = false;
		}

		public void Dispose()
		{
			if (song != null)
			{
				if (IsPlaying)
					this.Stop();

				song.Dispose();
				IsDisposed = true;
			}
		}

		#endregion
		#region Properties

		public bool IsPlaying
		{
			get { return isPlaying; }
			private set { isPlaying = value; }
		}
		public bool IsLooping
		{
			get
			{
				return Media.MediaPlayer.IsRepeating;
			}
			set
			{
				Media.MediaPlayer.IsRepeating = value;
			}
		}
		public float Volume
		{
			get
			{
				return this.volume;
			}
			set
			{
				this.volume = value;
				// For example, Volume 0.5 with VolumeScale 0.8 sets the player to 0.4.
				Media.MediaPlayer.Volume = this.Volume * this.VolumeScale;
			}
		}
		public float VolumeScale
		{
			get
			{
				return this.volumeScale;
			}
			set
			{
				this.volumeScale = value;
				Media.MediaPlayer.Volume = this.Volume * this.VolumeScale;
			}
		}
		public bool IsDisposed
		{
			get { return isDisposed; }
			private set { isDisposed = value; }
		}

		#endregion

	}
}
