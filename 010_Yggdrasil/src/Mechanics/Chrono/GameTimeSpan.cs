/*
 * Immutable length of game time, stored as a signed tick count. Calendar-style components and
 * fractional totals are computed on demand from per-interval tick counts, which are looked up on
 * every access. Minutes, Hours, Days and Months take the remainder within the next larger interval
 * and divide it by their own, so they wrap; Years and the Total values are unbounded. Equality and
 * hashing use only the tick count, and Add and Subtract work on raw ticks.
 */
using System;

namespace Yggdrasil.Mechanics.Chrono
{
    public struct GameTimeSpan : IEquatable<GameTimeSpan>
    {
        private long ticks;

        #region Properties

        /// <summary>
        /// Get the number of ticks encompassed by this time span.
        /// </summary>
        public long Ticks
        {
            get { return ticks; }
        }

        public int Minutes
        {
            get
            {
                // If an hour were 60 ticks and a minute 1 tick, a span of 150 ticks gives (150 %
                // 60) / 1 = 30 minutes, and Hours gives 2 when a day is 1440 ticks.
                return (int)((ticks % GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Hour)) / GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Minute));
            }
        }

        public float TotalMinutes
        {
            get
            {
                // The cast to float happens before the division, so a 90-tick span with 60-tick
                // hours gives TotalHours of 1.5 rather than 1.
                return (float)ticks / GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Minute);
            }
        }

        public int Hours
        {
            get
            {
                return (int)((ticks % GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Day)) / GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Hour));
            }
        }

        public float TotalHours
        {
            get
            {
                return (float)ticks / GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Hour);
            }
        }

        public int Days
        {
            get
            {
                return (int)((ticks % GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Month)) / GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Day));
            }
        }

        public float TotalDays
        {
            get
            {
                return (float)ticks / GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Day);
            }
        }

        public int Months
        {
            get
            {
                return (int)((ticks % GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Year)) / GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Month));
            }
        }

        public float TotalMonths
        {
            get
            {
                return (float)ticks / GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Month);
            }
        }

        public int Years
        {
            get
            {
                // Years is not reduced by any larger interval, so it counts every whole year in
                // the span.
                return (int)(ticks / GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Year));
            }
        }

        public float TotalYears
        {
            get
            {
                return (float)ticks / GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Year);
            }
        }

        #endregion

        #region Constructors

        public GameTimeSpan(long ticks)
        {
            this.ticks = ticks;
        }

        public GameTimeSpan(int hours, int minutes)
            : this(0, 0, 0, hours, minutes)
        {
        }

        public GameTimeSpan(int days, int hours, int minutes)
            : this(0, 0, days, hours, minutes)
        {
        }

        public GameTimeSpan(int months, int days, int hours, int minutes)
            : this(0, months, days, hours, minutes)
        {
        }

        /// <summary>
        /// The shorter constructors forward here with zeros for the omitted leading parts. Each
        /// component is multiplied by its interval's tick count and the results are summed, so
        /// out-of-range values such as 90 minutes are accepted and just add more ticks.
        /// </summary>
        public GameTimeSpan(int years, int months, int days, int hours, int minutes)
            : this
            (
                years * GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Year) +
                months * GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Month) +
                days * GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Day) +
                hours * GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Hour) +
                minutes * GameDateTimeIntervalExtensions.GetTickCount(GameDateTimeInterval.Minute)
            )
        {
        }

        /// <summary>
        /// Taking the absolute difference makes the span non-negative and independent of the order
        /// of the two dates.
        /// </summary>
        public GameTimeSpan(GameDateTime startTime, GameDateTime endTime)
            : this(Math.Abs(endTime.Ticks - startTime.Ticks))
        {
        }

        #endregion

        #region Comparisons

        public override bool Equals(object obj)
        {
            return obj is GameTimeSpan ? Equals((GameTimeSpan)obj) : false;
        }

        public bool Equals(GameTimeSpan item)
        {
            return ticks == item.Ticks;
        }

        public override int GetHashCode()
        {
            return ticks.GetHashCode();
        }

        #endregion

        #region Static Operations

        public static GameTimeSpan Add(GameTimeSpan timeSpanA, GameTimeSpan timeSpanB)
        {
            return new GameTimeSpan(timeSpanA.Ticks + timeSpanB.Ticks);
        }

        public static GameTimeSpan Subtract(GameTimeSpan timeSpanA, GameTimeSpan timeSpanB)
        {
            // Subtraction can produce a negative span. C# remainder keeps the sign of the
            // dividend, so the components of such a span are negative too.
            return new GameTimeSpan(timeSpanA.Ticks - timeSpanB.Ticks);
        }

        #endregion

        #region Formatting

        public override string ToString()
        {
            return string.Format("{{Ticks:{0}}}", ticks);
        }

        /// <summary>
        /// Format arguments 0 to 4 are the wrapped components (years, months, days, hours,
        /// minutes), and 5 to 9 are the fractional totals in the same order. The default pattern
        /// uses only 0 to 4.
        /// </summary>
        public string Format(string format = "{0}y, {1}m, {2}d, {3}h, {4}m")
        {
            return string.Format
            (
                format,
                Years,
                Months,
                Days,
                Hours,
                Minutes,
                TotalYears,
                TotalMonths,
                TotalDays,
                TotalHours,
                TotalMinutes
            );
        }

        #endregion
    }
}
