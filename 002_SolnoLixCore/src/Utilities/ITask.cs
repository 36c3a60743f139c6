/*
 * Contract for a task that can be paused, resumed, killed and updated with a float delta.
 */
namespace SolnoLix.Core.Utilities
{
	public interface ITask
	{
		bool IsPaused { get; }
		bool IsDead { get; }
		void Pause();
		void Unpause();
		void Kill();
		void Update(float delta);
	}
}
