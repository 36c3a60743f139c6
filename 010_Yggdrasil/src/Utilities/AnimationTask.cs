/*
 * Animates one public field or property of any object from its current value to a given end value
 * over a duration in seconds, using reflection to read and write the member. The constructor
 * resolves the member, captures the start value and picks one type-specific update function.
 * OnUpdate then adds the frame time, calls that function to write the interpolated value, and
 * kills the task once the value equals the end or the time has run out. OnKill writes the end
 * value itself, so the member is left exactly on target even if the last interpolated step
 * overshot or fell short.
 */
namespace Yggdrasil.Utilities
{
    using System;
    using System.Linq;
    using System.Reflection;

    using SolnoLix.Core.Utilities;

    using Microsoft.Xna.Framework;

    using MathHelper = SolnoLix.Core.Math.MathHelper;

    /// <summary>
    /// An object that animates the supplied target over the supplied duration.
    /// </summary>
    public sealed class AnimationTask : TaskBase
    {
        public object Target
        {
            get { return this.mTarget; }
            private set { this.mTarget = value; }
        }

        public string PropertyName
        {
            get { return this.mPropertyName; }
            private set { this.mPropertyName = value; }
        }

        public object StartValue
        {
            get { return this.mStartValue; }
            private set { this.mStartValue = value; }
        }

        public object EndValue
        {
            get { return this.mEndValue; }
            private set { this.mEndValue = value; }
        }

        public float Duration
        {
            get { return this.mDuration; }
            private set { this.mDuration = value; }
        }
        
        private enum PropertyType
        {
            Unknown,
            Single,
            Double,
            Integer,
            Point,
            Vector2,
            Vector3,
            Vector4,
            Color
        }

        /// <summary>
        /// Creates a new tween object with a tween time of the specified duration.
        /// </summary>
        /// <param name="target">The object to tween.</param>
        /// <param name="propertyName">Name of the target's property to tween.</param>
        /// <param name="endValue">The value the beginning value should reach at the end of the tween.</param>
        /// <param name="duration">The length time, in seconds, that the tween
        /// should take to modifiy the target's property from its current value to the end value.</param>
        /// <exception cref="System.ArgumentException"/>
        public AnimationTask(object target, string propertyName, object endValue, float duration)
        {
            // Reflection runs against the runtime type of target, so a member declared only on a
            // derived type is still found. A null target throws NullReferenceException here.
            this.targetType = target.GetType();

            this.Target = target;
            this.PropertyName = propertyName;
            this.Duration = duration;

            // A public field takes priority over a property of the same name. After this block
            // exactly one of fieldInfo and propertyInfo is non-null, and GetValue and SetValue
            // branch on that.
            this.fieldInfo = this.targetType.GetField(propertyName);
            if (this.fieldInfo == null)
            {
                this.propertyInfo = this.targetType.GetProperty(propertyName);
                if (this.propertyInfo == null)
                    throw new ArgumentException(string.Format("The target does not contain a field or a property with the name {0}.", propertyName), "propertyName");
            }

            // The start value is sampled once, here, so any change made to the member after
            // construction is overwritten by the interpolated values.
            this.StartValue = GetValue();
            this.EndValue = endValue;

            // A zero or negative duration kills the task at once. The type checks below still run,
            // so an unsupported member or a mismatched end value throws even in that case.
            if (duration <= 0.0f)
                Kill();

            // Types are compared by exact runtime type handle, so only the eight listed types
            // match. A float? property, for instance, falls through to the final else and throws.
            IntPtr typeHandle = (this.fieldInfo != null) ? fieldInfo.FieldType.TypeHandle.Value : this.propertyInfo.PropertyType.TypeHandle.Value;
            if (typeHandle == typeof(float).TypeHandle.Value)
                this.updateFunction = UpdateSingle;
            else if (typeHandle == typeof(double).TypeHandle.Value)
                this.updateFunction = UpdateDouble;
            else if (typeHandle == typeof(int).TypeHandle.Value)
                this.updateFunction = UpdateInteger;
            else if (typeHandle == typeof(Point).TypeHandle.Value)
                this.updateFunction = UpdatePoint;
            else if (typeHandle == typeof(Vector2).TypeHandle.Value)
                this.updateFunction = UpdateVector2;
            else if (typeHandle == typeof(Vector3).TypeHandle.Value)
                this.updateFunction = UpdateVector3;
            else if (typeHandle == typeof(Vector4).TypeHandle.Value)
                this.updateFunction = UpdateVector4;
            else if (typeHandle == typeof(Color).TypeHandle.Value)
                this.updateFunction = UpdateColor;
            else
                throw new ArgumentException("The AnimationTask class only works with single, double, integer, point, vector (2, 3, or 4) or colors.", "propertyName");

            // The end value must be boxed as exactly the member's type. Passing 5 for a float
            // property throws, while 5f is accepted; a null endValue throws NullReferenceException
            // here.
            if (endValue.GetType().TypeHandle.Value != typeHandle)
                throw new ArgumentException("The supplied end value's type must match the property's type exactly.", "endValue");
        }

