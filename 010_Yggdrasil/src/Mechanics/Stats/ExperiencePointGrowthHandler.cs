/*
 * Defines conversions between experience points and levels. A factory returns a private linear
 * scheme in which each level costs the same fixed amount of experience.
 */
namespace Yggdrasil.Mechanics.Stats
{
    using System;

    using SolnoLix.Core.Math;

    using Yggdrasil.Mechanics.Growth;

    public abstract class ExperiencePointGrowthHandler
    {
        #region Methods

        public abstract Int32 CalculateLevelFromExperience(Int32 experiencePoints);

        public abstract Int32 CalculateExperienceFromLevel(Int32 level);

        public abstract Int32 CalculateExperienceNeeded(Int32 currentLevel);

        #endregion

        public static ExperiencePointGrowthHandler DefaultImplementation(Int32 experiencePerLevel)
        {
            return new LinearGrowthHandler() { ExperiencePerLevel = experiencePerLevel };
        }

        private sealed class LinearGrowthHandler : ExperiencePointGrowthHandler
        {
            public Int32 ExperiencePerLevel = 500;

            public override Int32 CalculateLevelFromExperience(Int32 experiencePoints)
            {
                // Levels start at 1: with 500 per level, 0 to 499 points give level 1, and 1200
                // points give level 3.
                return experiencePoints / ExperiencePerLevel + 1;
            }

            public override Int32 CalculateExperienceFromLevel(Int32 level)
            {
                // This is the inverse of the level formula, so level 3 starts at 1000 points, and
                // level 1 or lower needs 0.
                return Math.Max(0, level - 1) * ExperiencePerLevel;
            }

            public override Int32 CalculateExperienceNeeded(Int32 currentLevel)
            {
                // Returns the total at which the next level begins, so level 2 gives 1000,
                // matching CalculateExperienceFromLevel(3).
                return currentLevel * ExperiencePerLevel;
            }
        }
    }
}
