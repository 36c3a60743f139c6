namespace SolnoLix.Core.Utilities
{
	/// <summary>
	/// Base class of tasks run by a <see cref="TaskManager"/>: handles pausing and killing,
	/// and leaves each step's work to the derived class.
	/// </summary>
	public abstract class TaskBase : ITask
	{
		/// <summary>
		/// Gets whether the task is paused; a paused task is not updated.
		/// </summary>
		public bool IsPaused { get; private set; }

		/// <summary>
		/// Gets whether the task has been killed; the <see cref="TaskManager"/> removes dead tasks.
		/// </summary>
		public bool IsDead { get; private set; }

		/// <summary>
		/// Pauses the task.
		/// </summary>
		public void Pause()
		{
			IsPaused = true;
		}

		/// <summary>
		/// Resumes the task.
		/// </summary>
		public void Unpause()
		{
			// Unpausing does not revive a killed task.
			IsPaused = false;
		}

		/// <summary>
		/// Kills the task, calling <see cref="OnKill"/> the first time.
		/// </summary>
		public void Kill()
		{
			// Makes Kill idempotent, so OnKill runs at most once.
			if (IsDead)
				return;

			// IsDead is set before OnKill, so a Kill call made from inside OnKill returns at once.
			IsDead = true;
			OnKill();
		}

		/// <summary>
		/// Updates the task unless it is paused or dead.
		/// </summary>
		/// <param name="delta">The time (in seconds) elapsed since the previous update.</param>
		public void Update(float delta)
		{
			// A paused task can still be killed; it is never updated while dead.
			if (IsPaused || IsDead)
				return;

			OnUpdate(delta);
		}

		/// <summary>
		/// When overridden in a derived class, finishes the task's work when it is killed.
		/// </summary>
		protected virtual void OnKill()
		{
		}

		/// <summary>
		/// When overridden in a derived class, performs one step of the task.
		/// </summary>
		/// <param name="delta">The time (in seconds) elapsed since the previous update.</param>
		protected abstract void OnUpdate(float delta);
	}
}
