using System;

namespace Yggdrasil.Mechanics.Chrono {
  /// <summary>
  /// Represents a game date only.
  /// </summary>
  public struct GameDateTime {
    /// <summary>
    /// The ticks for this time.
    /// </summary>
    private long ticks;

    /// <summary>
    /// Gets the underlying number of ticks in this date.
    /// </summary>
    /// <value>The ticks.</value>
    public long Ticks {
      // Ticks are stored relative to GameDateTimeSettings.Epoch. Every component getter adds
      // Epoch.Ticks before dividing.
      get {
        return this.ticks;
      }
    }

    /// <summary>
    /// Gets the number of minutes since the previous hour.
    /// </summary>
    /// <value>The minutes.</value>
    public int Minute {
      get {
        // Worked example: with H ticks per hour and M per minute, an absolute value of 5H + 7M
        // gives minute 7. A negative absolute value yields zero or negative components, because %
        // and / truncate toward zero.
        return (int)((this.ticks + GameDateTimeSettings.Epoch.Ticks) % GameDateTimeInterval.Hour.GetTickCount() / GameDateTimeInterval.Minute.GetTickCount());
      }
    }

    /// <summary>
    /// Gets the number of hours since the beginning of the day.
    /// </summary>
    /// <value>The hours.</value>
    public int Hour {
      get {
        return (int)((this.ticks + GameDateTimeSettings.Epoch.Ticks) % GameDateTimeInterval.Day.GetTickCount() / GameDateTimeInterval.Hour.GetTickCount());
      }
    }

    /// <summary>
    /// Gets the number of days since the beginning of the month.
    /// </summary>
    /// <value>The days.</value>
    public int Day {
      get {
        // Day and Month are 1-based through the +1, while Year, Hour and Minute are 0-based. Every
        // month has the same tick length.
        return (int)((this.ticks + GameDateTimeSettings.Epoch.Ticks) % GameDateTimeInterval.Month.GetTickCount() / GameDateTimeInterval.Day.GetTickCount()) + 1;
      }
    }

    /// <summary>
    /// Gets the number of months since the beginning of the year.
    /// </summary>
    /// <value>The months.</value>
    public int Month {
      get {
        return (int)((this.ticks + GameDateTimeSettings.Epoch.Ticks) % GameDateTimeInterval.Year.GetTickCount() / GameDateTimeInterval.Month.GetTickCount()) + 1;
      }
    }

