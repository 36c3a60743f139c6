namespace Wrath
{
    /// <summary>
    /// Implemented by objects to listen for mouse input.
    /// </summary>
    public interface IMouseListener
    {
        /// <summary>
        /// True if this <see cref="IMouseListener"/> is actively receiving mouse input.
        /// </summary>
        bool IsReceivingInput { get; }

        /// <summary>
        /// Invoked when a mouse button is pressed.
        /// </summary>
        void OnMouseButtonDown(MouseEventArgs args);
        /// <summary>
        /// Invoked when a mouse button is released.
        /// </summary>
        void OnMouseButtonUp(MouseEventArgs args);
        /// <summary>
        /// Invoked when the mouse moves.
        /// </summary>
        void OnMouseMove(MouseEventArgs args);
        /// <summary>
        /// Invoked when the mouse wheel is rolled.
        /// </summary>
        void OnMouseScrollWheel(MouseEventArgs args);
    }
}
