using SolnoLix.Core.Math;
using Lust;
using Microsoft.Xna.Framework;

namespace Yggdrasil.UI
{
  /// <summary>
  /// Represents a progress or health bar user interface element.
  /// </summary>
  public sealed class ProgressBar : Control
  {
    /// <summary>
    /// Gets or sets the current value of the progress bar.
    /// </summary>
    public int Value { get; set; }

    /// <summary>
    /// Gets or sets the maximum value of the progress bar.
    /// </summary>
    public int MaximumValue { get; set; }

    /// <summary>
    /// Gets or sets the color of the bar part of the progress bar.
    /// </summary>
    public Color BarColor { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the progress bar increases horizontally
    /// or vertically, and in which direction.
    /// </summary>
    public Orientation BarOrientation { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the progress bar increases from right 
    /// to left, if it is horizontal.
    /// </summary>
    public bool IsRightToLeft { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ProgressBar"/> class.
		/// </summary>
		public ProgressBar()
    {
      BarOrientation = Orientation.Horizontal;
      IsRightToLeft = false;
    }

    /// <summary>
    /// Draws the background of the progress bar.
    /// </summary>
    /// <param name="renderer">The renderer used to draw the progress bar.</param>
    protected override void OnDrawBackground(Renderer renderer)
    {
      base.OnDrawBackground(renderer);

      // A zero or negative maximum draws no bar, which also avoids dividing by zero. Value is not
      // clamped, so a value above MaximumValue gives a bar longer than the bounds.
      if (MaximumValue > 0)
      {
        // Calculate the percentage of the maximum value.
        var percentDone = (float)Value / MaximumValue;

				var bounds = GlobalBounds;
				// For flat styles, the bar is inset by BorderSize on every side. A 100x20 box with
				// BorderSize 2 gives a 96x16 area offset by 2.
				if (Styles[State] is FlatStyle) {
					var style = Styles[State] as FlatStyle;
					bounds = new Rectangle(bounds.X + style.BorderSize, bounds.Y + style.BorderSize, bounds.Width - style.BorderSize * 2, bounds.Height - style.BorderSize * 2);
				}

        if (BarOrientation == Orientation.Horizontal)
        {
          // The cast truncates toward zero, so 0.25 of 96 gives 24 px and 0.99 of 96 gives 95 px.
          var barWidth = (int)(bounds.Width * percentDone);

          if (!IsRightToLeft)
            renderer.DrawFilledRectangle(bounds.X, bounds.Y, barWidth, bounds.Height, BarColor);
          else
            renderer.DrawFilledRectangle(bounds.Right - barWidth, bounds.Y, barWidth, bounds.Height, BarColor);
        }
        else
        {
          var barHeight = (int)(bounds.Height * percentDone);

          // IsRightToLeft also sets the vertical direction. False fills down from the top, and
          // true grows up from the bottom.
          if (!IsRightToLeft)
						renderer.DrawFilledRectangle(bounds.X, bounds.Y, bounds.Width, barHeight, BarColor);
          else
						renderer.DrawFilledRectangle(bounds.X, bounds.Bottom - barHeight, bounds.Width, barHeight, BarColor);
        }
      }
    }

    /// <summary>
    /// Draws the textual part of the progress bar.
    /// </summary>
    /// <param name="renderer">The renderer used to draw the progress bar.</param>
    protected override void OnDrawText(Renderer renderer, string overrideText = null)
    {
      // By default, a progress bar will display its value and maximum value.
      if (overrideText == null)
      {
        // A custom Text is used as a format string, with Value as {0} and MaximumValue as {1}. The
        // default shows, for example, "30 / 120". Stray or out-of-range braces in Text make
        // string.Format throw.
        if (Text == null)
          overrideText = "{0} / {1}";
        else
          overrideText = Text;
      }

      // Format the text.
      overrideText = string.Format(overrideText, Value, MaximumValue);

      // Draw the text.
      base.OnDrawText(renderer, overrideText);
    }
  }
}
