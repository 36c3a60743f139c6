#region Using Statements

using System.IO.Compression;
using SolnoLix.Core.Extensions;
using Microsoft.Xna.Framework;
using CydeNo.Utilities;
using Yggdrasil.Core;
using Yggdrasil.Utilities;

#endregion

namespace CydeNo.Core
{
	/// <summary>
	/// Pairs an ISetting, which supplies the options, with the index the player has picked. Every
	/// Current* property resolves through Data.GetValue(CurrentIndex), so Data must be set before
	/// any of them is read.
	/// </summary>
	public sealed class GameTypeSetting
	{
		/// <summary>
		/// Gets or sets the actual data using the ISetting interface to allow for different data types.
		/// </summary>
		public ISetting Data
		{
			get;
			set;
		}

		/// <summary>
		/// Gets whether or not this is a win condition setting.
		/// </summary>
		public bool IsWinCondition
		{
			get
			{
				return this.Data.IsWinCondition;
			}
		}

		/// <summary>
		/// Gets or sets the index of the current option.
		/// </summary>
		public int CurrentIndex
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the current selected setting value.
		/// </summary>
		public SettingValue CurrentSettingValue
		{
			get
			{
				return this.Data.GetValue(this.CurrentIndex);
			}
		}

		/// <summary>
		/// Gets the current setting's value (without the display string).
		/// </summary>
		public object CurrentValue
		{
			get
			{
				return this.CurrentSettingValue.Value;
			}
		}

		/// <summary>
		/// Gets the current setting's value's display string.
		/// </summary>
		public string CurrentValueDisplayString
		{
			get
			{
				return this.CurrentSettingValue.DisplayString;
			}
		}
	}
}
