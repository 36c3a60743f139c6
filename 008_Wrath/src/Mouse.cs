using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Wrath
{
    #region Mouse

    /// <summary>
    /// Manages input from a mouse device.
    /// </summary>
    public sealed class Mouse : IInputDevice<MouseState>
    {
        #region Timing Properties

        /// <summary>
        /// Gets or sets the duration used to detect a long press.
        /// </summary>
        /// <value>The long press delay.</value>
        public static float LongPressDelay { get; set; }


        /// <summary>
        /// Gets or sets the duration used to detect a double click.
        /// </summary>
        /// <value>The double click delay.</value>
        public static float DoubleClickDelay { get; set; }

        #endregion


        #region Initialization

        /// <summary>
        /// Tracks the amount of time each button has been pressed, so events can recognize things like long presses.
        /// </summary>
        InputState[] buttonStates = null;
        float[] buttonPressedTimes = null;

        Point position = Point.Zero;
        Point movement = Point.Zero;
        int scrollWheel = 0;


        /// <summary>
        /// Initializes static members of the <see cref="Mouse" /> class.
        /// </summary>
        static Mouse()
        {
            LongPressDelay = DefaultSettings.LongPressDelay;
            DoubleClickDelay = DefaultSettings.DoubleClickDelay;
        }


        List<Tuple<int, MouseEventArgs>> frameEvents = null;

        public Mouse()
        {
            buttonStates = new InputState[]
            {
                InputState.Released, InputState.Released, InputState.Released, InputState.Released, InputState.Released,
            };

            buttonPressedTimes = new float[5];

            frameEvents = new List<Tuple<int, MouseEventArgs>>();
        }


        void OnButtonDown(MouseButton button, int x, int y)
        {
            int index = (int)button;

            frameEvents.Add(new Tuple<int, MouseEventArgs>(0, new MouseEventArgs(button, new Point(x, y), 1, 0.0f)));
            buttonStates[index] = InputState.PressedThisFrame;
            buttonPressedTimes[index] = 0.0f;
            position = new Point(x, y);
        }

        void OnButtonUp(MouseButton button, int x, int y)
        {
            int index = (int)button;

            frameEvents.Add(
                new Tuple<int, MouseEventArgs>(1,
                    new MouseEventArgs(button, new Point(x, y), 1, buttonPressedTimes[index])));

            buttonStates[index] = InputState.ReleasedThisFrame;
            buttonPressedTimes[index] = 0.0f;

            position = new Point(x, y);
        }

        void OnMove(int x, int y, int relativeX, int relativeY)
        {
            position = new Point(x, y);
            movement = new Point(relativeX, relativeY);

            frameEvents.Add(
                new Tuple<int, MouseEventArgs>(2, new MouseEventArgs(MouseButton.None, position, 0, 0.0f)));
        }

        void OnMouseWheel(int delta)
        {
            frameEvents.Add(
                new Tuple<int, MouseEventArgs>(
                    3, new MouseEventArgs(MouseButton.None, position, delta / 120, 0.0f)));
        }

        #endregion


        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether this input device is currently
        /// supported on the user's system.
        /// </summary>
        /// <value><c>true</c>.</value>
        public bool IsSupported { get { return true; } }


        /// <summary>
        /// Gets a value indicating whether this input device had any frame
        /// events this frame.
        /// </summary>
        /// <value><c>true</c> if this instance has frame events; otherwise, <c>false</c>.</value>
        public bool HasFrameEvents { get { return (frameEvents != null && frameEvents.Count > 0); } }


        /// <summary>
        /// Gets or sets the position of the mouse.
        /// </summary>
        /// <value>The position.</value>
        public Point Position { get { return position; } set { position = value; } }


        /// <summary>
        /// Gets the movement of the mouse between frame updates.
        /// </summary>
        /// <value>The movement.</value>
        public Point Movement { get { return movement; } }


        /// <summary>
        /// Gets the position of the mouse's scroll wheel relative to its position when the game began.
        /// </summary>
        /// <value>The scroll wheel.</value>
        public int ScrollWheel { get { return scrollWheel; } }


        /// <summary>
        /// Gets all mouse buttons pressed this frame.
        /// </summary>
        public MouseButton[] MouseButtonsPressedThisFrame
        {
            get
            {
                return ((MouseButton[])Enum.GetValues(typeof(MouseButton)))
                       .Where(mouseButton => mouseButton != MouseButton.None && GetButtonState(mouseButton) == InputState.PressedThisFrame)
                       .ToArray();
            }
        }


        /// <summary>
        /// Gets all mouse buttons released this frame.
        /// </summary>
        public MouseButton[] MouseButtonsReleasedThisFrame
        {
            get
            {
                return ((MouseButton[])Enum.GetValues(typeof(MouseButton)))
                       .Where(mouseButton => mouseButton != MouseButton.None && GetButtonState(mouseButton) == InputState.ReleasedThisFrame)
                       .ToArray();
            }
        }

        #endregion


        #region Synchronization

        /// <summary>
        /// Synchronizes this instance with the mouse device.
        /// </summary>
        /// <remarks>
        /// Calling this method discards any transition events that have occurred
        /// since Update was last called.
        /// </remarks>
        public MouseState Synchronize()
        {
            frameEvents.Clear();

            MouseState state = PollState();

            buttonStates[0] = state.LeftButton == ButtonState.Pressed ? InputState.Pressed : InputState.Released;
            buttonStates[1] = state.MiddleButton == ButtonState.Pressed ? InputState.Pressed : InputState.Released;
            buttonStates[2] = state.RightButton == ButtonState.Pressed ? InputState.Pressed : InputState.Released;
            buttonStates[3] = state.XButton1 == ButtonState.Pressed ? InputState.Pressed : InputState.Released;
            buttonStates[4] = state.XButton2 == ButtonState.Pressed ? InputState.Pressed : InputState.Released;

            buttonPressedTimes[0] = buttonPressedTimes[1] = buttonPressedTimes[2] =
            buttonPressedTimes[3] = buttonPressedTimes[4] = 0.0f;

            position = new Point(state.X, state.Y);
            movement = Point.Zero;
            scrollWheel = state.ScrollWheelValue;

            return state;
        }


        /// <summary>
        /// Polls the mouse state.
        /// </summary>
        /// <returns>The current state of the device.</returns>
        public MouseState PollState()
        {
            return Microsoft.Xna.Framework.Input.Mouse.GetState();
        }

        #endregion


        #region Updating and Event Processing

        /// <summary>
        /// Updates the state of this input device.
        /// </summary>
        /// <param name="previousState">The state last previously polled.</param>
        /// <returns>The current state of the device.</returns>
        public MouseState Update(MouseState previousState, float delta)
        {
            frameEvents.Clear();

            MouseState state = PollState();


            // update per-frame states...
            for (int i = 0; i < buttonStates.Length; i++)
            {
                buttonStates[i] = InputStateHelper.RemoveFrameQualifier(buttonStates[i]);

                // update button pressed times
                if (InputStateHelper.IsPressed(buttonStates[i], false))
                    buttonPressedTimes[i] += delta;
            }


            // process generated events...

            // ...buttons...
            if (previousState.LeftButton == ButtonState.Released && state.LeftButton == ButtonState.Pressed)
                OnButtonDown(MouseButton.Left, state.X, state.Y);
            else if (previousState.LeftButton == ButtonState.Pressed && state.LeftButton == ButtonState.Released)
                OnButtonUp(MouseButton.Left, state.X, state.Y);

            if (previousState.MiddleButton == ButtonState.Released && state.MiddleButton == ButtonState.Pressed)
                OnButtonDown(MouseButton.Middle, state.X, state.Y);
            else if (previousState.MiddleButton == ButtonState.Pressed && state.MiddleButton == ButtonState.Released)
                OnButtonUp(MouseButton.Middle, state.X, state.Y);

            if (previousState.RightButton == ButtonState.Released && state.RightButton == ButtonState.Pressed)
                OnButtonDown(MouseButton.Right, state.X, state.Y);
            else if (previousState.RightButton == ButtonState.Pressed && state.RightButton == ButtonState.Released)
                OnButtonUp(MouseButton.Right, state.X, state.Y);


            // ...movement...
            if (previousState.X != state.X || previousState.Y != state.Y)
                OnMove(state.X, state.Y, state.X - previousState.X, state.Y - previousState.Y);
            else
                movement = Point.Zero;

            // ...and the wheel.
            if (previousState.ScrollWheelValue != state.ScrollWheelValue)
                OnMouseWheel(state.ScrollWheelValue - previousState.ScrollWheelValue);
            scrollWheel = state.ScrollWheelValue;

            return state;
        }


        /// <summary>
        /// Processes any per-frame events through the specified handler.
        /// </summary>
        /// <param name="handler">The handler to use for processing events.</param>
        public void ProcessEvents(IMouseListener handler)
        {
            // make sure the listener is accepting input before processing any of the events
            if (!handler.IsReceivingInput)
                return;

            foreach (var frameEvent in frameEvents)
            {
                switch (frameEvent.Item1)
                {
                    // Mouse button down
                    case 0:
                        handler.OnMouseButtonDown(frameEvent.Item2);
                        break;


                    // Mouse button up
                    case 1:
                        handler.OnMouseButtonUp(frameEvent.Item2);
                        break;


                    // Mouse move
                    case 2:
                        handler.OnMouseMove(frameEvent.Item2);
                        break;


                    // Mouse wheel
                    case 3:
                        handler.OnMouseScrollWheel(frameEvent.Item2);
                        break;
                }
            }
        }

        #endregion


        #region Button State Querying

        /// <summary>
        /// Gets the current state of the specified mouse button.
        /// </summary>
        /// <param name="button">The button.</param>
        /// <returns>The current state of the button.</returns>
        public InputState GetButtonState(MouseButton button)
        {
            return buttonStates[(int)button];
        }


        /// <summary>
        /// Gets the amount of time a mouse button has been pressed.
        /// </summary>
        public float GetButtonTimeDown(MouseButton button)
        {
            return buttonPressedTimes[(int)button];
        }


        /// <summary>
        /// Queries this device to determine whether the specified button is presently pressed.
        /// </summary>
        /// <param name="button">The button to query.</param>
        /// <param name="thisFrameOnly">If true, the only indicates if the button has been
        /// pressed this frame (and was up last frame).</param>
        public bool IsButtonPressed(MouseButton button, bool thisFrameOnly)
        {
            return InputStateHelper.IsPressed(GetButtonState(button), thisFrameOnly);
        }

        /// <summary>
        /// Determines whether any or all of the specified buttons are presently pressed.
        /// </summary>
        public bool AreButtonsPressed(bool allRequired, bool thisFrameOnly, params MouseButton[] buttons)
        {
            if (allRequired)
            {
                foreach (MouseButton button in buttons)
                {
                    if (!IsButtonPressed(button, thisFrameOnly))
                        return false;
                }

                return true;
            }
            else
            {
                foreach (MouseButton button in buttons)
                {
                    if (IsButtonPressed(button, thisFrameOnly))
                        return true;
                }

                return false;
            }
        }


        /// <summary>
        /// Returns true if the provided button has been pressed for the specified amount of time 
        /// or more.
        /// </summary>
        public bool HasButtonBeenPressed(MouseButton button, float time)
        {
            return GetButtonState(button) == InputState.Pressed && GetButtonTimeDown(button) >= time;
        }


        /// <summary>
        /// Determines whether the specified button is presently released.
        /// </summary>
        public bool IsButtonReleased(MouseButton button, bool thisFrameOnly)
        {
            return InputStateHelper.IsReleased(GetButtonState(button), thisFrameOnly);
        }

        /// <summary>
        /// Determines whether the specified buttons are presently released.
        /// </summary>
        public bool AreButtonsReleased(bool allRequired, bool thisFrameOnly, params MouseButton[] buttons)
        {
            if (allRequired)
            {
                foreach (MouseButton button in buttons)
                {
                    if (!IsButtonReleased(button, thisFrameOnly))
                        return false;
                }

                return true;
            }
            else
            {
                foreach (MouseButton button in buttons)
                {
                    if (IsButtonReleased(button, thisFrameOnly))
                        return true;
                }

                return false;
            }
        }

        #endregion


        #region Skipping Input Detection

        /// <summary>
        /// Determines whether released buttons are common enough indication
        /// from the user to attempt to skip something like a cut-scene or a
        /// start-screen.
        /// </summary>
        /// <returns>True if buttons were released this frame and can indicate
        /// someone wants to skip input.</returns>
        public bool TestForSkipInput()
        {
            foreach (MouseButton button in Enum.GetValues(typeof(MouseButton)))
            {
                int index = (int)button;

                if (index < 0 || index >= buttonStates.Length)
                    continue;

                if (IsButtonReleased(button, true))
                    return true;
            }

            return false;
        }

        #endregion
    }

    #endregion
}