    /// <summary>
    /// Gets the number of years since the global epoch.
    /// </summary>
    /// <value>The year.</value>
    public int Year {
      get {
        // The long quotient is cast to int.
        return (int)((this.ticks + GameDateTimeSettings.Epoch.Ticks) / GameDateTimeInterval.Year.GetTickCount());
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Yggdrasil.Mechanics.Chrono.GameDateTime"/> struct.
    /// </summary>
    /// <param name="ticks">The number of ticks.</param>
    public GameDateTime(long ticks) {
      this.ticks = ticks;
    }

    /// <summary>
    /// Hour and minute are 0, so the result falls at midnight.
    /// </summary>
    public GameDateTime(int month, int day, int year)
    : this(month, day, year, 0, 0) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Yggdrasil.Mechanics.Chrono.GameDateTime"/> struct.
    /// </summary>
    /// <param name="month">The month.</param>
    /// <param name="day">The day.</param>
    /// <param name="year">The year.</param>
    /// <param name="hour">The hour.</param>
    /// <param name="minute">The minute.</param>
    public GameDateTime(int month, int day, int year, int hour, int minute) : this(
      ((month - 1) * GameDateTimeInterval.Month.GetTickCount()) +
      ((day - 1) * GameDateTimeInterval.Day.GetTickCount()) +
      (year * GameDateTimeInterval.Year.GetTickCount()) +
      (hour * GameDateTimeInterval.Hour.GetTickCount()) +
      (minute * GameDateTimeInterval.Minute.GetTickCount())) {
    }

    /// <summary>
    /// Adds the specified number of minutes.
    /// </summary>
    /// <returns>The new date and time.</returns>
    /// <param name="minutes">The minutes.</param>
    public GameDateTime AddMinutes(float minutes) {
      // A float times a long is evaluated in float, so the product keeps about 7 significant
      // digits. The cast to long then truncates toward zero.
      return new GameDateTime(this.ticks + (long)(minutes * GameDateTimeInterval.Minute.GetTickCount()));
    }

    /// <summary>
    /// Adds the specified number of hours.
    /// </summary>
    /// <returns>The new date and time.</returns>
    /// <param name="hours">The hours.</param>
    public GameDateTime AddHours(float hours) {
      return new GameDateTime(this.ticks + (long)(hours * GameDateTimeInterval.Hour.GetTickCount()));
    }

    /// <summary>
    /// Adds the specified number of days.
    /// </summary>
    /// <returns>The new date and time.</returns>
    /// <param name="days">The days.</param>
    public GameDateTime AddDays(float days) {
      return new GameDateTime(this.ticks + (long)(days * GameDateTimeInterval.Day.GetTickCount()));
    }

    /// <summary>
    /// Adds the specified number of months.
    /// </summary>
    /// <returns>The new date and time.</returns>
    /// <param name="months">The months.</param>
    public GameDateTime AddMonths(float months) {
      return new GameDateTime(this.ticks + (long)(months * GameDateTimeInterval.Month.GetTickCount()));
    }

    /// <summary>
    /// Adds the specified number of years.
    /// </summary>
    /// <returns>The new date and time.</returns>
    /// <param name="years">The years.</param>
    public GameDateTime AddYears(float years) {
      return new GameDateTime(this.ticks + (long)(years * GameDateTimeInterval.Year.GetTickCount()));
    }

    /// <summary>
    /// Adds the specified time span.
    /// </summary>
    /// <returns>The new date and time.</returns>
    /// <param name="timeSpan">The time span.</param>
    public GameDateTime AddTimeSpan(GameTimeSpan timeSpan) {
      // The span is applied as raw ticks, so it is exact, unlike the float-based Add methods.
      return new GameDateTime(this.ticks + timeSpan.Ticks);
    }

    /// <summary>
    /// Subtracts the specified time span.
    /// </summary>
    /// <returns>The new date and time.</returns>
    /// <param name="timeSpan">The time span.</param>
    public GameDateTime SubtractTimeSpan(GameTimeSpan timeSpan) {
      return new GameDateTime(this.ticks - timeSpan.Ticks);
    }

    /// <summary>
    /// Clears the time component of hte date and time.
    /// </summary>
    /// <returns>The new date and time.</returns>
    public GameDateTime ClearTime() {
      // Rebuilds the date from its components as an absolute value, then subtracts the epoch.
      // Hour, minute and any sub-minute ticks are dropped.
      int days = this.Day;
      int months = this.Month;
      int years = this.Year;

      return new GameDateTime(
        (years * GameDateTimeInterval.Year.GetTickCount()) +
        ((months - 1) * GameDateTimeInterval.Month.GetTickCount()) +
        ((days - 1) * GameDateTimeInterval.Day.GetTickCount()) -
        GameDateTimeSettings.Epoch.Ticks);
    }

    /// <summary>
    /// Sets the time component of the date and time.
    /// </summary>
    /// <returns>The new date and time.</returns>
    /// <param name="hour">The hours.</param>
    /// <param name="minute">The minutes.</param>
    public GameDateTime SetTime(int hour, int minute) {
      // Sub-minute ticks are dropped, because the date is rebuilt from whole components.
      return new GameDateTime(new GameDateTime(this.Month, this.Day, this.Year, hour, minute).Ticks - GameDateTimeSettings.Epoch.Ticks);
    }

    /// <summary>
    /// Clears the date component of hte date and time.
    /// </summary>
    /// <returns>The new date and time.</returns>
    public GameDateTime ClearDate() {
      // Only hour and minute survive. The result reads as that time on day 1, month 1, year 0 of
      // the absolute scale.
      int minutes = this.Minute;
      int hours = this.Hour;

      return new GameDateTime(
        (hours * GameDateTimeInterval.Hour.GetTickCount()) +
        (minutes * GameDateTimeInterval.Minute.GetTickCount()) -
        GameDateTimeSettings.Epoch.Ticks);
    }

    /// <summary>
    /// Sets the date component of hte date and time.
    /// </summary>
    /// <returns>The new date and time.</returns>
    /// <param name="month">The month.</param>
    /// <param name="day">The day.</param>
    /// <param name="year">The year.</param>
    public GameDateTime SetDate(int month, int day, int year) {
      return new GameDateTime(new GameDateTime(month, day, year, this.Hour, this.Minute).Ticks - GameDateTimeSettings.Epoch.Ticks);
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="Yggdrasil.Mechanics.Chrono.GameDateTime"/>.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="Yggdrasil.Mechanics.Chrono.GameDateTime"/>.</returns>
    public override string ToString() {
      // Returns raw epoch-relative ticks, not a calendar date.
      return ticks.ToString();
    }
    
    /// <summary>
    /// Formats the date and time to a specified string representation.
    /// </summary>
    /// <returns>The formatted representation.</returns>
    /// <param name="format">The format to use.</param>
    public string Format(string format = "{2:0000}-{1:00}-{0:00} {3:00}:{4:00}") {
      // Example: Hour 13 gives 1 PM, Hour 0 gives 12 AM, and Hour 12 gives 12 PM.
      int hour = (this.Hour >= 12 ? this.Hour - 12 : this.Hour);
      hour = ((this.Hour == 0 || this.Hour == 12 || this.Hour == 24) ? 12 : hour);
      string amOrPm = (this.Hour >= 12 ? "PM" : "AM");
      // Format arguments are: 0 day, 1 month, 2 year, 3 24-hour hour, 4 minute, 5 12-hour hour, 6
      // AM or PM.
      return string.Format(format, this.Day, this.Month, this.Year, this.Hour, this.Minute, hour, amOrPm);
    }

    /// <summary>
    /// Returns the date string representation of hte date and time.
    /// </summary>
    public string ToDateString() {
      return this.Format("{2:0000}-{1:00}-{0:00}");
    }

    /// <summary>
    /// Returns the time string representation of hte date and time.
    /// </summary>
    public string ToTimeString() {
      return this.Format("{3:00}:{4:00}");
    }
  }
}
