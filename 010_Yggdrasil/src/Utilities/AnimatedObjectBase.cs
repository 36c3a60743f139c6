using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Yggdrasil.Utilities
{
    /// <summary>
    /// Represents a base class for animated game objects.
    /// </summary>
    /// <typeparam name="TDerived">The type of the derived class.</typeparam>
    public abstract class AnimatedObjectBase<TDerived> : IAnimatedObject
        where TDerived : AnimatedObjectBase<TDerived>
    {
        #region Properties

        /// <summary>
        /// Gets the current animations on this object.
        /// </summary>
        public IAnimation[] Animations
        {
            get
            {
                // ToArray returns a snapshot, so callers cannot change the running set, and Update
                // replacing the list does not affect an array already handed out.
                return animations.ToArray();
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new instance of <see cref="AnimatedObjectBase{TDerived}"/>.
        /// </summary>
        protected AnimatedObjectBase()
        {
            animations = new List<IAnimation>();
        }

        #endregion

        #region Member Methods

        IAnimatedObject IAnimatedObject.Animate(string memberName, float targetValue, float timeSpan, Action<IAnimatedObject> finishCallback)
        {
            // Action is contravariant and TDerived implements IAnimatedObject, so this cast is a
            // reference conversion; a null callback stays null.
            return Animate(memberName, targetValue, timeSpan, (Action<TDerived>)finishCallback);
        }

        IAnimatedObject IAnimatedObject.Animate(IAnimation animation)
        {
            return Animate(animation);
        }

        IAnimatedObject IAnimatedObject.Stop()
        {
            return Stop();
        }

        /// <summary>
        /// Starts a new animation of the specified float property on this object.
        /// </summary>
        /// <param name="memberName">The name of the property getter/setter pair.</param>
        /// <param name="targetValue">The target value for the animation.</param>
        /// <param name="timeSpan">The amount of time in seconds the animation should take.</param>
        /// <param name="finishCallback">A callback that will be invoked when the animation is finished.</param>
        /// <returns>The object animation is called on.</returns>
        public TDerived Animate(string memberName, float targetValue, float timeSpan, Action<TDerived> finishCallback)
        {
            return Animate(new NumericPropertyAnimation<TDerived>(memberName, targetValue, timeSpan, finishCallback));
        }

        /// <summary>
        /// Starts a new animation of the specified Vector2 property on this object.
        /// </summary>
        /// <param name="memberName">The name of the property getter/setter pair.</param>
        /// <param name="targetValue">The target value for the animation.</param>
        /// <param name="timeSpan">The amount of time in seconds the animation should take.</param>
        /// <param name="finishCallback">A callback that will be invoked when the animation is finished.</param>
        /// <returns>The object animation is called on.</returns>
        public TDerived Animate(string memberName, Vector2 targetValue, float timeSpan, Action<TDerived> finishCallback)
        {
            return Animate(new Vector2PropertyAnimation<TDerived>(memberName, targetValue, timeSpan, finishCallback));
        }

        /// <summary>
        /// Starts a new animation of the specified Vector3 property on this object.
        /// </summary>
        /// <param name="memberName">The name of the property getter/setter pair.</param>
        /// <param name="targetValue">The target value for the animation.</param>
        /// <param name="timeSpan">The amount of time in seconds the animation should take.</param>
        /// <param name="finishCallback">A callback that will be invoked when the animation is finished.</param>
        /// <returns>The object animation is called on.</returns>
        public TDerived Animate(string memberName, Vector3 targetValue, float timeSpan, Action<TDerived> finishCallback)
        {
            return Animate(new Vector3PropertyAnimation<TDerived>(memberName, targetValue, timeSpan, finishCallback));
        }

        /// <summary>
        /// Starts a new animation of the specified Vector4 property on this object.
        /// </summary>
        /// <param name="memberName">The name of the property getter/setter pair.</param>
        /// <param name="targetValue">The target value for the animation.</param>
        /// <param name="timeSpan">The amount of time in seconds the animation should take.</param>
        /// <param name="finishCallback">A callback that will be invoked when the animation is finished.</param>
        /// <returns>The object animation is called on.</returns>
        public TDerived Animate(string memberName, Vector4 targetValue, float timeSpan, Action<TDerived> finishCallback)
        {
            return Animate(new Vector4PropertyAnimation<TDerived>(memberName, targetValue, timeSpan, finishCallback));
        }

        /// <summary>
        /// Starts a new animation of the specified rectangle property on this object.
        /// </summary>
        /// <param name="memberName">The name of the property getter/setter pair.</param>
        /// <param name="targetValue">The target value for the animation.</param>
        /// <param name="timeSpan">The amount of time in seconds the animation should take.</param>
        /// <param name="finishCallback">A callback that will be invoked when the animation is finished.</param>
        /// <returns>The object animation is called on.</returns>
        public TDerived Animate(string memberName, Rectangle targetValue, float timeSpan, Action<TDerived> finishCallback)
        {
            return Animate(new RectanglePropertyAnimation<TDerived>(memberName, targetValue, timeSpan, finishCallback));
        }

        /// <summary>
        /// Starts a new method animation on this object.
        /// </summary>
        /// <param name="onStart">The method invoked when the animation is started.</param>
        /// <param name="onStep">The method invoked each time a new step is progressed on the animation.</param>
        /// <param name="isFinished">A predicate evaluated after each step to determine whether or not the animation is finished.</param>
        /// <param name="onFinish">A method called when the animation ends. This may be a null reference.</param>
        public TDerived Animate(Action<TDerived> onStart, Action<TDerived, float> onStep, Func<TDerived, bool> isFinished, Action<TDerived> onFinish = null)
        {
            return Animate(new MethodAnimation<TDerived>(onStart, onStep, isFinished, onFinish));
        }

        /// <summary>
        /// Starts the specified animation on this control.
        /// </summary>
        /// <param name="animation">The animation to start.</param>
        /// <returns>The object animation is called on.</returns>
        public TDerived Animate(IAnimation animation)
        {
            // OnStart runs before the animation is added. If it throws, for example on an unknown
            // member name, nothing is added.
            animation.OnStart(this);
            animations.Add(animation);
            // Returning the object as TDerived lets calls chain on the derived type. This relies
            // on the instance actually being a TDerived.
            return (TDerived)this;
        }

        /// <summary>
        /// Stops all running animations on this object.
        /// </summary>
        /// <returns>The object Stop() is called on.</returns>
        public TDerived Stop()
        {
            // A new list is assigned instead of clearing the old one because Update compares list
            // references to detect a Stop made from inside a step or finish callback. Stopped
            // animations get no OnFinish.
            animations = new List<IAnimation>();
            return (TDerived)this;
        }

        /// <summary>
        /// Updates the animated object.
        /// </summary>
        /// <param name="delta">The length in seconds of the time-step of the update cycle.</param>
        public virtual void Update(float delta)
        {
            // The list reference is captured so a Stop during this update can be detected. Animate
            // still adds to this same list, so an animation started from a callback is stepped
            // later in the same pass.
            var currentAnimations = animations;
            var remainingAnimations = new List<IAnimation>(currentAnimations.Count);
            // The loop ends early once Stop has swapped the list, so nothing more is stepped after
            // a stop.
            for (int i = 0; i < currentAnimations.Count && animations == currentAnimations; i++)
            {
                currentAnimations[i].OnStep(delta);
                // OnStep may itself call Stop. In that case the finish check and bookkeeping for
                // the stopped set are skipped.
                if (animations != currentAnimations)
                    break;

                // Finished animations get OnFinish and are dropped. All others are carried into
                // the next list.
                if (currentAnimations[i].IsFinished())
                {
                    currentAnimations[i].OnFinish();
                }
                else
                {
                    remainingAnimations.Add(currentAnimations[i]);
                }
            }

            // The survivors are committed only if no Stop happened. Otherwise the fresh list from
            // Stop, plus anything started after it, is kept.
            if (animations == currentAnimations)
                animations = remainingAnimations;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Assigned in the constructor. It is only ever replaced, never set back to null.
        /// </summary>
        private List<IAnimation> animations = null;

        #endregion
    }
}
