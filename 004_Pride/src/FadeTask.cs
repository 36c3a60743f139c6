using System;
using System.Linq;
using SolnoLix.Core.Utilities;
using Microsoft.Xna.Framework;

namespace Pride
{
	/// <summary>
	/// Moves sound.Volume linearly from its volume at construction to endVolume over duration
	/// seconds, then kills itself.
	/// </summary>
	public sealed class FadeTask : TaskBase
	{
		#region Fields

		private ISound sound = null;
		private float startVolume = 0;
		private float endVolume = 1;
		private float timeElapsed = 0;
		private float duration = 0;

		#endregion
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Pride.FadeTask"/> class.
		/// </summary>
		/// <param name="sound">Sound.</param>
		/// <param name="endVolume">End volume.</param>
		/// <param name="duration">Duration.</param>
		public FadeTask(ISound sound, float endVolume, float duration)
		{
			this.sound = sound;
			// The start volume is captured here, not when the task first updates.
			this.startVolume = sound.Volume;
			this.endVolume = endVolume;
			this.duration = duration;

			// Because of the clock's resolution, very short fades need to be performed immediately.
			if (duration <= 0.1f)
			{
				// Setting elapsed equal to duration makes the first update reach a ratio of 1 and
				// kill the task. It also avoids dividing by a zero duration.
				this.duration = 1;
				this.timeElapsed = 1;
			}
		}

		#endregion
		#region Methods

		protected override void OnKill()
		{
			// Ensures that the sound properly reaches the intended volume.
			sound.Volume = endVolume;
		}

		protected override void OnUpdate(float delta)
		{
			// The clamp keeps the ratio at or below 1. With duration 2, elapsed 1.5 and delta 0.7,
			// elapsed becomes 2.
			timeElapsed = MathHelper.Min(timeElapsed + delta, duration);
			sound.Volume = MathHelper.Lerp(startVolume, endVolume, timeElapsed / duration);

			if (timeElapsed >= duration)
				Kill();
		}

		public override string ToString()
		{
			// {0:0} rounds to whole percent, so 0.456 prints as 46%.
			return String.Format("Fade volume from {0:0}% to {1:0}% in {2} seconds", startVolume * 100, endVolume * 100, duration);
		}

		#endregion
		#region Factory Methods

		public static FadeTask FadeIn(ISound sound, float duration)
		{
			return new FadeTask(sound, 1f, duration);
		}

		public static FadeTask FadeOut(ISound sound, float duration)
		{
			return new FadeTask(sound, 0f, duration);
		}

		#endregion
	}
}
