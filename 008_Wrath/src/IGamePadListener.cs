namespace Wrath
{
    /// <summary>
    /// Implemented by objects to listen for gamepad input.
    /// </summary>
    public interface IGamePadListener
    {
        /// <summary>
        /// True if this <see cref="IGamePadListener"/> is actively receiving gamepad input.
        /// </summary>
        bool IsReceivingInput { get; }
        /// <summary>
        /// Invoked when a gamepad button is pressed.
        /// </summary>
        void OnButtonPressed(GamePadEventArgs args);
        /// <summary>
        /// Invoked when a gamepad button is released.
        /// </summary>
        void OnButtonReleased(GamePadEventArgs args);
        /// <summary>
        /// Invoked when a gamepad trigger is moved.
        /// </summary>
        void OnTriggerMoved(GamePadEventArgs args);
        /// <summary>
        /// Invoked when a gamepad thumbstick changes position.
        /// </summary>
        void OnThumbStickMoved(GamePadEventArgs args);
    }
}
