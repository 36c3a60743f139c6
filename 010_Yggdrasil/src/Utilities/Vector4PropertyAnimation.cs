using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Yggdrasil.Core;

namespace Yggdrasil.Utilities
{
    using System;
    using System.Linq;
    using System.Reflection;
    using Microsoft.Xna.Framework;
    using Yggdrasil.Core;

    /// <summary>
    /// Defines an animation that controls a property that accepts a <see cref="Vector4" /> as a parameter.
    /// </summary>
    /// <typeparam name="TAnimatedObject">The type of animated object that this animation applies to.</typeparam>
    public sealed class Vector4PropertyAnimation<TAnimatedObject>
        : AnimationBase
        where TAnimatedObject : IAnimatedObject
    {
        /// <summary>
        /// The name of the member being animated.
        /// </summary>
        private String memberName;

        /// <summary>
        /// The starting value.
        /// </summary>
        private Vector4 startValue;

        /// <summary>
        /// The ending value.
        /// </summary>
        private Vector4 endValue;

        /// <summary>
        /// The current time elapsed.
        /// </summary>
        private Single timeElapsed;

        /// <summary>
        /// The length of the animation.
        /// </summary>
        private Single timeSpan;

        /// <summary>
        /// The callback for the finish function.
        /// </summary>
        private Action<TAnimatedObject> finishCallback;

        /// <summary>
        /// The member info created for the member.
        /// </summary>
        private FieldInfo fieldInfo;

        /// <summary>
        /// The member info created for the member.
        /// </summary>
        private PropertyInfo propertyInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="Vector4PropertyAnimation{TAnimatedObject}" /> class.
        /// </summary>
        /// <param name="memberName">The name of the member that contains the <see cref="Vector4"/> value.</param>
        /// <param name="endValue">The value that the animation should finish at.</param>
        /// <param name="timeSpan">The amount of time that the animation should run in seconds.</param>
        /// <param name="finishCallback">The callback to perform when the animation is finished.</param>
        public Vector4PropertyAnimation(String memberName, Vector4 endValue, Single timeSpan, Action<TAnimatedObject> finishCallback)
            : base()
        {
            // No reflection happens here. The member is resolved only in OnStart, against the
            // actual target.
            this.memberName = memberName;
            this.endValue = endValue;
            this.timeSpan = timeSpan;
            this.finishCallback = finishCallback;
        }

        /// <summary>
        /// Called when the animation is started.
        /// </summary>
        /// <param name="target">The object that the animation is being applied to.</param>
        public override void OnStart(IAnimatedObject target)
        {
            base.OnStart(target);

            // Get the type and figure out the field info for it.
            Type tInfo = target.GetType();
            // A public field is looked up before a property of the same name, and the field wins.
            fieldInfo = tInfo.GetField(memberName);

            if (fieldInfo == null)
            {
                // Try a property
                propertyInfo = tInfo.GetProperty(memberName);

                if (propertyInfo == null)
                    throw new ArgumentException(String.Format("The supplied target does not contain a field or a property by the name '{0}'.", memberName));

                // Get the value of the property
                this.startValue = (Vector4)Convert.ChangeType(propertyInfo.GetValue(target, null), typeof(Vector4));
            }
            else
            {
                // Get the value
                this.startValue = (Vector4)Convert.ChangeType(fieldInfo.GetValue(target), typeof(Vector4));
            }
        }

        /// <summary>
        /// Called to determine how to change the value.
        /// </summary>
        /// <param name="delta">The time that has elapsed since the last update.</param>
        public override void OnStep(Single delta)
        {
            // Clamping elapsed time makes the final step use progress 1 exactly, so the value
            // lands on endValue and does not pass it.
            timeElapsed = Math.Min(timeSpan, timeElapsed + delta);

            if (fieldInfo != null)
            {
                // Example: 0.25 s into a 1 s animation sets start + 0.25 × (end − start).
                fieldInfo.SetValue(Target, Convert.ChangeType(Vector4.Lerp(startValue, endValue, timeElapsed / timeSpan), fieldInfo.FieldType));
            }
            else
            {
                propertyInfo.SetValue(Target, Convert.ChangeType(Vector4.Lerp(startValue, endValue, timeElapsed / timeSpan), propertyInfo.PropertyType), null);
            }

            base.OnStep(delta);
        }

        /// <summary>
        /// Called to determine whether the animation is finished or not.
        /// </summary>
        /// <returns>A value indicating whether or not the animation is finished.</returns>
        public override Boolean IsFinished()
        {
            // With a timeSpan of zero or less, this is true after the first step.
            return timeElapsed >= timeSpan;
        }

        /// <summary>
        /// Called when the animation is finished and sets the object's value to the end value.
        /// </summary>
        public override void OnFinish()
        {
            if (fieldInfo != null)
            {
                // The exact end value is written again so float rounding in the last interpolated
                // step cannot leave the member short of it.
                this.fieldInfo.SetValue(Target, Convert.ChangeType(endValue, fieldInfo.FieldType));
            }
            else
            {
                propertyInfo.SetValue(Target, Convert.ChangeType(endValue, propertyInfo.PropertyType), null);
            }

            if (finishCallback != null)
                finishCallback((TAnimatedObject)Target);

            base.OnFinish();
        }
    }
}
