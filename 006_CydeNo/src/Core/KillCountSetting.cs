/*
 * A fixed win-condition setting whose value is a kill target chosen in steps of five. It passes
 * once a player's total kills in the current lobby reach that target.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Sloth;

namespace CydeNo.Core
{
    public sealed class KillCountSetting : ISetting
    {
        public string Key
        {
            get
            {
                return "kills";
            }
        }

        public string DisplayName
        {
            get
            {
                return "Kill Count";
            }
        }

        public string Description
        {
            get
            {
                return "The number of kills needed to end the match.";
            }
        }

        public int MaxIndex
        {
            get
            {
                return 40;
            }
        }

        public bool IsWinCondition
        {
            get
            {
                return true;
            }
        }

        public KillCountSetting()
        {

        }

        /// <summary>
        /// Index 0 means no limit and carries value 0. Any other index maps to index * 5, so index
        /// 3 gives 15 and MaxIndex 40 gives 200.
        /// </summary>
        public SettingValue GetValue(int index)
        {
            if (index == 0)
            {
                return new SettingValue(0, "Unlimited");
            }
            return new SettingValue(index * 5, (index * 5).ToString());
        }

        public int GetValueIndex(object value)
        {
            // Inverse of GetValue by integer division: 25 gives 5, 0 gives the Unlimited index,
            // and 23 truncates to 4 (value 20).
            return (int)value / 5;
        }

        public bool IsPassing(GameEngine gameEngine, string playerId, GameTypeSetting container)
        {
            // An unlimited target never passes; otherwise a value of 0 would count as reached at
            // zero kills.
            if (container.CurrentIndex == 0)
            {
                return false;
            }

            return gameEngine.CurrentLobby.Stats.GetTotalKillCount(playerId, true) >= (int)container.CurrentValue;
        }
    }
}
