namespace Yggdrasil.Mechanics.Chrono
{
    /// <summary>
    /// Provides a set of static extension methods for the GameDateTimeInterval enumetration
    /// </summary>
    public static class GameDateTimeIntervalExtensions
    {
        /// <summary>
        /// Gets the number of ticks in one of the given intervals defined in GameDateTimeSettings.
        /// </summary>
        /// <param name="interval">Interval</param>
        /// <returns>A 64-bit signed integer representing the amount of ticks in the interval.</returns>
        public static long GetTickCount(this GameDateTimeInterval interval)
        {
            // Reads the shared setting in GameDateTimeSettings, so every caller sees the same tick
            // count for an interval.
            return GameDateTimeSettings.GetTickCount(interval);
        }

        /// <summary>
        /// Sets the number of ticks in one of the given intervals defined in GameDateTimeSettings.
        /// </summary>
        /// <param name="interval">Interval</param>
        /// <param name="ticks">A 64-bit signed integer representing the amount of ticks in the interval</param>
        public static void SetTickCount(this GameDateTimeInterval interval, long ticks)
        {
            // Changes the shared setting, so every later GetTickCount for this interval returns
            // the new value.
            GameDateTimeSettings.SetTickCount(interval, ticks);
        }
    }
}
