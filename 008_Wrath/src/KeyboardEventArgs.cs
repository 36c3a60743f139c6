using System;
using Microsoft.Xna.Framework.Input;

namespace Wrath
{
    /// <summary>
    /// Events raised when a key changes value.
    /// </summary>
    public sealed class KeyboardEventArgs : EventArgs
    {
        /// <summary>
        /// The key that is requiring the changes.
        /// </summary>
        public Keys Key { get; private set; }

        /// <summary>
        /// The character representation of the button.
        /// </summary>
        public char Character { get; private set; }

        /// <summary>
        /// The amount of time the key was pressed.
        /// </summary>
        public float TotalTimePressed { get; private set; }

        /// <summary>
        /// The amount of times the key has been pressed.
        /// </summary>
        public int RepeatCount { get; private set; }

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="character"></param>
        /// <param name="totalTimePressed"></param>
        /// <param name="repeatCount"></param>
        public KeyboardEventArgs(Keys key, char character, float totalTimePressed, int repeatCount)
        {
            // Only this constructor sets the private setters, so every handler sees the same
            // values for the event's lifetime.
            Key = key;
            // The values are stored unchecked, so any key, character, time or repeat count the
            // caller passes is kept as is.
            Character = character;
            TotalTimePressed = totalTimePressed;
            RepeatCount = repeatCount;
        }
    }
}
