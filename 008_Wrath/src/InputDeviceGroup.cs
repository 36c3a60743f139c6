namespace Wrath
{
    /// <summary>
    /// The group in which a device belongs.
    /// </summary>
    public enum InputDeviceGroup
    {
        /// <summary>
        /// Not attached. Input is unknown or unsupported.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// The device group containing the mouse and the keyboard.
        /// </summary>
        KeyboardAndMouse,

        /// <summary>
        /// The device group containing the gamepad.
        /// </summary>
        GamePad,

        /// <summary>
        /// The device group containing the touch pointers.
        /// </summary>
        Touch
    }
}
