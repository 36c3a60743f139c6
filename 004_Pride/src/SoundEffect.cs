/*
 * Wraps one loaded XNA sound effect and a single playback instance created from it, so several
 * wrappers over the same cached source can play independently. Volume and VolumeScale are stored
 * and their product written to the instance on every change; Pan, Pitch, looping and state pass
 * straight through to the instance.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Pride
{
	public sealed class SoundEffect : ISound
	{
		#region Fields

		private readonly Microsoft.Xna.Framework.Audio.SoundEffect source = null;
		private readonly SoundEffectInstance instance = null;
		private float volume = 1;
		private float volumeScale = 1;

		#endregion
		#region Constructors

		public SoundEffect(Microsoft.Xna.Framework.Audio.SoundEffect soundEffect, float startingVolume, float volumeScale)
		{
			this.instance = soundEffect.CreateInstance();
			this.volume = startingVolume;
			this.volumeScale = volumeScale;
			this.source = soundEffect;

			// Apply the combined volume at once, so 0.5 times 0.8 plays at 0.4.
			this.instance.Volume = startingVolume * volumeScale;
		}

		#endregion
		#region Methods

		public void Play()
		{
			instance.Play();
		}

		public void Pause()
		{
			instance.Pause();
		}

		public void Stop()
		{
			instance.Stop();
		}

		/// <summary>
		/// Only the instance is released; the shared source stays loaded for other wrappers.
		/// </summary>
		public void Dispose()
		{
			instance.Dispose();
		}

		/// <summary>
		/// Creates a fresh instance over the same source, copying volume and scale but not pan,
		/// pitch or looping.
		/// </summary>
		public SoundEffect Clone()
		{
			return new SoundEffect(source, Volume, VolumeScale);
		}

		#endregion
		#region Properties

		public bool IsPlaying
		{
			get
			{
				return instance.State == SoundState.Playing;
			}
		}
		public bool IsLooping
		{
			get
			{
				return instance.IsLooped;
			}
			set
			{
				instance.IsLooped = value;
			}
		}
		public SoundState State
		{
			get
			{
				return instance.State;
			}
		}
		public float Volume
		{
			get
			{
				return volume;
			}
			set
			{
				volume = value;
				instance.Volume = value * VolumeScale;
			}
		}
		public float VolumeScale
		{
			get
			{
				return volumeScale;
			}
			set
			{
				volumeScale = value;
				instance.Volume = Volume * value;
			}
		}
		public float Pan
		{
			get
			{
				return instance.Pan;
			}
			set
			{
				instance.Pan = value;
			}
		}
		public float Pitch
		{
			get
			{
				return instance.Pitch;
			}
			set
			{
				instance.Pitch = value;
			}
		}
		public TimeSpan Duration
		{
			get
			{
				return source.Duration;
			}
		}
		public bool IsDisposed
		{
			get
			{
				return instance.IsDisposed;
			}
		}

		#endregion
	}
}
