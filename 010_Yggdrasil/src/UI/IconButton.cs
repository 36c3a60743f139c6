using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SolnoLix.Core.Extensions;

namespace Yggdrasil.UI
{
  /// <summary>
  /// Represents a user interface button which can display an icon.
  /// </summary>
  public sealed class IconButton : CheckableControl
  {
    ControlState? transitioningTo = null;
    float transitionTimeElapsed = 0.0f;
    float transitionDelay = 0.5f;

    /// <summary>
    /// Gets or sets the texture that the icon's region resides on.
    /// </summary>
    public Texture2D IconTexture { get; set; }

    /// <summary>
    /// Gets the location of the texture for the currently active
    /// control state of the control.
    /// </summary>
    public Rectangle IconTextureRegion
    {
      get
      {
        // The icon texture holds two equal halves side by side: the left one for the normal look,
        // the right one for hover, active and selected.
        int triangleWidth = IconTexture.Width / 2;

        float x = 0.0f;
        // The half-width source window slides between the halves. For a 64-wide texture going to
        // Normal, 0.25 s into 0.5 s gives x = Lerp(32, 0, 0.5) = 16.
        if (transitioningTo != null)
        {
          // Calculate how to transition
          if (transitioningTo.Value == ControlState.Normal)
            x = Microsoft.Xna.Framework.MathHelper.Lerp(triangleWidth, 0, transitionTimeElapsed / transitionDelay);
          else
            x = Microsoft.Xna.Framework.MathHelper.Lerp(0, triangleWidth, transitionTimeElapsed / transitionDelay);

          // We are transitioning, so return the lerp
          return new Rectangle((int)x, 0,
            triangleWidth, IconTexture.Height);
        }

        if (State.IsIn(ControlState.Hover, ControlState.Active, ControlState.Selected))
          return new Rectangle(triangleWidth, 0,
            triangleWidth, IconTexture.Height);

        return new Rectangle(0, 0, triangleWidth, IconTexture.Height);
      }
    }

    /// <summary>
    /// Gets or sets the transition type between control states.
    /// </summary>
    public TransitionType TransitionType { get; set; }

    public override ControlState State
    {
      get
      {
        // With CheckOnClick, hover and active are ignored, and a checked button reports Selected
        // even when disabled.
        if (!CheckOnClick)
          return base.State;

        if (IsChecked)
          return ControlState.Selected;

        return IsEnabled ? ControlState.Normal : ControlState.Disabled;
      }
    }

    public IconButton()
      : base()
    {
    }

    /// <summary>
    /// Transitions this control to another state.
    /// </summary>
    private void TransitionTo(ControlState controlState)
    {
      // We will not transition if the transition type is instant
      if (TransitionType == TransitionType.Instant)
        return;

      // Setup the transition
      transitioningTo = controlState;
      // A new transition restarts from zero, so one begun mid-way jumps to the far end of the
      // slide.
      transitionTimeElapsed = 0.0f;
      transitionDelay = 0.5f;
    }

    protected override void OnIsCheckedChanged()
    {
      if (IsChecked)
        TransitionTo(ControlState.Selected);
      else
        TransitionTo(ControlState.Normal);

      base.OnIsCheckedChanged();
    }

    protected override void OnDrawBackground(Renderer renderer)
    {
      // Draw it in the icon texture
      if (IconTexture != null)
        renderer.DrawTexture(IconTexture, GlobalBounds, IconTextureRegion,
          State == ControlState.Disabled ? Color.Gray : Color.White);
      else
        base.OnDrawBackground(renderer);
    }

    protected override void OnDrawText(Renderer renderer, string overrideText = null)
    {
        // We won't draw any text for this
    }

		public override void Update(float delta)
		{
			if (transitioningTo != null)
      {
        // Elapsed is clamped to the delay so the lerp ratio never passes 1. The transition clears
        // on the update after it completes.
        if (transitionTimeElapsed < transitionDelay)
          transitionTimeElapsed = System.Math.Min(transitionDelay, transitionTimeElapsed + delta);
        else
          transitioningTo = null;
      }

      base.Update(delta);
		}
  }
}