        private object GetValue()
        {
            return (this.fieldInfo != null) ? this.fieldInfo.GetValue(this.Target) : this.propertyInfo.GetValue(this.Target, null);
        }

        private void SetValue(object newValue)
        {
            if (this.fieldInfo != null)
                this.fieldInfo.SetValue(this.Target, newValue);
            else
                this.propertyInfo.SetValue(this.Target, newValue, null);
        }

        /// <summary>
        /// Progress is elapsed time over Duration. With start 0, end 10, Duration 2 and one 0.5
        /// second update, progress is 0.25 and the value written is 2.5. Progress is not clamped,
        /// so a final update can pass 1 (2.1 / 2 = 1.05).
        /// </summary>
        private bool UpdateSingle(float delta)
        {
            float newValue = MathHelper.Lerp((float)this.StartValue, (float)this.EndValue, this.timeElapsed / this.Duration);
            SetValue(newValue);

            // Exact float equality ends the tween early only when the lerp lands precisely on the
            // end value; otherwise the elapsed-time test in OnUpdate ends it.
            return (newValue == (float)this.EndValue);
        }

        private bool UpdateDouble(float delta)
        {
            double newValue = MathHelper.Lerp((double)this.StartValue, (double)this.EndValue, this.timeElapsed / this.Duration);
            SetValue(newValue);

            return (newValue == (double)this.EndValue);
        }

        private bool UpdateInteger(float delta)
        {
            int newValue = MathHelper.Lerp((int)this.StartValue, (int)this.EndValue, this.timeElapsed / this.Duration);
            SetValue(newValue);

            return (newValue == (int)this.EndValue);
        }

        /// <summary>
        /// X and Y are interpolated separately with the integer Lerp overload, sharing one progress
        /// value.
        /// </summary>
        private bool UpdatePoint(float delta)
        {
            Point start = (Point)this.StartValue;
            Point end = (Point)this.EndValue;

            float progress = this.timeElapsed / this.Duration;

            Point newValue = new Point(
                MathHelper.Lerp(start.X, end.X, progress),
                MathHelper.Lerp(start.Y, end.Y, progress));

            SetValue(newValue);

            return (newValue == (Point)this.EndValue);
        }

        private bool UpdateVector2(float delta)
        {
            Vector2 start = (Vector2)this.StartValue;
            Vector2 end = (Vector2)this.EndValue;

            float progress = this.timeElapsed / this.Duration;

            Vector2 newValue = Vector2.Lerp(start, end, progress);

            SetValue(newValue);

            return (newValue == (Vector2)this.EndValue);
        }

        private bool UpdateVector3(float delta)
        {
            Vector3 start = (Vector3)this.StartValue;
            Vector3 end = (Vector3)this.EndValue;

            float progress = this.timeElapsed / this.Duration;

            Vector3 newValue = Vector3.Lerp(start, end, progress);

            SetValue(newValue);

            return (newValue == (Vector3)this.EndValue);
        }

        private bool UpdateVector4(float delta)
        {
            Vector4 start = (Vector4)this.StartValue;
            Vector4 end = (Vector4)this.EndValue;

            float progress = this.timeElapsed / this.Duration;

            Vector4 newValue = Vector4.Lerp(start, end, progress);

            SetValue(newValue);

            return (newValue == (Vector4)this.EndValue);
        }

        private bool UpdateColor(float delta)
        {
            Color start = (Color)this.StartValue;
            Color end = (Color)this.EndValue;

            float progress = this.timeElapsed / this.Duration;

            Color newValue = Color.Lerp(start, end, progress);

            SetValue(newValue);

            return (newValue == (Color)this.EndValue);
        }

        /// <summary>
        /// Snaps the member to EndValue, replacing any overshoot or shortfall left by the last
        /// interpolated step.
        /// </summary>
        protected override void OnKill()
        {
            SetValue(this.EndValue);
        }

        protected override void OnUpdate(float delta)
        {
            // Time is added before the update function runs, so the first update already moves the
            // value away from the start.
            this.timeElapsed += delta;

            // Either condition ends the task: the update function reports that EndValue was
            // reached, or the accumulated time has reached Duration.
            if (this.updateFunction(delta) || this.timeElapsed >= this.Duration)
                this.Kill();
        }

        private Type targetType = null;

        private System.Reflection.FieldInfo fieldInfo = null;
        private System.Reflection.PropertyInfo propertyInfo = null;

        /// <summary>
        /// Chosen once in the constructor according to the member's type, and called from OnUpdate
        /// on each update.
        /// </summary>
        private Func<float, bool> updateFunction;
        private float timeElapsed = 0.0f;

        private object mTarget;
        private string mPropertyName;
        private object mStartValue;
        private object mEndValue;
        private float mDuration;
    }
}
