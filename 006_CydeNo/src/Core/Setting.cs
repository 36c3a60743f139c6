/*
 * A data-driven setting whose values come from a fixed list passed to the constructor. Its win
 * check runs a script on the engine's Scribe virtual machine and exchanges data through four named
 * VM variables.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Sloth;
using Scribe;

namespace CydeNo.Core
{
    public sealed class Setting : ISetting
    {
        public const string PlayerVariableName = "WIN_CONDITION_PLAYER";
        public const string ConditionVariableName = "WIN_CONDITION";
        public const string ConditionResultVariableName = "WIN_CONDITION_RESULT";
        public const string GameTimeVariableName = "SECONDS_IN_GAME";

        SettingValue[] values;

        public string Key { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public int MaxIndex
        {
            get
            {
                // The last valid index into values; a setting built with no values reports -1.
                return values.Length - 1;
            }
        }

        public bool IsWinCondition { get; set; }

        public string Script { get; set; }

        public Setting(string key, string displayName, string description, params SettingValue[] values)
        {
            Key = key;
            DisplayName = displayName;
            Description = description;
            this.values = values;
        }

        public SettingValue GetValue(int index)
        {
            return values[index];
        }

        /// <summary>
        /// Returns the first matching position, so duplicate values resolve to the earlier index;
        /// returns -1 when nothing matches.
        /// </summary>
        public int GetValueIndex(object value)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i].Value.Equals(value))
                {
                    return i;
                }
            }

            return -1;
        }

        public bool IsPassing(GameEngine gameEngine, string playerId, GameTypeSetting container)
        {
            Scribe.VirtualMachine vm = gameEngine.ScriptVM;
            vm[PlayerVariableName] = playerId;
            vm[ConditionVariableName] = container;
            // The result is cleared before the run so that a value left by an earlier evaluation
            // is not read back if the script never sets it.
            vm[ConditionResultVariableName] = null;
            vm[GameTimeVariableName] = gameEngine.CurrentLobby.SecondsInGame;

            ScriptThread script = vm.LoadChunk(Script);

            // Blocks the calling thread, spinning until the script thread stops. The script is
            // expected to leave a bool in WIN_CONDITION_RESULT, which is cast below.
            do
            {
                // wait for script to run
            }
            while (script.IsRunning);

            return (bool)vm[ConditionResultVariableName];
        }
    }
}
