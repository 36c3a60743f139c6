/*
 * Defines a game-type setting whose choices are whole multiples of Step, plus a win-condition test
 * that runs a script in the engine's virtual machine. Index 0 maps to 0 and shows as "Unlimited"
 * or "None". Any other index i maps to i × Step, and GetValueIndex reverses that by integer
 * division. IsPassing loads the player, the setting container, a null result and the game time
 * into the VM, runs Script to completion and reads back the bool the script stored.
 */
using Scribe;

namespace CydeNo.Core
{
    public sealed class ExponentialSetting : ISetting
    {
        public string Key { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public int Step { get; set; }
        public int MaxValue { get; set; }
        /// <summary>
        /// Step must be nonzero because this and GetValueIndex divide by it; Step 5 with MaxValue
        /// 60 gives 12.
        /// </summary>
        public int MaxIndex { get { return MaxValue / Step; } }
        public bool IsWinCondition { get; set; }
        public bool AllowsUnlimited { get; set; }
        public string Script { get; set; }

        public ExponentialSetting(string key, string displayName, string description, int step, int maxValue, bool allowsUnlimited)
        {
            Key = key;
            DisplayName = displayName;
            Description = description;
            Step = step;
            MaxValue = maxValue;
            AllowsUnlimited = allowsUnlimited;
        }

        public SettingValue GetValue(int index)
        {
            if (index == 0)
                return new SettingValue(0, AllowsUnlimited ? "Unlimited" : "None");
            return new SettingValue(index * Step, (index * Step).ToString());
        }

        public int GetValueIndex(object value)
        {
            // The value must be a boxed int, or the cast throws. Integer division rounds down, so
            // with Step 5 a value of 17 gives index 3.
            return ((int)value) / Step;
        }

        public bool IsPassing(GameEngine gameEngine, string playerId, GameTypeSetting container)
        {
            VirtualMachine virtualMachine = gameEngine.ScriptVM;
            virtualMachine[Setting.PlayerVariableName] = playerId;
            virtualMachine[Setting.ConditionVariableName] = container;
            virtualMachine[Setting.ConditionResultVariableName] = null;
            virtualMachine[Setting.GameTimeVariableName] = gameEngine.CurrentLobby.SecondsInGame;
            ScriptThread thread = virtualMachine.LoadChunk(Script);
            while (thread.IsRunning) ;
            // If the script leaves the result null, this unboxing cast throws.
            return (bool)virtualMachine[Setting.ConditionResultVariableName];
        }
    }
}
