/*
 * Pairs an arbitrary setting value with the text shown for it, so the value and its label stay
 * together.
 */
using Microsoft.Xna.Framework.Input;

namespace CydeNo.Core
{
	public sealed class SettingValue
	{
		#region <Properties>

		public object Value { get; set; }
		public string DisplayString { get; set; }
		#endregion

		#region <Constructors>

		public SettingValue() {}

		public SettingValue(object value, string displayString)
		{
			Value = value;
			DisplayString = displayString;
		}
		#endregion
	}
}
