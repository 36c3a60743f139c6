namespace Wrath
{
    /// <summary>
    /// Implemented by objects to listen for keyboard input.
    /// </summary>
    public interface IKeyboardListener
    {
        /// <summary>
        /// True if this <see cref="IKeyboardListener"/> is actively receiving keyboard input.
        /// </summary>
        bool IsReceivingInput { get; }

        /// <summary>
        /// Invoked when a key is pressed.
        /// </summary>
        void OnKeyDown(KeyboardEventArgs args);
        /// <summary>
        /// Invoked when a key is released.
        /// </summary>
        void OnKeyUp(KeyboardEventArgs args);
        /// <summary>
        /// Invoked when a key produces a printable character.
        /// </summary>
        void OnCharacter(KeyboardEventArgs args);
    }
}
