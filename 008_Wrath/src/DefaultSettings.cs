namespace Wrath
{
    /// <summary>
    /// Records common, default data involved in managing input.
    /// </summary>
    internal static class DefaultSettings
    {
        #region Public Fields

        /// <summary>
        /// These are mutable statics, so a change here affects every reader that consults them
        /// afterwards.
        /// </summary>
        public static float LongPressDelay = 1;
        public static float DoubleClickDelay = 1;
        public static float InitialRepeatDelay = 1;
        public static float RepeatDelay = 0.5f;

        #endregion
    }
}
