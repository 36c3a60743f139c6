/*
 * Animates one numeric public property or field of a control, found by name through reflection,
 * from its value at start to a target value over a time span. OnStart resolves the member and
 * records the start value. OnStep advances the elapsed time and writes the interpolated value, and
 * IsFinished reports completion. OnFinish writes the exact target and invokes Finished. OnStart
 * must run before the others.
 */
using System;
using System.Reflection;

using SolnoLix.Core.Extensions;
using SolnoLix.Core.Math;

using Yggdrasil.Utilities;

namespace Yggdrasil.UI
{
	public sealed class PropertyAnimation : AnimationBase
	{
		#region Fields
		private string propertyName;
		private PropertyInfo propertyInfo;
		private FieldInfo fieldInfo;
		private bool isField = false;
		private float startValue = 0.0f;
		private float endValue = 0.0f;
		private float timeElapsed = 0.0f;
		private float timeSpan = 0.0f;
		#endregion And properties
		public Action<Control> Finished { get; set; }
		#region Constructors
		private PropertyAnimation()
		{
		}

		public PropertyAnimation(string propertyName, float targetValue, float timeSpan)
		{
			this.propertyName = propertyName;
			this.endValue = targetValue;
			this.timeSpan = timeSpan;
		}
		#endregion
		#region Public methods
		public void OnStart(Control control)
		{
			var controlType = control.GetType();

			// A property is tried first, and a public field only if no property matches; once
			// isField is set, later starts, including on a clone, go straight to the field.
			if (!isField)
				propertyInfo = controlType.GetProperty(propertyName);

			if (isField || propertyInfo == null)
			{
				fieldInfo = controlType.GetField(propertyName);
				isField = fieldInfo != null;
			}

			if (propertyInfo == null && fieldInfo == null)
				throw new InvalidOperationException(string.Format("The control does not contain a property or a field with the name {0}.", propertyName));

			if (isField)
			{
				if (!fieldInfo.FieldType.IsNumeric())
					throw new InvalidOperationException(string.Format("The field {0} is not a numeric type.", propertyName));

				startValue = (float)Convert.ChangeType(fieldInfo.GetValue(control), typeof(float));
			}
			else
			{
				if (!propertyInfo.PropertyType.IsNumeric())
					throw new InvalidOperationException(string.Format("The property {0} is not a numeric type.", propertyName));

				startValue = (float)Convert.ChangeType(propertyInfo.GetValue(control, null), typeof(float));
			}

			// A zero span would divide by zero in OnStep, so it becomes a span of 1 that has
			// already fully elapsed, which makes IsFinished true at once.
			if (timeSpan == 0.0f)
			{
				timeSpan = 1.0f;
				timeElapsed = 1.0f;
			}
		}

		public void OnStep(Control control, float delta)
		{
			timeElapsed += delta;

			// The fraction is elapsed time over span; for example, start 0, target 100, span 2 and
			// 0.5 elapsed writes 25. Converting back to an integer member rounds the float to the
			// nearest value.
			if (isField)
				fieldInfo.SetValue(control, Convert.ChangeType(MathHelper.Lerp(startValue, endValue, timeElapsed / timeSpan), fieldInfo.FieldType));
			else
				propertyInfo.SetValue(control, Convert.ChangeType(MathHelper.Lerp(startValue, endValue, timeElapsed / timeSpan), propertyInfo.PropertyType), null);
		}

		public bool IsFinished(Control control)
		{
			// Also finishes early if the member already equals the target, for example when start
			// and target are the same.
			var timeIsUp = timeElapsed >= timeSpan;

			if (isField)
				return timeIsUp || (float)Convert.ChangeType(fieldInfo.GetValue(control), typeof(float)) == endValue;
			else
				return timeIsUp || (float)Convert.ChangeType(propertyInfo.GetValue(control, null), typeof(float)) == endValue;
		}

		public void OnFinish(Control control)
		{
			if (isField)
				fieldInfo.SetValue(control, Convert.ChangeType(endValue, fieldInfo.FieldType));
			else
				propertyInfo.SetValue(control, Convert.ChangeType(endValue, propertyInfo.PropertyType), null);

			if (Finished != null)
				Finished(control);
		}

		public object Clone()
		{
			return new PropertyAnimation()
			{
				propertyName = this.propertyName,
				propertyInfo = this.propertyInfo,
				fieldInfo = this.fieldInfo,
				isField = this.isField,
				startValue = this.startValue,
				endValue = this.endValue,
				timeElapsed = this.timeElapsed,
				timeSpan = this.timeSpan,
			};
		}
		#endregion
	}
}
