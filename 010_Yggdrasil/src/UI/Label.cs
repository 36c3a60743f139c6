namespace Yggdrasil.UI
{
  using Lust;
  using Microsoft.Xna.Framework;

  /// <summary>
  /// Represents a label.
  /// </summary>
  public class Label : AutoSizingControl
  {
    /// <summary>
    /// Initializes a new instance of the Label class.
    /// </summary>
    public Label() 
      : base() { }

    /// <summary>
    /// Calculates the minimum 'auto-size' size for the control.
    /// Typically this size is the minimum size at which a control should be displayed 
    /// so all its contents are visible.
    /// </summary>
    protected override void CalculateSize()
    {
      // Auto-size values change only while AutoSize is on. Without a font, the previous values
      // stay in place.
      if (!AutoSize)
        return;

      var font = Font;
      if (font == null)
        return;
     
      Vector2 autoSize = font.MeasureString(Text);
      autoSize.X += TextPadding.Horizontal;
      autoSize.Y += TextPadding.Vertical;
     
      // The casts truncate: a measured width of 40.7 plus 4 of horizontal padding gives 44.
      SetAutoSizeValues((int)autoSize.X, (int)autoSize.Y);
    }
  }
}
