using System;

namespace Yggdrasil.Utilities {

    /// <summary>
    /// Represents an animation that can be executed on an <see cref="IAnimatedObject"/>. Template for animations.
    /// </summary>
    public interface IAnimation {

        /// <summary>
        /// The target being animated by this animation.
        /// </summary>
        IAnimatedObject Target {
            // Read-only in the contract: the only way the interface hands an animation its target
            // is the argument to OnStart, so nothing here guarantees a value before OnStart has
            // been called.
            get;
        }

        /// <summary>
        /// Called when the animation first begins; sets any necessary variables.
        /// </summary>
        void OnStart(IAnimatedObject target);

        /// <summary>
        /// Called once per frame update. Should adjust the target member a bit.
        /// </summary>
        void OnStep(float delta);

        /// <summary>
        /// Returns whether the animation has finished; must return true in order for <see cref="OnFinish"/> to ever
        /// be called.
        /// </summary>
        bool IsFinished();

        /// <summary>
        /// Called once, when the animation is completely finished. Should clean up any variables left behind.
        /// </summary>
        void OnFinish();

    }

    /// <summary>
    /// Represents an object which may optionally have <see cref="IAnimation"/>s executed on it.
    /// </summary>
    public interface IAnimatedObject {

        /// <summary>
        /// Gets the (non-null) set of animations currently executing on this object.
        /// </summary>
        IAnimation[] Animations {
            // Callers may iterate this without a null check; with nothing running it should be an
            // empty array rather than null. The Animate and Stop methods return IAnimatedObject,
            // so calls can be chained.
            get;
        }

        /// <summary>
        /// Animates this object's member over a period of some number of seconds, to a specified target value,
        /// executing an optional callback after the animation is complete.
        /// </summary>
        /// <remarks>
        /// There is no Animate that just takes a target value, because the lazy way to do that is not necessarily
        /// going to be the right pattern, so it wouldn't get used in a lot of cases.</remarks>
        IAnimatedObject Animate(string memberName, float targetValue, float timeSpan, Action<IAnimatedObject> finishCallback);

        /// <summary>
        /// Animates this object by explicit use of an <see cref="IAnimation"/> implementation.
        /// </summary>
        IAnimatedObject Animate(IAnimation animation);

        /// <summary>
        /// Immediately stops all animations in this object.
        /// </summary>
        IAnimatedObject Stop();

        /// <summary>
        /// Updates all animations in this object.
        /// </summary>
        void Update(float delta);

    }
}
