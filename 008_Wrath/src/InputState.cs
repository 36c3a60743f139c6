namespace Wrath
{
    /// <summary>
    /// Qualifies the state of a button, key or mouse button.
    /// </summary>
    public enum InputState
    {
        /// <summary>
        /// Unhandled input state.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// The input is not pressed.
        /// </summary>
        Released = 1,
        /// <summary>
        /// The input is not pressed, but was released this frame.
        /// </summary>
        ReleasedThisFrame = 2,
        /// <summary>
        /// The input is currently pressed.
        /// </summary>
        Pressed = 3,
        /// <summary>
        /// The input is currently pressed, but was pressed this frame.
        /// </summary>
        PressedThisFrame = 4
    }
}
