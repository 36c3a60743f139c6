/*
 * Animates a public field or property by writing a growing prefix of a target string, like
 * typed-out text. OnStart finds the member by name through reflection and records the length of
 * its current value. Each OnStep advances elapsed time and writes the prefix of endValue whose
 * length is interpolated from that start length to the end length. OnFinish writes the final
 * prefix and runs the callback.
 */
using Microsoft.Xna.Framework;
using System;
using System.Reflection;

namespace Yggdrasil.Utilities
{
    public sealed class StringPropertyAnimation : AnimationBase
    {
        #region Fields

        private string memberName;
        private string startValue;
        private string endValue;
        private float timeElapsed;
        private float timeSpan;
        private Action<IAnimatedObject> finishCallback;
        private FieldInfo fieldInfo;
        private PropertyInfo propertyInfo;

        #endregion

        #region Constructors

        public StringPropertyAnimation(string memberName, string endValue, float timeSpan, Action<IAnimatedObject> finishCallback)
        {
            this.memberName = memberName;
            this.endValue = endValue;
            this.timeSpan = timeSpan;
            this.finishCallback = finishCallback;
        }

        #endregion

        #region Methods

        public override void OnStart(IAnimatedObject target)
        {
            base.OnStart(target);

            Type targetType = target.GetType();
            // A public field takes precedence over a property with the same name. If neither
            // exists, starting throws ArgumentException.
            fieldInfo = targetType.GetField(memberName);

            if (fieldInfo == null)
            {
                propertyInfo = targetType.GetProperty(memberName);

                if (propertyInfo == null)
                    throw new ArgumentException(string.Format("The supplied target does not contain a field or a property by the name '{0}'.", memberName));

                // A null current value becomes empty, so the reveal starts from zero characters.
                startValue = (string)Convert.ChangeType(propertyInfo.GetValue(target, null), typeof(string)) ?? string.Empty;
            }
            else
                startValue = (string)Convert.ChangeType(fieldInfo.GetValue(target), typeof(string)) ?? string.Empty;
        }

        public override void OnStep(float delta)
        {
            // Elapsed time is clamped to timeSpan, so IsFinished becomes true once the full
            // duration has accumulated.
            timeElapsed = Math.Min(timeSpan, timeElapsed + delta);

            // Starting from an empty value and revealing "Hello" over 2 seconds, after 1 second
            // Lerp(0, 5, 0.5) = 2.5 truncates to 2 and "He" is written. The Min cap keeps the
            // length within endValue when the start value was longer.
            int valueLength = Math.Min(endValue.Length, (int)MathHelper.Lerp(startValue.Length, endValue.Length, timeElapsed / timeSpan));

            if (fieldInfo != null)
                fieldInfo.SetValue(Target, Convert.ChangeType(endValue.Substring(0, valueLength), fieldInfo.FieldType));
            else
                propertyInfo.SetValue(Target, Convert.ChangeType(endValue.Substring(0, valueLength), propertyInfo.PropertyType), null);

            base.OnStep(delta);
        }

        public override bool IsFinished()
        {
            return (timeElapsed >= timeSpan);
        }

        public override void OnFinish()
        {
            int valueLength = (int)MathHelper.Lerp(startValue.Length, endValue.Length, timeElapsed / timeSpan);

            if (fieldInfo != null)
                fieldInfo.SetValue(Target, Convert.ChangeType(endValue.Substring(0, valueLength), fieldInfo.FieldType));
            else
                propertyInfo.SetValue(Target, Convert.ChangeType(endValue.Substring(0, valueLength), propertyInfo.PropertyType), null);

            // The callback runs after the final value is written and before the base finish logic.
            if (finishCallback != null)
                finishCallback(Target);

            base.OnFinish();
        }

        #endregion
    }
}
