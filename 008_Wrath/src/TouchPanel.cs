using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Wrath
{
    /// <summary>
    /// Repesents the touch panel on a touch-enabled device.
    /// </summary>
    public sealed class TouchPanel : IInputDevice<TouchCollection>
    {
        #region Variables

        /// <summary>
        /// All of the touch pointer states.
        /// </summary>
        private InputState[] pointerStates;

        /// <summary>
        /// All of the touch pointer pressures.
        /// </summary>
        private float[] pointerPressures;

        /// <summary>
        /// All of the touch pointer time presses.
        /// </summary>
        private float[] pointerPressedTimes;

        /// <summary>
        /// All of the touch pointer positions.
        /// </summary>
        private Point[] pointerPositions;

        /// <summary>
        /// All of the touch pointer movements.
        /// </summary>
        private Point[] pointerMovements;

        #endregion

        #region Properties

        /// <summary>
        /// The amount of time after which a pointer has been pressed, and can be considered a long-press.
        /// </summary>
        public static float LongPressDelay { get; set; }

        /// <summary>
        /// The amount of time that can pass between two pointers to allow for the second pointer to be considered a double-click.
        /// </summary>
        public static float DoubleClickDelay { get; set; }

        /// <summary>
        /// Whether or not this input device is supported.
        /// </summary>
        public bool IsSupported { get { return false; } }

        /// <summary>
        /// Whether or not this input device has events on the current frame.
        /// </summary>
        public bool HasFrameEvents { get { return frameEvents != null && frameEvents.Count > 0; } }

        /// <summary>
        /// The max count of touches supported on the device.
        /// </summary>
        public PointerIndex[] PointersSupported { get { return new PointerIndex[1]; } }

        #endregion

        static TouchPanel()
        {
            // Both delays are static, so changing them affects every TouchPanel.
            LongPressDelay = DefaultSettings.LongPressDelay;
            DoubleClickDelay = DefaultSettings.DoubleClickDelay;
        }

        #region Constructors

        /// <summary>
        /// The pointer events raised on the current frame.
        /// </summary>
        private List<Tuple<int, PointerEventArgs>> frameEvents = null;
        public TouchPanel()
        {
            // PointersSupported always returns a one-element array, so every per-pointer array
            // holds a single slot and only the first touch in a collection is ever read.
            int maxTouches = PointersSupported.Length;

            this.pointerStates = new InputState[maxTouches];
            this.pointerPressures = new float[maxTouches];
            this.pointerPressedTimes = new float[maxTouches];
            this.pointerPositions = new Point[maxTouches];
            this.pointerMovements = new Point[maxTouches];
            // The list is created here so HasFrameEvents and ProcessEvents see an empty list
            // before the first Update.
            this.frameEvents = new List<Tuple<int, PointerEventArgs>>();
        }

        #endregion

        #region Handle Events

        /// <summary>
        /// Handles the pointer down event.
        /// </summary>
        /// <param name="pointerIndex"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="pressure"></param>
        private void OnPointerDown(PointerIndex pointerIndex, int x, int y, float pressure)
        {
            int pointerInt = (int)pointerIndex;
            // Event codes 0, 1 and 2 must match the cases in ProcessEvents. The pressed time
            // passed here is zero because the press begins this frame.
            frameEvents.Add(new Tuple<int, PointerEventArgs>(0 /* PointerDown */, new PointerEventArgs(pointerIndex, new Point(x, y), 1, 0, pressure)));
            pointerStates[pointerInt] = InputState.PressedThisFrame;
            pointerPressedTimes[pointerInt] = 0;
            pointerPressures[pointerInt] = pressure;
            pointerPositions[pointerInt] = new Point(x, y);
        }

        /// <summary>
        /// Handles the pointer up event.
        /// </summary>
        /// <param name="pointerIndex"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void OnPointerUp(PointerIndex pointerIndex, int x, int y)
        {
            int pointerInt = (int)pointerIndex;
            // The event is built before the time and pressure are reset, so it reports how long
            // and how hard the pointer was held before release.
            frameEvents.Add(new Tuple<int, PointerEventArgs>(1 /* PointerUp */, new PointerEventArgs(pointerIndex, new Point(x, y), 1, pointerPressedTimes[pointerInt], pointerPressures[pointerInt])));
            pointerStates[pointerInt] = InputState.ReleasedThisFrame;
            pointerPressedTimes[pointerInt] = 0;
            pointerPressures[pointerInt] = 0;
        }

        /// <summary>
        /// Handles the pointer move event.
        /// </summary>
        /// <param name="pointerIndex"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="relativeX"></param>
        /// <param name="relativeY"></param>
        /// <param name="pressure"></param>
        private void OnPointerMove(PointerIndex pointerIndex, int x, int y, int relativeX, int relativeY, float pressure)
        {
            int pointerInt = (int)pointerIndex;
            pointerPositions[pointerInt] = new Point(x, y);
            pointerMovements[pointerInt] = new Point(relativeX, relativeY);
            pointerPressures[pointerInt] = pressure;

            // Position and pressure are stored first, so the event carries the new values.
            frameEvents.Add(new Tuple<int, PointerEventArgs>(2 /* PointerMove */, new PointerEventArgs(pointerIndex, pointerPositions[pointerInt], 0, pointerPressedTimes[pointerInt], pointerPressures[pointerInt])));
        }

        #endregion

        #region Synchronize

        /// <summary>
        /// Synchronizes the touch panel state and returns the touch collection.
        /// </summary>
        /// <returns></returns>
        public TouchCollection Synchronize()
        {
            // Synchronize raises no events, so any events left from a previous Update are dropped
            // here.
            this.frameEvents.Clear();
            TouchCollection touches = PollState();

            // Every slot is reset first so that pointers absent from the new collection read as
            // released with zero values.
            for (int i = 0; i < pointerStates.Length; i++)
            {
                pointerStates[i] = InputState.Released;
                pointerPressures[i] = 0;
                pointerPressedTimes[i] = 0;
                pointerPositions[i] = Microsoft.Xna.Framework.Point.Zero;
                pointerMovements[i] = Microsoft.Xna.Framework.Point.Zero;
            }

            // Touches beyond the supported pointer count are ignored.
            for (int i = 0; i < Math.Min(PointersSupported.Length, touches.Count); i++)
            {
                TouchLocation touch = touches[i];
                if (touch.State == TouchLocationState.Released)
                {
                    pointerStates[i] = InputState.Released;
                    pointerPressures[i] = 0;
                }
                else
                {
                    // Synchronize sets the plain Pressed state and raises no events, so a touch
                    // already held here never reports PressedThisFrame, and its held time restarts
                    // at zero.
                    pointerStates[i] = InputState.Pressed;
                    pointerPressures[i] = touch.Pressure;
                }
                // Casting to int truncates toward zero, so 10.7 becomes 10.
                pointerPositions[i] = new Point((int)touch.Position.X, (int)touch.Position.Y);
                pointerMovements[i] = Microsoft.Xna.Framework.Point.Zero;
            }

            return touches;
        }

        /// <summary>
        /// Gets the current state of the touch panel.
        /// </summary>
        /// <returns></returns>
        public TouchCollection PollState() { return Microsoft.Xna.Framework.Input.Touch.TouchPanel.GetState(); }

        #endregion

        #region Handle updating

        /// <summary>
        /// Updates the touch panel with the given previous state.
        /// </summary>
        /// <param name="previousState"></param>
        /// <returns></returns>
        public TouchCollection Update(TouchCollection previousState, float delta)
        {
            // The list is cleared every frame so ProcessEvents only sees events raised by this
            // call.
            this.frameEvents.Clear();

            for (int i = 0; i < pointerStates.Length; i++)
            {
                // This runs before polling, so only the states set by events raised during this
                // call keep a frame qualifier into the next frame.
                pointerStates[i] = InputStateHelper.RemoveFrameQualifier(pointerStates[i]);
                pointerMovements[i] = Point.Zero;

                // Time accumulates before this frame's events are applied. A pointer going down
                // now is reset to zero and gains its first delta on the next Update, so with a
                // delta of 0.016 per frame it reads 0.048 three Updates later.
                if (InputStateHelper.IsPressed(pointerStates[i]))
                    pointerPressedTimes[i] += delta;
            }

            TouchCollection touches = PollState();
            for (int i = 0; i < Math.Min(PointersSupported.Length, touches.Count); i++)
            {
                TouchLocation touch = touches[i];
                // Every touch is reported as PointerIndex.One while i indexes the arrays directly;
                // with one supported pointer, i is always 0.
                if (touch.State == TouchLocationState.Pressed)
                    OnPointerDown(PointerIndex.One, (int)touch.Position.X, (int)touch.Position.Y, touch.Pressure);
                else if (touch.State == TouchLocationState.Released)
                    OnPointerUp(PointerIndex.One, (int)touch.Position.X, (int)touch.Position.Y);
                else if (touch.State == TouchLocationState.Moved)
                {
                    Point pos = pointerPositions[i];
                    // Movement is measured from the last stored position after truncating to whole
                    // pixels. A stored (100, 50) and a touch at (103.6, 48.2) give (3, -2), while
                    // a sub-pixel move gives (0, 0) and raises no move event.
                    int relativeX = (int)touch.Position.X - pos.X;
                    int relativeY = (int)touch.Position.Y - pos.Y;
                    if (relativeX != 0 || relativeY != 0)
                        OnPointerMove(PointerIndex.One, (int)touch.Position.X, (int)touch.Position.Y, relativeX, relativeY, touch.Pressure);
                    else
                        pointerMovements[i] = Point.Zero;
                }
            }

            return touches;
        }

        #endregion

        #region Handling Input

        /// <summary>
        /// Processes all touch panel events.
        /// </summary>
        /// <param name="handler"></param>
        public void ProcessEvents(ITouchListener handler)
        {
            // When the handler is not receiving input, this frame's events are skipped. The next
            // Update or Synchronize clears them, so they are never delivered later.
            bool receivingInput = handler.IsReceivingInput;
            if (!receivingInput)
                return;

            // Events are delivered in the order they were raised during Update.
            foreach (Tuple<int, PointerEventArgs> item in frameEvents)
            {
                switch (item.Item1)
                {
                    // Codes other than 0, 1 and 2 are ignored.
                    case 0: handler.OnPointerDown(item.Item2); break;
                    case 1: handler.OnPointerUp(item.Item2); break;
                    case 2: handler.OnPointerMove(item.Item2); break;
                }
            }
        }

        /// <summary>
        /// Gets the position of the given pointer.
        /// </summary>
        /// <param name="pointerIndex"></param>
        /// <returns></returns>
        public Point GetPointerPosition(PointerIndex pointerIndex) { return pointerPositions[(int)pointerIndex]; }

        /// <summary>
        /// Gets the relative movement of the given pointer.
        /// </summary>
        /// <param name="pointerIndex"></param>
        /// <returns></returns>
        public Point GetPointerMovement(PointerIndex pointerIndex) { return pointerMovements[(int)pointerIndex]; }

        /// <summary>
        /// Gets the current state of a given pointer.
        /// </summary>
        /// <param name="pointerIndex"></param>
        /// <returns></returns>
        public InputState GetPointerState(PointerIndex pointerIndex) { return pointerStates[(int)pointerIndex]; }

        /// <summary>
        /// Gets the time the given pointer has been pressed/down.
        /// </summary>
        /// <param name="pointerIndex"></param>
        /// <returns></returns>
        public float GetPointerTimeDown(PointerIndex pointerIndex) { return pointerPressedTimes[(int)pointerIndex]; }

        /// <summary>
        /// Checks if a given pointer is pressed.
        /// </summary>
        /// <param name="pointerIndex"></param>
        /// <param name="thisFrameOnly"></param>
        /// <returns></returns>
        public bool IsPointerPressed(PointerIndex pointerIndex,
            bool thisFrameOnly = false) { return InputStateHelper.IsPressed(GetPointerState(pointerIndex), thisFrameOnly); }

        /// <summary>
        /// Checks if a given pointer is pressed on a given frame.
        /// </summary>
        /// <param name="allRequired"></param>
        /// <param name="thisFrameOnly"></param>
        /// <param name="pointerIndices"></param>
        /// <returns></returns>
        public bool ArePointersPressed(bool allRequired, bool thisFrameOnly,
            params PointerIndex[] pointerIndices)
        {
            // With allRequired set, every pointer must be pressed; otherwise any one is enough. An
            // empty list gives true when all are required and false otherwise.
            foreach (PointerIndex pointerIndex in pointerIndices)
            {
                if (!IsPointerPressed(pointerIndex, thisFrameOnly))
                {
                    if (allRequired)
                        return false;
                }
                else if (!allRequired)
                    return true;
            }
            return allRequired;
        }

        /// <summary>
        /// This requires exactly InputState.Pressed, so it is false on the frame the pointer went
        /// down, even when time is zero.
        /// </summary>
        public bool HasPointerBeenPressed(PointerIndex pointerIndex, float time) { return GetPointerState(pointerIndex) == InputState.Pressed && GetPointerTimeDown(pointerIndex) >= time; }

        /// <summary>
        /// Checks if a given pointer is released.
        /// </summary>
        /// <param name="pointerIndex"></param>
        /// <param name="thisFrameOnly"></param>
        /// <returns></returns>
        public bool IsPointerReleased(PointerIndex pointerIndex,
            bool thisFrameOnly = false) { return InputStateHelper.IsReleased(GetPointerState(pointerIndex), thisFrameOnly); }
        
        /// <summary>
        /// Checks if a given pointer is released on a given frame.
        /// </summary>
        /// <param name="allRequired"></param>
        /// <param name="thisFrameOnly"></param>
        /// <param name="pointerIndices"></param>
        /// <returns></returns>
        public bool ArePointersReleased(bool allRequired, bool thisFrameOnly, params PointerIndex[] pointerIndices)
        {
            // This follows the same rule as ArePointersPressed: an empty list returns allRequired.
            foreach (PointerIndex pointerIndex in pointerIndices)
            {
                if (!IsPointerReleased(pointerIndex, thisFrameOnly))
                {
                    if (allRequired)
                        return false;
                }
                else if (!allRequired)
                    return true;
            }
            return allRequired;
        }

        /// <summary>
        /// Checks if the input that represents skipping has been released.
        /// </summary>
        /// <returns></returns>
        public bool TestForSkipInput() { return IsPointerReleased(PointerIndex.One, true); }

        #endregion
    }
}
