using System;
using System.Diagnostics;
using SolnoLix.Core.Pattern;

namespace Yggdrasil.Utilities.Profiling
{
    /// <summary>
    /// Defines a profiling entry that has a duration and is managed by a ProfileManager.
    /// </summary>
    public sealed class ProfileEntry
    {
        /// <summary>
        /// Static, so every entry in the process draws from one id counter, whatever manager owns
        /// it.
        /// </summary>
        private static readonly LongIdentityManager identityManager = new LongIdentityManager(1, 1);

        long startTime = 0L;
        long endTime = 0L;
        bool hasEnded = false;

        internal readonly ProfileManager manager;

        /// <summary>
        /// Gets the ID of the profile.
        /// </summary>
        public long Id { get; private set; }
        /// <summary>
        /// Gets the name of the profile entry held by this instance.
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Gets the time span of this profiling entry, provided the entry has been stopped via Stop(), otherwise gets the current time span of the entry.
        /// </summary>
        public TimeSpan TimeSpan
        {
            get
            {
                // Stopwatch ticks divided by Frequency give seconds. Example: 3,000,000 ticks at
                // 10,000,000 per second is 0.3 s.
                if (hasEnded)
                    return TimeSpan.FromSeconds((endTime - startTime) / (double)Stopwatch.Frequency);
                else
                    return TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - startTime) / (double)Stopwatch.Frequency);
            }
        }

        /// <summary>
        /// Creates a new profiling entry.
        /// </summary>
        internal ProfileEntry(ProfileManager manager, string name)
        {
            Id = identityManager.GetNewId();
            Name = name;

            this.manager = manager;

            startTime = Stopwatch.GetTimestamp();
        }
        /// <summary>
        /// Stops profiling.
        /// </summary>
        public TimeSpan Stop()
        {
            // Calling Stop again overwrites the end time, so the last call wins.
            endTime = Stopwatch.GetTimestamp();
            hasEnded = true;
            return TimeSpan;
        }
    }
}
