namespace Wrath
{
    /// <summary>
    /// Used to specify a mouse button on the mouse.
    /// </summary>
    public enum MouseButton
    {
        /// <summary>
        /// No button.
        /// </summary>
        None = -1,

        /// <summary>
        /// Left mouse button.
        /// </summary>
        Left = 0,
        /// <summary>
        /// Middle mouse button.
        /// </summary>
        Middle,
        /// <summary>
        /// Right mouse button.
        /// </summary>
        Right,
        /// <summary>
        /// Extended mouse button #1.
        /// </summary>
        XButton1,
        /// <summary>
        /// Extended mouse button #2.
        /// </summary>
        XButton2
    }
}
