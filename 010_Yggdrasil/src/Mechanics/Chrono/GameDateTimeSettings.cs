/*
 * Global, mutable calendar settings kept in static state: ticks per interval, display names for
 * numbered cycles, and an epoch. The static constructor seeds a 30-day month and a 12-month year
 * counted in minute ticks. SetTickCount and SetCycleName can overwrite entries at any time, and
 * every later lookup sees the change.
 */
using System.Collections.Generic;

namespace Yggdrasil.Mechanics.Chrono
{
    public static class GameDateTimeSettings
    {
        #region Fields

        private static Dictionary<GameDateTimeInterval, long> ticksPerInterval = new Dictionary<GameDateTimeInterval, long>();
        private static Dictionary<int, System.Tuple<string, string>> cycleNames = new Dictionary<int, System.Tuple<string, string>>();
        private static GameDateTime epoch;

        #endregion

        #region Properties

        public static GameDateTime Epoch
        {
            get { return epoch; }
            set { epoch = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// With a minute as one tick, this gives 60 ticks per hour, 1440 per day, 43200 per month
        /// and 518400 per year.
        /// </summary>
        static GameDateTimeSettings()
        {
            SetTickCount(GameDateTimeInterval.Minute, 1);
            SetTickCount(GameDateTimeInterval.Hour, 60);
            SetTickCount(GameDateTimeInterval.Day, 60 * 24);
            SetTickCount(GameDateTimeInterval.Month, 60 * 24 * 30);
            SetTickCount(GameDateTimeInterval.Year, 60 * 24 * 30 * 12);
        }

        #endregion

        #region Getters & Setters

        public static long GetTickCount(GameDateTimeInterval interval)
        {
            long ticks;

            // An interval that was never registered reports 0 ticks instead of throwing.
            if (!ticksPerInterval.TryGetValue(interval, out ticks))
                return 0;

            return ticks;
        }

        public static void SetTickCount(GameDateTimeInterval interval, long ticks)
        {
            ticksPerInterval[interval] = ticks;
        }

        public static string GetCycleName(int cycle, bool shortName)
        {
            System.Tuple<string, string> cycleName;

            if (cycleNames.TryGetValue(cycle, out cycleName))
            {
                // When a short name is requested and none was stored, the long name is returned
                // instead. An unknown cycle yields an empty string.
                return shortName ? (cycleName.Item2 ?? cycleName.Item1) : cycleName.Item1;
            }

            return string.Empty;
        }

        public static void SetCycleName(int cycle, string longName, string shortName)
        {
            cycleNames[cycle] = new System.Tuple<string, string>(longName, shortName);
        }

        #endregion
    }
}
