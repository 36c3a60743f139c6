namespace SolnoLix.Core.Utilities
{
    /// <summary>
    /// Provides an internal time-based method for updating.
    /// </summary>
    public sealed class DelayTimer
    {
        /// <summary>
        /// The delay.
        /// </summary>
        private float delay = 0.0f;

        /// <summary>
        /// Gets or sets the amount of time (in seconds) to delay.
        /// </summary>
        /// <value>The delay.</value>
        public float Delay
        {
            get
            {
                return delay;
            }
            set
            {
                // Setting a new delay always restarts the countdown from zero.
                delay = value;
                TimeElapsed = 0.0f;
            }
        }

        /// <summary>
        /// Gets or sets the amount of time (in seconds) elapsed since the timer was last reset.
        /// </summary>
        /// <value>The time elapsed.</value>
        public float TimeElapsed { get; set; }

        /// <summary>
        /// Gets the amount of time (in seconds) until the delay is reached.
        /// </summary>
        /// <value>The time remaining.</value>
        public float TimeRemaining
        {
            get
            {
                // For example, a Delay of 2 with a TimeElapsed of 0.5 leaves 1.5.
                return delay - TimeElapsed;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelayTimer"/> class.
        /// </summary>
        public DelayTimer()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelayTimer"/> class.
        /// </summary>
        /// <param name="delayInSeconds">The delay in seconds.</param>
        public DelayTimer(float delayInSeconds)
        {
            // Going through the property also zeroes TimeElapsed.
            Delay = delayInSeconds;
        }

        /// <summary>
        /// Updates the timer with the specified number of seconds.
        /// </summary>
        /// <param name="seconds">The seconds.</param>
        /// <returns>True if the delay has ended, otherwise false.</returns>
        public bool Update(float seconds)
        {
            // Overshoot is discarded: with Delay 1, elapsed 0.9 and Update(0.3), this returns true
            // and restarts at 0, not 0.2. One call fires at most once even if seconds spans
            // several delays.
            TimeElapsed += seconds;

            // With the default delay of 0, every Update returns true, including Update(0).
            if (TimeElapsed >= Delay)
            {
                TimeElapsed = 0.0f;
                return true;
            }

            return false;
        }
    }
}
