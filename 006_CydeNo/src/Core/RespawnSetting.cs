/*
 * Defines the respawn-rate game setting, whose choices are indexes 0 to 180, each mapped to a
 * labelled value, with index 0 labelled "None".
 */
namespace CydeNo.Core
{
    public sealed class RespawnSetting : ISetting
    {
        public string Key
        {
            get { return "respawn"; }
        }
        public string DisplayName
        {
            get { return "Respawn Rate"; }
        }
        public string Description
        {
            get { return "The seconds you have to wait to respawn."; }
        }
        public int MaxIndex
        {
            // 60 * 3 gives 180, the highest selectable index.
            get { return 60 * 3; }
        }
        public bool IsWinCondition
        {
            get { return false; }
        }

        public RespawnSetting()
        { }

        /// <summary>
        /// The index doubles as the value; for example, index 45 yields value 45 labelled "45".
        /// </summary>
        public SettingValue GetValue(int index)
        {
            if (index == 0)
                return new SettingValue(0, "None");
            return new SettingValue(index, index.ToString());
        }
        public int GetValueIndex(object value)
        {
            // This is the inverse of GetValue: the stored value already is the index, so it must
            // be a boxed int or the cast throws.
            return (int)value;
        }

        public bool IsPassing(GameEngine gameEngine, string playerId, GameTypeSetting container)
        {
            // An index of 0 never passes.
            if (container.CurrentIndex == 0)
                return false;

            return gameEngine.CurrentLobby.Stats.GetTotalKillCount(playerId, true) >= (int)container.CurrentValue;
        }
    }
}
