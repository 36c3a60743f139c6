/*
 * Names the score columns a label can show, including kill/death ratio.
 */
using Sloth;

namespace CydeNo.UI
{
    public enum ScoreLabelType
    {
        TotalKills, PlayerKills, TotalDeaths, KillDeathRatio, Suicides, Score,
    }
}
