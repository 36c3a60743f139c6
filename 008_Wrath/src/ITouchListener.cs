namespace Wrath
{
    /// <summary>
    /// Implemented by objects to listen for touch input.
    /// </summary>
    public interface ITouchListener
    {
        /// <summary>
        /// True if this <see cref="ITouchListener"/> is actively receiving touch input.
        /// </summary>
        bool IsReceivingInput { get; }

        /// <summary>
        /// Invoked when a pointer is pressed on a touch screen.
        /// </summary>
        void OnPointerDown(PointerEventArgs args);
        /// <summary>
        /// Invoked when a pointer is released on a touch screen.
        /// </summary>
        void OnPointerUp(PointerEventArgs args);
        /// <summary>
        /// Invoked when a pointer moves over a touch screen.
        /// </summary>
        void OnPointerMove(PointerEventArgs args);
    }
}
