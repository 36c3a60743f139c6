/*
 * Animates a named public Vector3 field or property of an IAnimatedObject from its value at start
 * to a fixed end vector over a given time, using reflection to read and write it. OnStart finds
 * the member and records the start vector. Each OnStep moves the elapsed time forward and writes a
 * component-wise interpolation. OnFinish writes the exact end vector and then runs the optional
 * callback.
 */
using System;
using Microsoft.Xna.Framework;
using System.Reflection;

namespace Yggdrasil.Utilities
{
    /// <summary>
    /// An animation to change a Vector3 value over time.
    /// </summary>
    public sealed class Vector3PropertyAnimation<TAnimatedObject> : AnimationBase
        where TAnimatedObject : IAnimatedObject
    {
        // Members/Properties
        private string memberName;
        private Vector3 startValue;
        private Vector3 endValue;
        /// <summary>
        /// Elapsed time starts at zero and only grows; the animation ends once it reaches timeSpan.
        /// </summary>
        private float timeElapsed, timeSpan;

        private Action<TAnimatedObject> finishCallback;

        private FieldInfo fieldInfo;
        private PropertyInfo propertyInfo;

        public Vector3PropertyAnimation(string memberName, Vector3 endValue, float timeSpan, Action<TAnimatedObject> finishCallback)
        {
            this.memberName = memberName;
            this.endValue = endValue;
            this.timeSpan = timeSpan;
            this.finishCallback = finishCallback;
        }

        // Methods
        public override void OnStart(IAnimatedObject target)
        {
            base.OnStart(target);

            Type t = target.GetType();
            // Fields are looked up first, so a public field hides a property of the same name;
            // only one of the two infos is then used later.
            fieldInfo = t.GetField(memberName);
            if (fieldInfo == null)
            {
                propertyInfo = t.GetProperty(memberName);
                if (propertyInfo == null)
                    throw new ArgumentException(String.Format("The supplied target does not contain a field or a property by the name '{0}'.", memberName));
                // The member has to hold a Vector3 itself, since Convert.ChangeType passes a value
                // that is not IConvertible through only when its type already matches.
                startValue = (Vector3)Convert.ChangeType(propertyInfo.GetValue(target, null), typeof(Vector3));
            }
            else
                startValue = (Vector3)Convert.ChangeType(fieldInfo.GetValue(target), typeof(Vector3));
        }
        public override void OnStep(float delta)
        {
            // Clamped time gives a fraction of at most 1; e.g. start (0,0,0), end (10,20,0), span
            // 4, elapsed 1: fraction 0.25 gives (2.5,5,0).
            timeElapsed = Math.Min(timeSpan, timeElapsed + delta);
            if (fieldInfo != null)
                fieldInfo.SetValue(Target, Convert.ChangeType(Vector3.Lerp(startValue, endValue, timeElapsed / timeSpan), fieldInfo.FieldType));
            else
                propertyInfo.SetValue(Target, Convert.ChangeType(Vector3.Lerp(startValue, endValue, timeElapsed / timeSpan), propertyInfo.PropertyType), null);
            base.OnStep(delta);
        }
        public override bool IsFinished()
        {
            return timeElapsed >= timeSpan;
        }

        public override void OnFinish()
        {
            // Writing the exact end vector makes the final state independent of how the step
            // deltas added up.
            if (fieldInfo != null)
                fieldInfo.SetValue(Target, Convert.ChangeType(endValue, fieldInfo.FieldType));
            else
                propertyInfo.SetValue(Target, Convert.ChangeType(endValue, propertyInfo.PropertyType), null);
            if (finishCallback != null)
                finishCallback((TAnimatedObject)Target);
            base.OnFinish();
        }
    }
}
