/*
 * Animates a Vector2-valued public field or property of an animated object toward an end value
 * over timeSpan seconds. The constructor only stores settings; OnStart resolves the member by
 * reflection and samples its start value. OnStep advances clamped time and writes the interpolated
 * vector, and OnFinish writes the exact end value, then invokes the optional callback with the
 * target.
 */
namespace Yggdrasil.Utilities
{
    using System;
    using System.Reflection;
    using System.Linq;
    using Microsoft.Xna.Framework;

    public sealed class Vector2PropertyAnimation<TAnimatedObject> : AnimationBase
        where TAnimatedObject : IAnimatedObject
    {
        public Vector2PropertyAnimation(string memberName, Vector2 endValue, float timeSpan, Action<TAnimatedObject> finishCallback)
        {
            this.memberName = memberName;
            this.endValue = endValue;
            this.timeSpan = timeSpan;
            this.finishCallback = finishCallback;
        }

        #region Methods

        public override void OnStart(IAnimatedObject target)
        {
            base.OnStart(target);

            Type targetType = target.GetType();

            // A field wins over a property of the same name. A missing member throws
            // ArgumentException when the animation starts, not when it is constructed.
            this.fieldInfo = targetType.GetField(this.memberName);
            if (this.fieldInfo == null)
            {
                this.propertyInfo = targetType.GetProperty(this.memberName);
                if (this.propertyInfo == null)
                    throw new ArgumentException(string.Format("The supplied target does not " +
                        "contain a field or a property by the name '{0}'.", this.memberName));

                this.startValue = (Vector2)Convert.ChangeType(this.propertyInfo.GetValue(target, null), typeof(Vector2));
            }
            else
                this.startValue = (Vector2)Convert.ChangeType(this.fieldInfo.GetValue(target), typeof(Vector2));

        }

        public override void OnStep(float delta)
        {
            // Elapsed time is clamped to timeSpan so progress never exceeds 1. With timeSpan 1,
            // elapsed 0.9 and delta 0.2, elapsed becomes 1.0, not 1.1.
            this.timeElapsed = Math.Min(this.timeSpan, this.timeElapsed + delta);

            if (this.fieldInfo != null)
                this.fieldInfo.SetValue(this.Target, Convert.ChangeType(Vector2.Lerp(startValue, endValue, this.timeElapsed / this.timeSpan), this.fieldInfo.FieldType));
            else
                this.propertyInfo.SetValue(this.Target, Convert.ChangeType(Vector2.Lerp(startValue, endValue, this.timeElapsed / this.timeSpan), this.propertyInfo.PropertyType), null);

            base.OnStep(delta);
        }

        public override bool IsFinished()
        {
            // Because elapsed time is clamped, this turns true exactly when it reaches timeSpan. A
            // timeSpan of zero or less makes it true from the start.
            return this.timeElapsed >= this.timeSpan;
        }

        public override void OnFinish()
        {
            if (this.fieldInfo != null)
                this.fieldInfo.SetValue(this.Target, Convert.ChangeType(this.endValue, this.fieldInfo.FieldType));
            else
                this.propertyInfo.SetValue(this.Target, Convert.ChangeType(this.endValue, this.propertyInfo.PropertyType), null);

            // The callback runs after the final value is written, so it sees the member at its end
            // value. The cast to TAnimatedObject throws if the target is of another type.
            if (this.finishCallback != null)
                this.finishCallback((TAnimatedObject)(object)this.Target);

            base.OnFinish();
        }

        #endregion // Methods

        private string memberName;
        private Vector2 startValue;
        private Vector2 endValue;
        private float timeElapsed;
        private float timeSpan;
        private Action<TAnimatedObject> finishCallback;

        private FieldInfo fieldInfo;
        private PropertyInfo propertyInfo;
    }
}
