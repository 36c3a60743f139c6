namespace Wrath
{
    /// <summary>
    /// Queries and transitions for an <see cref="InputState"/>.
    /// </summary>
    public static class InputStateHelper
    {
        /// <summary>
        /// Turns a this-frame state into its lasting state (PressedThisFrame becomes Pressed,
        /// ReleasedThisFrame becomes Released) once the frame it happened in is over.
        /// </summary>
        public static InputState RemoveFrameQualifier(this InputState inputState)
        {
            if (inputState == InputState.PressedThisFrame)
                return InputState.Pressed;

            if (inputState == InputState.ReleasedThisFrame)
                return InputState.Released;

            // Lasting states pass through unchanged, so a repeated call on the same state changes
            // nothing.
            return inputState;
        }

        /// <summary>
        /// Returns true if the state is pressed; with thisFrameOnly, only if it was pressed this frame.
        /// </summary>
        public static bool IsPressed(this InputState inputState, bool thisFrameOnly = false)
        {
            if (thisFrameOnly)
                return inputState == InputState.PressedThisFrame;

            // A press from this frame also counts as pressed.
            return inputState == InputState.Pressed || inputState == InputState.PressedThisFrame;
        }

        /// <summary>
        /// Returns true if the state is released; with thisFrameOnly, only if it was released this frame.
        /// </summary>
        public static bool IsReleased(this InputState inputState, bool thisFrameOnly)
        {
            if (thisFrameOnly)
                return inputState == InputState.ReleasedThisFrame;

            // Likewise, a release from this frame counts as released.
            return inputState == InputState.Released || inputState == InputState.ReleasedThisFrame;
        }
    }
}
