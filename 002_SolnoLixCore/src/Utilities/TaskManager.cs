using System.Collections.Generic;

namespace SolnoLix.Core.Utilities
{
    /// <summary>
    /// Represents a collection of tasks that are updated each game step.
    /// </summary>
    public sealed class TaskManager
    {
        /// <summary>
        /// The tasks in this collection.
        /// </summary>
        private List<ITask> tasks = new List<ITask>();

        /// <summary>
        /// Gets the tasks.
        /// </summary>
        public ITask[] Tasks { get { return tasks.ToArray(); } }

        /// <summary>
        /// Gets the number of tasks.
        /// </summary>
        public int Count { get { return tasks.Count; } }

        /// <summary>
        /// Adds the specified task to the collection.
        /// </summary>
        /// <param name="task">The task.</param>
        public void Add(ITask task)
        {
            // No duplicate check: a task added twice is updated twice each step.
            tasks.Add(task);
        }

        /// <summary>
        /// Removes the specified task from the collection.
        /// </summary>
        /// <param name="task">The task.</param>
        public void Remove(ITask task)
        {
            // Removes only the first occurrence.
            tasks.Remove(task);
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            tasks.Clear();
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="delta">The delta.</param>
        public void Update(float delta)
        {
            // A manual index is used because entries are removed during the pass. Removing at the
            // index must not advance it.
            int index = 0;

            // Count is read each iteration, so tasks added during a task's update are updated in
            // the same pass.
            while (index < this.tasks.Count)
            {
                ITask task = tasks[index];

                // Dead tasks are removed on the first pass that reaches them after their death. A
                // task killed during its own update stays listed until the next Update.
                if (task == null || task.IsDead)
                {
                    tasks.RemoveAt(index);
                    
                    continue;
                }

                task.Update(delta);
                index++;
            }
        }
    }
}
