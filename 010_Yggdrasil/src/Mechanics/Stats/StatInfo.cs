using Yggdrasil.Utilities;
using Yggdrasil.Mechanics.Stats;

namespace Yggdrasil.Mechanics.Stats
{
    /// <summary>
    /// Provides metadata about a <see cref="Stat"/>.
    /// </summary>
    public sealed class StatInfo
    {
        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        public int Key
        { get; set; }

        /// <summary>
        /// Gets or sets the short name.
        /// </summary>
        /// <value>The short name.</value>
        public string ShortName
        { get; set; }

        /// <summary>
        /// Gets or sets the name of the displayed.
        /// </summary>
        /// <value>The name of the displayed.</value>
        public string DisplayName
        { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        { get; set; }

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        /// <value>The minimum value.</value>
        public int MinimumValue
        { get; set; }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        /// <value>The maximum value.</value>
        public int MaximumValue
        { get; set; }

        /// <summary>
        /// Leaves Key, MinimumValue and MaximumValue at zero and the strings null until the
        /// properties are set.
        /// </summary>
        public StatInfo()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="StatInfo"/> class.
        /// </summary>
        /// <param name="key">The <see cref="StatSet"/> key.</param>
        /// <param name="shortName">The short name.</param>
        /// <param name="displayName">Name of the display.</param>
        /// <param name="description">The description.</param>
        /// <param name="minimumValue">The minimum value.</param>
        /// <param name="maximumValue">The maximum value.</param>
        public StatInfo(int key, string shortName, string displayName, string description, int minimumValue, int maximumValue)
        {
            // Values are stored as given; minimumValue is not checked against maximumValue.
            this.Key = key;
            this.ShortName = shortName;
            this.DisplayName = displayName;
            this.Description = description;
            this.MinimumValue = minimumValue;
            this.MaximumValue = maximumValue;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="stats">The stat set.</param>
        /// <returns>A <see cref="System.Int32"/> which represents the value of the given stat set key.</returns>
        public int GetValue(StatSet stats)
        {
            return stats[Key];
        }

        /// <summary>
        /// Sets the given stat set key's value.
        /// </summary>
        /// <param name="stats">The stat set.</param>
        /// <param name="newValue">The new value.</param>
        public void SetValue(StatSet stats, int newValue)
        {
            stats[Key] = newValue;
        }

        /// <summary>
        /// Adds the value to the given offset.
        /// </summary>
        /// <param name="stats">The stat set.</param>
        /// <param name="offset">The offset.</param>
        /// <returns>A <see cref="System.Int32"/> which represents the value of the given stat set key after having the offset applied.</returns>
        public int AddValue(StatSet stats, int offset)
        {
            // The sum is not clamped to MinimumValue or MaximumValue and can overflow. The result
            // is read back from the set rather than returning the computed sum, so it reflects
            // whatever the StatSet stored. For example, a value of 10 with offset -3 stores and
            // returns 7.
            this.SetValue(stats, this.GetValue(stats) + offset);
            return this.GetValue(stats);
        }

        /// <summary>
        /// Adds the value to the given offset.
        /// </summary>
        /// <param name="stats">The stat set.</param>
        /// <param name="offset">The offset.</param>
        public int AddValue(StatSet stats, Offset offset)
        {
            // This relies on an operator or conversion that lets an Offset be added to an int.
            // Like the int overload, it applies no bounds and returns the value read back from the
            // set.
            this.SetValue(stats, this.GetValue(stats) + offset);
            return this.GetValue(stats);
        }
    }
}
