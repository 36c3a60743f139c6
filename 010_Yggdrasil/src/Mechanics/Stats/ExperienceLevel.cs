using System;

namespace Yggdrasil.Mechanics.Stats
{
    /// <summary>
    /// Implements a leveling system.
    /// </summary>
    public sealed class ExperienceLevel
    {
        /// <summary>
        /// The current level.
        /// </summary>
        private int currentLevel = 1;

        /// <summary>
        /// The current experience points.
        /// </summary>
        private int currentExperiencePoints = 0;

        /// <summary>
        /// The total number of experience points needed.
        /// </summary>
        private int totalExperiencePointsNeeded = 0;

        /// <summary>
        /// Triggers when the level value changes.
        /// </summary>
        public event EventHandler LeveledUp;

        /// <summary>
        /// Gets or sets the current level.
        /// </summary>
        /// <value>The current level.</value>
        public int CurrentLevel
        {
            get { return this.currentLevel; }
            // Goes through SetFromLevel so points and threshold stay consistent with the new
            // level.
            set { SetFromLevel(value); }
        }

        /// <summary>
        /// Gets or sets the current experience points.
        /// </summary>
        /// <value>The current experience points.</value>
        public int CurrentExperiencePoints
        {
            get { return this.currentExperiencePoints; }
            set { SetFromExperiencePoints(value); }
        }

        /// <summary>
        /// Gets the total number of experience points needed to level up.
        /// </summary>
        /// <value>The total number of experience points needed to level up.</value>
        public int ExperiencePointsNeeded
        {
            // Stays positive because every setter levels up once points reach the threshold.
            get { return this.totalExperiencePointsNeeded - this.currentExperiencePoints; }
        }

        /// <summary>
        /// Gets the total number of experience points needed from this level to the next level.
        /// </summary>
        /// <value>The total number of experience points needed.</value>
        public int TotalExperiencePointsNeeded
        {
            get { return this.totalExperiencePointsNeeded; }
        }

        /// <summary>
        /// Gets the level progress.
        /// </summary>
        /// <value>The level progress.</value>
        public float LevelProgress
        {
            // Both values are cumulative totals, so this is not progress within the current level.
            // For example, 250 of 500 gives 0.5. A threshold of zero yields infinity or NaN rather
            // than an exception.
            get { return ((float)this.CurrentExperiencePoints)/(float)(this.totalExperiencePointsNeeded); }
        }

        /// <summary>
        /// Gets or sets the experience point growth handler.
        /// </summary>
        /// <value>The experience point growth handler.</value>
        public ExperiencePointGrowthHandler ExperiencePointGrowthHandler
        { get; set; }

        /// <summary>
        /// Gets or sets the tag.
        /// </summary>
        /// <value>The tag.</value>
        public object Tag
        { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExperienceLevel"/> class.
        /// </summary>
        public ExperienceLevel()
        {
            ExperiencePointGrowthHandler = Stats.ExperiencePointGrowthHandler.DefaultImplementation(500);
            // The level 1 threshold comes from the handler set just above. Replacing the handler
            // later leaves this value in place until the level changes.
            this.totalExperiencePointsNeeded = this.ExperiencePointGrowthHandler.CalculateExperienceNeeded(this.currentLevel);
        }

        /// <summary>
        /// Sets the levels from experience points.
        /// </summary>
        /// <param name="value">The value.</param>
        private void SetFromExperiencePoints(int value)
        {
            // Assigns a total, not a delta, and a lower value never lowers the level. The loop
            // ends only once the handler's threshold rises above the points. LeveledUp fires once
            // per level gained, so passing two thresholds fires it twice.
            this.currentExperiencePoints = value;
            while(this.currentExperiencePoints >= this.totalExperiencePointsNeeded) {
                this.currentLevel++;
                this.totalExperiencePointsNeeded = this.ExperiencePointGrowthHandler.CalculateExperienceNeeded(this.CurrentLevel);
                if(this.LeveledUp != null)
                    this.LeveledUp(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets the experience point levels based off the given level value.
        /// </summary>
        /// <param name="value">The value.</param>
        private void SetFromLevel(int value)
        {
            this.currentLevel = value;
            // Jumps straight to the level without raising LeveledUp; points become the handler's
            // amount for that level.
            this.currentExperiencePoints = this.ExperiencePointGrowthHandler.CalculateExperienceFromLevel(value);
            this.totalExperiencePointsNeeded = this.ExperiencePointGrowthHandler.CalculateExperienceNeeded(this.currentLevel);
        }

        /// <summary>
        /// Forces the character to level up, ignoring experience points.
        /// </summary>
        public void ForceLevelUp()
        {
            // Setting points exactly to the threshold makes the setter's loop gain at least one
            // level.
            this.CurrentExperiencePoints = this.totalExperiencePointsNeeded;
        }

        /// <summary>
        /// Adds the experience points.
        /// </summary>
        /// <param name="value">The value.</param>
        public void AddExperiencePoints(int value)
        {
            // Negative values reduce points but never the level. The sum wraps on int overflow in
            // the default unchecked context.
            this.currentExperiencePoints += value;
            while(this.currentExperiencePoints >= this.totalExperiencePointsNeeded) {
                this.currentLevel++;
                this.totalExperiencePointsNeeded = this.ExperiencePointGrowthHandler.CalculateExperienceNeeded(
                    this.currentLevel);

                if(this.LeveledUp != null)
                    this.LeveledUp(this, EventArgs.Empty);
            }
        }
    }
}
