namespace Yggdrasil.Utilities
{
  /// <summary>
  /// Represents a simple property-dependent animation.
  /// </summary>
  public abstract class AnimationBase : IAnimation
  {
    /// <summary>
    /// Gets the target with which animation operations are to be performed.
    /// </summary>
    public IAnimatedObject Target { get; private set; }

    /// <summary>
    /// Handles the initialization of the animation.
    /// </summary>
    /// <param name="target">The target object of the animation.</param>
    public virtual void OnStart(IAnimatedObject target)
    {
      // Target is assigned only here, so overrides must call base.OnStart before they use Target.
      Target = target;
    }

    /// <summary>
    /// Handles a simulation step in which the state of the target should be updated.
    /// </summary>
    /// <param name="delta">The amount of time that passed since the last update.</param>
    public virtual void OnStep(float delta) { }

    /// <summary>
    /// Gets a value indicating whether the animation has finished.
    /// </summary>
    /// <returns>True if the animation has finisehd, false if otherwise.</returns>
    public virtual bool IsFinished()
    {
      // With this default, an animation that does not override it counts as finished at its first
      // check.
      return true;
    }

    /// <summary>
    /// Handles the post-finished state of the animation.
    /// </summary>
    public virtual void OnFinish() { }
  }
}
