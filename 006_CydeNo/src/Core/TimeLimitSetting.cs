/*
 * Offers round lengths from index 0 (unlimited) to 60 minutes, where each index equals its minute
 * count, and reports the win condition as met once the lobby's elapsed seconds reach that length.
 */
using System;

namespace CydeNo.Core
{
	public sealed class TimeLimitSetting : ISetting
	{
		public string Key { get { return "timelimit"; } }
		public string DisplayName { get { return "Time Limit"; } }
		public string Description { get { return "The number of minutes the round should consist of."; } }
		public int MaxIndex { get { return 60; } }
		public bool IsWinCondition { get { return true; } }

		public TimeLimitSetting() { }

		public SettingValue GetValue(int index)
		{
			if (index == 0)
				return new SettingValue(0, "Unlimited");

			return new SettingValue(index, String.Format("{0} minutes", index));
		}

		public int GetValueIndex(object value)
		{
			return (Int32)value;
		}

		public bool IsPassing(GameEngine gameEngine, string player, GameTypeSetting container)
		{
			if (container.CurrentIndex == 0)
				return false;

			// Minutes are converted to seconds, so a value of 5 passes once 300 seconds have been
			// spent in game.
			return gameEngine.CurrentLobby.SecondsInGame >= (Int32)container.CurrentValue * 60;
		}
	}
}
