namespace Yggdrasil.Mechanics.Chrono
{
  using System.Linq;
  using Lust;
  using Microsoft.Xna.Framework;

  /// <summary>
  /// Represents a major update loop that handlesa day-night lighting cycle.
  /// </summary>
  public sealed class DayNightCycle
  {
    /// <summary>
    /// Gets or sets the palette with which the day-night cycle color calculations are performed.
    /// </summary>
    public Color[] Palette
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether the day-night cycle is paused.
    /// </summary>
    public bool IsPaused
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the in-game date and time for this full update loop instance.
    /// </summary>
    public GameDateTime InGameDateTime
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the speed multiplier.
    /// A speed of zero means 'time' will stand still, and one means normal speed.
    /// </summary>
    public float SpeedMultiplier
    {
      get;
      set;
    }

    /// <summary>
    /// Gets the amount of hours in one day.
    /// </summary>
    public static float HoursPerDay
    {
      get
      {
        return hoursPerDay;
      }
    }

    /// <summary>
    /// Gets the amount of minutes in one hour.
    /// </summary>
    public static float MinutesPerHour
    {
      get
      {
        return minutesPerHour;
      }
    }
    
    /// <summary>
    /// Gets or sets the conversion rate for seconds to minutes.
    /// There are 60 seconds per minute, but time can be accelerated using this property.
    /// </summary>
    public float SecondsToMinutesConversionRate
    {
      get;
      set;
    }

    /// <summary>
    /// The amount of time that has elapsed since the start of the program.
    /// </summary>
    private float timeElapsed = 0.0f;

    /// <summary>
    /// Initializes a new instance of the DayNightCycle class.
    /// </summary>
    public DayNightCycle()
    {
      // The cycle starts on the epoch date at 08:00.
      InGameDateTime = new GameDateTime(
        GameDateTimeSettings.Epoch.Month, GameDateTimeSettings.Epoch.Day, GameDateTimeSettings.Epoch.Year,
        hour: 8, minute: 00);
      SecondsToMinutesConversionRate = 1.0f;
      SpeedMultiplier = 1.0f;
    }

    /// <summary>
    /// Gets the index corresponding to the in-game time in the provided palette.
    /// </summary>
    /// <param name="dateTime">The date and time with which the index will be calculated.</param>
    /// <returns>A zero-based index relative to the palette.</returns>
    private int GetPaletteIndex(GameDateTime dateTime)
    {
      if (Palette == null || Palette.Length == 0)
        return -1;

      // The time of day is mapped linearly onto the palette and truncated, for example 0.625 of a
      // day with 8 entries gives index 5. Only hour and minute are used, so the date never affects
      // the result.
      return (int)Microsoft.Xna.Framework.MathHelper.Lerp
      (
        0,
        Palette.Length,
        new GameTimeSpan(0, dateTime.Hour, dateTime.Minute).TotalHours / hoursPerDay
      );
    }

    /// <summary>
    /// Gets the specific color corresponding to the provided in-game time in the Palette property.
    /// </summary>
    /// <param name="dateTime">The date and time with which the color will be calculated.</param>
    /// <returns>A color astimated by interpolating two colors from the palette and using the time between them using the specified time.</returns>
    public Color GetColorByTime(GameDateTime? dateTime)
    {
      dateTime = dateTime ?? InGameDateTime;
      int from = GetPaletteIndex(dateTime.Value);

      // A null or empty palette yields transparent black.
      if (from == -1)
        return Color.FromNonPremultiplied(0, 0, 0, 0);
      
      int to   = from + 1;
      var fc   = Palette[from];
      // After the last entry the blend wraps to the first, so the end of the day fades back into
      // its start.
      var tc   = Palette[to >= Palette.Length ? 0 : to];
      
      float fh = (DayNightCycle.HoursPerDay / Palette.Length) * from;
      float th = (DayNightCycle.HoursPerDay / Palette.Length) * to;

      // The blend weight is the position within this entry's slice of the day, from 0 to 1.
      // Example: 3-hour slices starting at 15h, at 16:30 the weight is 0.5.
      return Color.Lerp(fc, tc, (new GameTimeSpan(0, dateTime.Value.Hour, dateTime.Value.Minute).TotalHours - fh) / (DayNightCycle.HoursPerDay / Palette.Length));
    }

    /// <summary>
    /// Updates the cycle components.
    /// </summary>
    /// <param name="delta">The amount of time that has passed since the last update.</param>
    public void Update(float delta)
    {
      if (!IsPaused)
      {
        // Each whole accumulated unit advances the clock by SecondsToMinutesConversionRate
        // minutes. At most one step happens per call; any surplus carries over to later calls.
        timeElapsed += delta * SpeedMultiplier;
        if (timeElapsed >= 1)
        {
          timeElapsed -= 1; // Keeps any remainder instead of resetting to zero.

          var minutes = 1.0f * SecondsToMinutesConversionRate;
          InGameDateTime = InGameDateTime.AddMinutes(minutes);
        }
      }
    }

    /// <summary>
    /// The amount of hours in one day.
    /// </summary>
    private static float hoursPerDay = new GameTimeSpan(days: 1, hours: 0, minutes: 0).TotalHours;

    /// <summary>
    /// The amount of minutes in one hour.
    /// </summary>
    private static float minutesPerHour = new GameTimeSpan(days: 0, hours: 1, minutes: 0).TotalMinutes;
  }
}
