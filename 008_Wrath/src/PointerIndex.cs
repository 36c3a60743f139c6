namespace Wrath
{
    /// <summary>
    /// Identifies one of the two pointers on the touch screen.
    /// </summary>
    public enum PointerIndex
    {
        /// <summary>
        /// The first pointer on the touch screen.
        /// </summary>
        One = 0,

        /// <summary>
        /// The second pointer on the touch screen.
        /// </summary>
        Two
    }
}
