using System;

namespace SolnoLix.Core.Utilities
{
	/// <summary>
	/// A task that calls a method once the given time has passed, then dies.
	/// </summary>
	public sealed class MethodTask : TaskBase
	{
		private readonly Action method;
		private readonly float duration;
		private float timeElapsed = 0.0f;

		/// <summary>
		/// Initializes a new instance of the <see cref="MethodTask"/> class.
		/// </summary>
		/// <param name="duration">The time (in seconds) to wait before calling the method.</param>
		/// <param name="method">The method to call.</param>
		public MethodTask(float duration, Action method)
		{
			this.duration = duration;
			this.method = method;
		}

		/// <summary>
		/// Counts the elapsed time and calls the method when the duration is reached.
		/// </summary>
		/// <param name="delta">The time (in seconds) elapsed since the previous update.</param>
		protected override void OnUpdate(float delta)
		{
			timeElapsed += delta;

			// A duration of zero or less fires on the first update.
			if (timeElapsed >= duration)
			{
				// Killing first means the task is already dead if the method throws or calls
				// Update again, so the method runs at most once.
				Kill();
				method();
			}
		}
	}
}
