/*
 * Sound wrapper contract: scaled volume, playback controls, playing and disposed state.
 */
using System;

namespace Pride
{
	public interface ISound : IDisposable
	{
		float Volume { get; set; }
		float VolumeScale { get; set; }
		bool IsPlaying { get; }
		bool IsDisposed { get; }

		void Play();
		void Pause();
		void Stop();
	}
}
