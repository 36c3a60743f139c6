using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Wrath
{
    #region GamePadEventArgs

    /// <summary>
    /// Event arguments pertaining to events triggered by a GamePad device.
    /// </summary>
    public sealed class GamePadEventArgs : EventArgs
    {
        #region Public Properties

        /// <summary>
        /// Identifies the thumbstick, trigger, or button associated with the event. 
        /// </summary>
        public Buttons Button { get; private set; }

        /// <summary>
        /// The force applied to the thumbstick, trigger, or button's surface.
        /// </summary>
        public float Pressure { get; private set; }

        /// <summary>
        /// In the case of a thumbstick, trigger, or button being held down, the total amount
        /// of time the surface has been pressed down.  For events representing a thumbstick,
        /// trigger, or button being tapped or released, this is 0.
        /// </summary>
        public float TotalTimePressed { get; private set; }

        /// <summary>
        /// The normalized position of the thumbstick, or Vector2.Zero if the event doesn't
        /// represent a thumbstick.
        /// </summary>
        public Vector2 ThumbStickPosition { get; private set; }

        #endregion


        #region Initialiazation

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public GamePadEventArgs(Buttons button, float pressure,
                                float totalTimePressed, Vector2 position)
        {
            // The setters are private, so the values fixed here cannot change afterwards and one
            // handler cannot alter what later handlers see.
            Button = button;
            Pressure = pressure;
            // No range checks are made; pressure, time and position are stored exactly as passed.
            TotalTimePressed = totalTimePressed;
            ThumbStickPosition = position;
        }

        #endregion
    }

    #endregion
}
