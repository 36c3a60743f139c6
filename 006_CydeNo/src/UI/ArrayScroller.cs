using System;
using Microsoft.Xna.Framework;
using Yggdrasil.UI;

namespace CydeNo.UI
{
  public sealed class ArrayScroller<TValue> : ScrollerBase<TValue>
  {
    #region Fields

    private TValue[] items;

    #endregion

    #region Properties

    /// <summary>
    /// Gets the value currently shown.
    /// </summary>
    public override TValue Value
    {
      get
      {
        // This indexes the array directly, so it throws when Items is null or empty.
        return this.items[this.Index];
      }
    }

    /// <summary>
    /// Gets or sets the items.
    /// </summary>
    public TValue[] Items
    {
      get
      {
        return this.items;
      }
      set
      {
        this.items = value;
        this.OnItemsChanged();
      }
    }

    /// <summary>
    /// Gets or sets the format function.
    /// </summary>
    public Func<TValue, string> Format { get; set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ArrayScroller{TValue}" /> class.
    /// </summary>
    public ArrayScroller()
    {
    }

    #endregion

    #region Methods

    private void OnItemsChanged()
    {
      // Index is reset to 0 so it stays inside the new array.
      this.Index = 0;
      this.MinimumIndex = 0;
      // Null items give the range 0..0. An empty array gives a MaximumIndex of -1.
      this.MaximumIndex = this.Items == null ? 0 : this.Items.Length - 1;

      this.Refresh();
    }

    /// <summary>
    /// Called when the control is resized.
    /// </summary>
    protected override void OnResize()
    {
      // The text is refreshed only when AutoSize is off. The base resize runs either way.
      if (!this.AutoSize)
        this.Refresh();

      base.OnResize();
    }

    /// <summary>
    /// Refreshes this control.
    /// </summary>
    public override void Refresh()
    {
      // With no items, the current text is left as it is.
      if (this.Items != null)
      {
        if (this.Format != null)
          this.Text = this.Format(this.Value);
        else
          this.Text = this.Value == null ? string.Empty : this.Value.ToString();
      }

      base.Refresh();
    }

    #endregion
  }
}
