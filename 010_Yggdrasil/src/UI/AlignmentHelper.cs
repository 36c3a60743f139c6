using Microsoft.Xna.Framework;

namespace Yggdrasil.UI
{
  /// <summary>
  /// Provides functionality for alignment of rectangles in the GUI subsystem.
  /// </summary>
  public static class AlignmentHelper
  {
		/// <summary>
		/// Aligns the specified inner box in the specified container box,
		/// according to the specified alignment.
		/// </summary>
		/// <param name="innerBox">The inner box to align.</param>
		/// <param name="containerBox">The box in which to align the inner box.</param>
		/// <param name="alignment">The side in which to align the inner box.</param>
    public static Rectangle Align(Rectangle innerBox, Rectangle containerBox, Alignment alignment)
    {
      // Store the new location of the inner box.
      int x = 0, y = 0;

      // Anything not in the left or center groups is treated as right-aligned. Centering uses
      // integer division: container X 10, width 100 and inner width 31 give 10 + 69 / 2 = 44. An
      // inner box wider than its container gets a negative offset and overhangs both edges.
      if (alignment == Alignment.TopLeft || alignment == Alignment.Left ||
        alignment == Alignment.BottomLeft)
        x = containerBox.X;
      else if (alignment == Alignment.TopCenter || alignment == Alignment.Center ||
        alignment == Alignment.BottomCenter)
        x = containerBox.X + (containerBox.Width - innerBox.Width) / 2;
      else
        x = containerBox.X + (containerBox.Width - innerBox.Width);

      // The same grouping applies vertically: anything not top or middle is bottom-aligned.
      if (alignment == Alignment.TopLeft || alignment == Alignment.TopCenter ||
        alignment == Alignment.TopRight)
        y = containerBox.Y;
      else if (alignment == Alignment.Left || alignment == Alignment.Center ||
        alignment == Alignment.Right)
        y = containerBox.Y + (containerBox.Height - innerBox.Height) / 2;
      else
        y = containerBox.Y + (containerBox.Height - innerBox.Height);

      // Only the position changes; the inner box keeps its own size.
      return new Rectangle(x, y, innerBox.Width, innerBox.Height);
    }
  }
}
