namespace Wrath
{
    /// <summary>
    /// Implemented by objects that wrap an XNA Framework input device.
    /// Wraps the device and caches the device state for faster access.
    /// </summary>
    public interface IInputDevice<TState>
    {
        /// <summary>
        /// Specifies whether this device is supported on the host platform.
        /// </summary>
        bool IsSupported { get; }
        /// <summary>
        /// True if there are currently events buffered by this device.
        /// </summary>
        bool HasFrameEvents { get; }

        /// <summary>
        /// Synchronizes device state to this wrapper.
        /// </summary>
        TState Synchronize();
        /// <summary>
        /// Polls the current device state.
        /// </summary>
        TState PollState();
        /// <summary>
        /// Updates internal device state.
        /// </summary>
        /// <param name="previousState">The polled device state.</param>
        /// <param name="delta">The time passed since the last update.</param>
        TState Update(TState previousState, float delta);
    }
}
