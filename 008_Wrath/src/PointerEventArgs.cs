using System;
using Microsoft.Xna.Framework;

namespace Wrath
{
    /// <summary>
    /// Events raised when a pointer changes value.
    /// </summary>
    public sealed class PointerEventArgs : EventArgs
    {
        /// <summary>
        /// The pointer index that is requiring the changes.
        /// </summary>
        public PointerIndex PointerIndex { get; private set; }

        /// <summary>
        /// The position of the pointer.
        /// </summary>
        public Point Position { get; private set; }

        /// <summary>
        /// The amount of clicks that were found.
        /// </summary>
        public int NumberOfClicks { get; private set; }

        /// <summary>
        /// The time the mouse has been pressed.
        /// </summary>
        public float TimePointerWasPressed { get; private set; }

        /// <summary>
        /// The amount of pressure on the touch, if supported.
        /// </summary>
        public float Pressure { get; private set; }

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="pointerIndex"></param>
        /// <param name="position"></param>
        /// <param name="numberOfClicks"></param>
        /// <param name="timeButtonWasPressed"></param>
        public PointerEventArgs(PointerIndex pointerIndex, Point position, int numberOfClicks, float timeButtonWasPressed, float pressure)
        {
            // Only this constructor sets the private setters, so every handler reads the same
            // values; nothing passed in is validated.
            this.PointerIndex = pointerIndex;
            this.Position = position;
            this.NumberOfClicks = numberOfClicks;
            // The timeButtonWasPressed argument fills TimePointerWasPressed; only the names
            // differ.
            this.TimePointerWasPressed = timeButtonWasPressed;
            // Pressure is stored unchecked, so its range is whatever the caller supplies.
            this.Pressure = pressure;
        }
    }
}
