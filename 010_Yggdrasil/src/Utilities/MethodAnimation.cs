using System;
using Yggdrasil.Utilities;

namespace Yggdrasil.Utilities
{
    /// <summary>
    /// Represents an animation that uses delegate methods to define its behavior.
    /// </summary>
    public sealed class MethodAnimation<TAnimatedObject> : IAnimation
        where TAnimatedObject : IAnimatedObject
    {
        #region Public Properties

        /// <summary>
        /// Gets the object targeted by the animation.
        /// </summary>
        public IAnimatedObject Target { get; private set; }

        /// <summary>
        /// Gets or sets the delegate method to invoke when the animation starts.
        /// </summary>
        public Action<TAnimatedObject> OnStart { get; set; }

        /// <summary>
        /// Gets or sets the delegate method to invoke for each frame of advance.
        /// </summary>
        public Action<TAnimatedObject, float> OnStep { get; set; }

        /// <summary>
        /// Gets or sets the delegate method to invoke for each frame of advance to determine
        /// whether the animation has completed.
        /// </summary>
        public Func<TAnimatedObject, bool> IsFinished { get; set; }

        /// <summary>
        /// Gets or sets the delegate method to invoke when the animation has completed.
        /// </summary>
        public Action<TAnimatedObject> OnFinish { get; set; }

        #endregion

        #region Construction

        /// <summary>
        /// Creates a new, empty method animation.
        /// </summary>
        public MethodAnimation() { }

        /// <summary>
        /// Creates a new method animation with the given delegate methods.
        /// </summary>
        /// <param name="onStart">The delegate method for the start of the animation.</param>
        /// <param name="onStep">The delegate method for each frame of advance.</param>
        /// <param name="isFinished">The delegate method for each frame of advance to determine
        /// if the animation is finished.</param>
        /// <param name="onFinish">The delegate method for the completion of the animation.</param>
        public MethodAnimation(Action<TAnimatedObject> onStart, Action<TAnimatedObject, float> onStep,
            Func<TAnimatedObject, bool> isFinished, Action<TAnimatedObject> onFinish)
        {
            OnStart = onStart;
            OnStep = onStep;
            IsFinished = isFinished;
            OnFinish = onFinish;
        }

        #endregion

        #region IAnimation Methods

        /// <summary>
        /// The interface members are implemented explicitly because the delegate properties use the
        /// same names. Target is captured here and used by every later call, so OnStart must run
        /// before OnStep, IsFinished or OnFinish. The cast throws InvalidCastException if the
        /// target is not a TAnimatedObject.
        /// </summary>
        void IAnimation.OnStart(IAnimatedObject target)
        {
            Target = target;
            if (OnStart != null) OnStart((TAnimatedObject)target);
        }

        /// <summary>
        /// A missing step delegate makes each frame a no-op.
        /// </summary>
        void IAnimation.OnStep(float delta)
        {
            if (OnStep != null) OnStep((TAnimatedObject)Target, delta);
        }

        bool IAnimation.IsFinished()
        {
            if (IsFinished != null) return IsFinished((TAnimatedObject)Target);
            // With no IsFinished delegate the animation reports itself finished at the first
            // check.
            return true;
        }

        void IAnimation.OnFinish()
        {
            // A missing finish delegate is skipped silently; Target is kept after finishing.
            if (OnFinish != null) OnFinish((TAnimatedObject)Target);
        }

        #endregion
    }
}
