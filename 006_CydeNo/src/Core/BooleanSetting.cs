using System;
using SolnoLix.Core.Extensions;

namespace CydeNo.Core
{
    /// <summary>
    /// A setting that only has two potential values.
    /// </summary>
    public sealed class BooleanSetting : ISetting
    {
        private SettingValue[] values;
        public string Key
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public int MaxIndex { get { return values.Length - 1; } }

        public bool IsWinCondition { get { return false; } }

        public BooleanSetting(string key, string displayName, string description,
            string trueText, string falseText)
        {
            this.Key = key;
            this.DisplayName = displayName;
            this.Description = description;
            // Index 0 always holds true and index 1 false, so MaxIndex is 1, and GetValueIndex
            // depends on this order. A null text falls back to "true" or "false".
            this.values = new SettingValue[]
            {
                new SettingValue(true, trueText ?? "true"),
                new SettingValue(false, falseText ?? "false")
            };
        }

        public SettingValue GetValue(int index)
        {
            return values[index];
        }

        public int GetValueIndex(object value)
        {
            if (value is bool)
                return (bool)value ? 0 : 1;

            if (value is string)
                return ((string)value).ToLower() == "false" ? 1 : 0;

            // A null value also ends here, since it matches neither type check.
            throw new ArgumentException(string.Format("{0} is not a valid value for a BooleanSetting.", value));
        }

        /// <summary>
        /// Determines whether or not a given player meets a win condition.
        /// </summary>
        /// <param name="gameEngine">The current game engine.</param>
        /// <param name="playerId">The Id of the player in question.</param>
        /// <param name="container">The GameTypeSetting that contains this setting.</param>
        /// <returns>True if the player meets the win condition, false otherwise.</returns>
        public bool IsPassing(GameEngine gameEngine, string playerId, GameTypeSetting container)
        {
            // A boolean setting is never a win condition, so no player passes it.
            return false;
        }
    }
}
