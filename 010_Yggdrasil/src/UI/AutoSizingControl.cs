namespace Yggdrasil.UI
{
  using System;
  using Microsoft.Xna.Framework;

  /// <summary>
  /// Represents an auto-sizing control.
  /// </summary>
  public abstract class AutoSizingControl : Control
  {
    /// <summary>
    /// The width of the control.
    /// </summary>
    private int autoSizeWidth = 0;

    /// <summary>
    /// The height of the control.
    /// </summary>
    private int autoSizeHeight = 0;

    /// <summary>
    /// A value indicating whether the control automatically resizes to accomodate its contents.
    /// </summary>
    private bool autoSize = false;

    /// <summary>
    /// Initializes a new instance of the AutoSizingControl class.
    /// </summary>
    protected AutoSizingControl() 
      : base() { }

    /// <summary>
    /// Sets the hidden auto-size width and height values.
    /// Used by CalculateSize implementations to update the exposed properties.
    /// </summary>
    /// <param name="autoSizeWidth">The automatically calculated width.</param>
    /// <param name="autoSizeHeight">The automatically calculated height.</param>
    protected void SetAutoSizeValues(int autoSizeWidth, int autoSizeHeight)
    {
      // Only stores the values and fires no callback. Width and Height return them only while
      // AutoSize is true.
      this.autoSizeWidth = autoSizeWidth;
      this.autoSizeHeight = autoSizeHeight;
    }

    /// <summary>
    /// Handles the case when the AutoSize property has changed.
    /// </summary>
    protected virtual void OnAutoSizeChanged()
    {
      // The size is recalculated before listeners are notified, so AutoSizeChanged handlers read
      // the new size.
      CalculateSize();
      if (AutoSizeChanged != null)
        AutoSizeChanged(this);
    }

    /// <summary>
    /// Calculates the minimum 'auto-size' size for the control.
    /// Typically this size is the minimum size at which a control should be displayed 
    /// so all its contents are visible.
    /// </summary>
    protected abstract void CalculateSize();

    /// <summary>
    /// Overrides the width property to return the hidden auto-size width if AutoSize is true.
    /// </summary>
    public override int Width
    {
      get
      {
        if (AutoSize) return autoSizeWidth;
        else          return base.Width;
      }
      set
      {
        // An explicit width turns auto-sizing off, so the getter returns the stored value.
        // AutoSizeChanged fires before the new width is stored.
        AutoSize  = false;
        base.Width = value;
      }
    }

    /// <summary>
    /// Overrides the height property to return the hidden auto-size height if AutoSize is true.
    /// </summary>
    public override int Height
    {
      get
      {
        if (AutoSize) return autoSizeHeight;
        else          return base.Height;
      }
      set
      {
        // As with Width, an explicit height disables auto-sizing, and listeners are notified
        // before the new height is stored.
        AutoSize   = false;
        base.Height = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the control automatically resizes to accomodate its contents.
    /// </summary>
    public bool AutoSize
    {
      get
      {
        return autoSize;
      }
      set
      {
        // Assigning the current value does nothing, so no recalculation and no callback happen.
        if (autoSize != value)
        {
          autoSize = value;
          OnAutoSizeChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the callback that is fired when the AutoSize property is changed.
    /// </summary>
    public Action<Control> AutoSizeChanged { get; set; }

    public override void Refresh()
    {
      // Refresh always recalculates and notifies, even when AutoSize has not changed.
      CalculateSize(); // Update with any possible changes and
      if (AutoSizeChanged != null) // Make sure the parent view is relaid out.
        AutoSizeChanged(this);

      base.Refresh();
    }
  }
}
