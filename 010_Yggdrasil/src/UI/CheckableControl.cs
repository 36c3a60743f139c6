using System;
using Microsoft.Xna.Framework;
using Wrath;

namespace Yggdrasil.UI
{
  /// <summary>
  /// Represents a clickable user interface control that can have a checked/unchecked state.
  /// </summary>
  public class CheckableControl : ClickableControl
  {
    private bool isChecked = false;

    /// <summary>
    /// Gets or sets a value indicating whether this CheckableControl is checked.
    /// </summary>
    public bool IsChecked
    {
      get
      {
        return isChecked;
      }
      set
      {
        // Assigning the current value does nothing, so the callback fires only on a real change.
        if (isChecked != value)
        {
          isChecked = value;
          OnIsCheckedChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this check also happens
    /// when this control is 'clicked'.
    /// </summary>
    public bool CheckOnClick { get; set; }

    /// <summary>
    /// Gets or sets the callback which gets called when the <see cref="IsChecked"/>
    /// property changes.
    /// </summary>
    public Action<Control> IsCheckedChanged { get; set; }

    /// <summary>
    /// Gets the current state of the control.
    /// </summary>
    public override ControlState State
    {
			get
			{
				// Without CheckOnClick, the checked state has no effect on the look. With it,
				// Selected outranks Active, so a checked control being pressed still shows as
				// Selected.
				if (!CheckOnClick)
					return base.State;

				if (IsChecked)
					return ControlState.Selected;

				if (IsActive)
					return ControlState.Active;

				return IsEnabled ? ControlState.Normal : ControlState.Disabled;
			}
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CheckableControl"/> class.
    /// </summary>
    public CheckableControl()
      : base()
    {
    }

    protected override void OnClick(MouseButton button, Point position)
    {
      // Toggling happens before the base click handling, so anything that handling does already
      // sees the new IsChecked value.
      if (CheckOnClick)
        ToggleCheck();

      base.OnClick(button, position);
    }

    /// <summary>
    /// Called when the <see cref="IsChecked"/> property's value changes.
    /// </summary>
    protected virtual void OnIsCheckedChanged()
    {
      // The callback is optional, and a null one is skipped.
      if (IsCheckedChanged != null)
        IsCheckedChanged(this);
    }

    /// <summary>
    /// Checks this control.
    /// </summary>
    public void Check()
    {
      IsChecked = true;
    }

    /// <summary>
    /// Unchecks this control.
    /// </summary>
    public void Uncheck()
    {
      IsChecked = false;
    }

    /// <summary>
    /// Sets the IsChecked property to its opposite.
    /// </summary>
    public void ToggleCheck()
    {
      IsChecked = !IsChecked;
    }
  }
}
