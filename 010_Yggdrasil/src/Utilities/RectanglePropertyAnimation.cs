namespace Yggdrasil.Utilities
{
  using System;
  using System.Linq;
  using System.Reflection;
  using Microsoft.Xna.Framework;

  /// <summary>
  /// Represents a simple property animation that animates rectangle values.
  /// </summary>
  /// <typeparam name="TAnimatedObject">The type of the object to animate.</typeparam>
  public sealed class RectanglePropertyAnimation<TAnimatedObject> : AnimationBase where TAnimatedObject : IAnimatedObject
  {
    /// <summary>
    /// The name of the member to animate.
    /// </summary>
    private string memberName;

    /// <summary>
    /// The start value of the animation.
    /// </summary>
    private Rectangle startValue;

    /// <summary>
    /// The end value of the animation.
    /// </summary>
    private Rectangle endValue;

    /// <summary>
    /// The amount of time that has elapsed during the animation.
    /// </summary>
    private float timeElapsed;

    /// <summary>
    /// The amount of time the animation takes to complete.
    /// </summary>
    private float timeSpan;

    /// <summary>
    /// The callback to fire when the animation finishes.
    /// </summary>
    private Action<TAnimatedObject> finishCallback;

    /// <summary>
    /// After OnStart, exactly one of these is used. The field is looked up first, and the property
    /// only when no field matches.
    /// </summary>
    private FieldInfo fieldInfo;
    private PropertyInfo propertyInfo;
    
    /// <summary>
    /// Initializes a new instance of the RectanglePropertyAnimation class.
    /// </summary>
    /// <param name="memberName">The name of the member to animate.</param>
    /// <param name="endValue">The end value of the animation.</param>
    /// <param name="timeSpan">The amount of time the animation will take to complete.</param>
    /// <param name="finishCallback">The callback to fire when the animation finishes, or null.</param>
    public RectanglePropertyAnimation(string memberName, Rectangle endValue, float timeSpan, Action<TAnimatedObject> finishCallback)
    {
      this.memberName     = memberName;
      this.endValue       = endValue;
      this.timeSpan       = timeSpan;
      this.finishCallback = finishCallback;
    }

    /// <summary>
    /// Linearly interpolates a rectangle value.
    /// </summary>
    /// <param name="start">The start value.</param>
    /// <param name="end">The end value.</param>
    /// <param name="amount">The amount of interpolation.</param>
    /// <returns>A rectangle containing the interpolated result.</returns>
    private static Rectangle LerpRectangle(Rectangle start, Rectangle end, float amount)
    {
      var startPosition = new Vector2((float)start.X, (float)start.Y);
      var startSize     = new Vector2((float)start.Width, (float)start.Height);
      var endPosition   = new Vector2((float)end.X, (float)end.Y);
      var endSize       = new Vector2((float)end.Width, (float)end.Height);

      var newPosition   = Vector2.Lerp(startPosition, endPosition, amount);
      var newSize       = Vector2.Lerp(startSize, endSize, amount);
      // The int casts truncate: X going from 0 to 10 at amount 0.25 gives 2.5, stored as 2.
      return new Rectangle((int)newPosition.X, (int)newPosition.Y, (int)newSize.X, (int)newSize.Y);
    }

    /// <summary>
    /// Overrides the OnStart method to handle the reflection component of this animation.
    /// </summary>
    /// <param name="target">The target object of the animation. Necessary for reflection processes.</param>
    public override void OnStart(IAnimatedObject target)
    {
      base.OnStart(target);

      var type        = target.GetType();
      // A public field takes precedence over a property of the same name.
      this.fieldInfo  = type.GetField(memberName);
      if (this.fieldInfo == null)
      {
        this.propertyInfo = type.GetProperty(memberName);
        if (this.propertyInfo == null)
          throw new ArgumentException(string.Format("The supplied target does not contain a field or a property by the name '{0}'.", memberName));

        // The start value is captured when the animation starts, not when it is constructed, so it
        // begins from whatever the member holds then.
        this.startValue = (Rectangle)Convert.ChangeType(this.propertyInfo.GetValue(target, null), typeof(Rectangle));
      }
      else
      {
        this.startValue = (Rectangle)Convert.ChangeType(this.fieldInfo.GetValue(target), typeof(Rectangle));
      }
    }
    
    /// <summary>
    /// Takes a simulation step in which the target is updated with a new interpolated value.
    /// </summary>
    /// <param name="delta">The amount of time that has passed since the last update.</param>
    public override void OnStep(float delta)
    {
      // Clamping keeps the fraction at most 1. With timeSpan 0.5, elapsed 0.4 and delta 0.3,
      // elapsed becomes 0.5 and the fraction becomes 1.
      timeElapsed = Math.Min(timeSpan, timeElapsed + delta);

      // Each step writes through whichever member OnStart found, using the elapsed fraction of
      // timeSpan.
      if (this.fieldInfo != null)
        this.fieldInfo.SetValue(Target, Convert.ChangeType(LerpRectangle(startValue, endValue, timeElapsed / timeSpan), this.fieldInfo.FieldType));
      else
        this.propertyInfo.SetValue(Target, Convert.ChangeType(LerpRectangle(startValue, endValue, timeElapsed / timeSpan), this.propertyInfo.PropertyType), null);

      base.OnStep(delta);
    }

    /// <summary>
    /// Gets a value indicating whether the animation has finished.
    /// </summary>
    /// <returns>True if the animation has finished, false if otherwise.</returns>
    public override bool IsFinished()
    {
      // A timeSpan of zero or less counts as finished before any step has run.
      return timeElapsed >= timeSpan;
    }

    /// <summary>
    /// Handles the finishing of this animation by assigning the final value to the target,
    /// and firing the finish callback (if any).
    /// </summary>
    public override void OnFinish()
    {
      // Writing endValue exactly means the truncation in the steps cannot leave the final
      // rectangle short of its target.
      if (this.fieldInfo != null)
        this.fieldInfo.SetValue(Target, Convert.ChangeType(endValue, this.fieldInfo.FieldType));
      else
        this.propertyInfo.SetValue(Target, Convert.ChangeType(endValue, this.propertyInfo.PropertyType), null);

      // The callback is optional and receives the target cast back to TAnimatedObject.
      if (finishCallback != null)
        finishCallback((TAnimatedObject)Target);

      base.OnFinish();
    }
  }
}
