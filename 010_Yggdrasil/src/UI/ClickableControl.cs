using Wrath;

namespace Yggdrasil.UI
{
  /// <summary>
  /// Represents a user interface widget that can be clicked by the user.
  /// </summary>
  public class ClickableControl : Control
  {
    /// <summary>
    /// Gets or sets a value indicating whether this ClickableControl instance is active.
    /// 
    /// A control is considered to be active when it is being pressed by the user.
    /// </summary>
    public bool IsActive { get; set; }

		public override ControlState State
		{
			get
			{
				// While pressed, Active overrides whatever state the base would report.
				if (IsActive)
					return ControlState.Active;

				return base.State;
			}
		}

    /// <summary>
    /// Initializes a new instance of the <see cref="ClickableControl"/> class.
    /// </summary>
    public ClickableControl()
    {
      IsActive = false;
    }

    /// <summary>
    /// Called when this control becomes focused.
    /// </summary>
    protected override void OnFocusGained()
    {
      // IsActive mirrors focus. Gaining focus marks the control as pressed, and losing focus
      // clears it.
      IsActive = true;
      base.OnFocusGained();
    }

    /// <summary>
    /// Called when this control loses focus.
    /// </summary>
    protected override void OnFocusLost()
    {
      IsActive = false;
      base.OnFocusLost();
    }

    /// <summary>
    /// Called when a mouse button is released while the mouse is over this control.
    /// </summary>
    /// <param name="args">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
    protected override void OnMouseButtonUp(MouseEventArgs args)
    {
      // The base handling runs while the control still has focus. Focus is released only
      // afterwards.
      base.OnMouseButtonUp(args);

      // Clickable elements should, by default, lose their focus after being released.
      if (HasFocus)
        HasFocus = false;
    }
  }
}
