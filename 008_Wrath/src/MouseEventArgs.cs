using System;
using Microsoft.Xna.Framework;

namespace Wrath
{
    /// <summary>
    /// Events raised when a mouse changes value.
    /// </summary>
    public sealed class MouseEventArgs : EventArgs
    {
        /// <summary>
        /// The button that is requiring the changes.
        /// </summary>
        public MouseButton Button { get; private set; }

        /// <summary>
        /// The position of the button.
        /// </summary>
        public Point Position { get; private set; }

        /// <summary>
        /// The amount of clicks that were found.
        /// </summary>
        public int NumberOfClicks { get; private set; }

        /// <summary>
        /// The time the mouse has been pressed.
        /// </summary>
        public float TimeButtonWasPressed { get; private set; }

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="button"></param>
        /// <param name="position"></param>
        /// <param name="numberOfClicks"></param>
        /// <param name="timeButtonWasPressed"></param>
        public MouseEventArgs(MouseButton button, Point position, int numberOfClicks, float timeButtonWasPressed)
        {
            // Only this constructor sets the private setters, so the values a handler reads cannot
            // change after the event is built.
            Button = button;
            // Point is a struct, so the position is copied and later changes to the caller's point
            // do not reach this event.
            Position = position;
            // The click count is not range-checked, so zero or negative counts pass through.
            NumberOfClicks = numberOfClicks;
            TimeButtonWasPressed = timeButtonWasPressed;
        }
    }
}
