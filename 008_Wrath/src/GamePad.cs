/*
 * Caches one XNA gamepad's state each frame and turns the changes between polls into buffered
 * events for a listener. Synchronize takes an initial snapshot without raising events. Each later
 * Update strips last frame's qualifiers, advances hold timers, polls, compares the new state with
 * the caller's previous state, and queues press, release, trigger and thumbstick events.
 * ProcessEvents replays that queue to an IGamePadListener, and the query methods read the cached
 * arrays, indexed through ButtonToIndex. Synchronize and Update both clear the queue first, so
 * events must be consumed between one Update and the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Wrath
{
    /// <summary>
    /// Wraps an XNA Framework <see cref="GamePad"/>.
    /// </summary>
    public sealed class GamePad : IInputDevice<GamePadState>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new <see cref="GamePad"/> for the first player.
        /// </summary>
        public GamePad()
            : this(PlayerIndex.One)
        {
        }

        /// <summary>
        /// Initializes a new <see cref="GamePad"/>.
        /// </summary>
        public GamePad(PlayerIndex playerIndex)
        {
            this.PlayerIndex = playerIndex;

            // Gives one slot per Buttons value. ButtonToIndex writes indices 0 to 24, so these
            // arrays need at least 25 entries.
            int buttonStateCount = Enum.GetValues(typeof(Buttons)).Length;
            this.buttonStates = new InputState[buttonStateCount];
            this.buttonPressedTimes = new float[buttonStateCount];
            // Index 0 holds the left trigger or stick and index 1 the right one, matching the
            // LeftStick and LeftTrigger tests in the accessors.
            this.triggerPressure = new float[2];
            this.thumbStickPositions = new Vector2[2];
            this.thumbStickMovements = new Vector2[2];

            // Each entry pairs an event code with its arguments: 0 pressed, 1 released, 2 trigger
            // moved, 3 thumbstick moved. ProcessEvents switches on the same codes.
            this.frameEvents = new List<Tuple<int, GamePadEventArgs>>();
        }

        #endregion

        #region State

        private PlayerIndex playerIndex;
        private bool isConnected;

        private InputState[] buttonStates = null;
        private float[] buttonPressedTimes = null;
        private float[] triggerPressure = null;
        private Vector2[] thumbStickPositions = null;
        private Vector2[] thumbStickMovements = null; //Relative to last position.

        private List<Tuple<int, GamePadEventArgs>> frameEvents = null;

        #endregion

        #region Properties

        /// <summary>
        /// The player index this <see cref="GamePad"/> reads from.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return this.playerIndex; }
            private set { this.playerIndex = value; }
        }

        /// <summary>
        /// True if this <see cref="GamePad"/> is connected.
        /// </summary>
        public bool IsConnected
        {
            get { return this.isConnected; }
            private set { this.isConnected = value; }
        }

        /// <summary>
        /// True if the gamepad is supported on this platform.
        /// </summary>
        public bool IsSupported
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// True if there were buffered events last frame.
        /// </summary>
        public bool HasFrameEvents
        {
            // Reflects only the events queued by the latest Synchronize or Update, since both
            // clear the list before doing anything else.
            get { return frameEvents != null && frameEvents.Count > 0; }
        }

        #region Buttons

        /// <summary>
        /// Enumerates buttons pressed this frame.
        /// </summary>
        public Buttons[] ButtonsPressedThisFrame
        {
            get
            {
                // Checks every Buttons value except None against the cached states, so the result
                // holds only buttons whose slot the latest Update set to PressedThisFrame.
                return ((Buttons[])Enum.GetValues(typeof(Buttons)))
                    .Where(button => button != Buttons.None && this.GetButtonState(button) == InputState.PressedThisFrame)
                    .ToArray();
            }
        }

        /// <summary>
        /// Enumerates buttons released this frame.
        /// </summary>
        public Buttons[] ButtonsReleasedThisFrame
        {
            get
            {
                // Same filter as ButtonsPressedThisFrame, matching slots the latest Update set to
                // ReleasedThisFrame.
                return ((Buttons[])Enum.GetValues(typeof(Buttons)))
                    .Where(button => button != Buttons.None && this.GetButtonState(button) == InputState.ReleasedThisFrame)
                    .ToArray();
            }
        }

        #endregion

        #endregion

        #region Methods

        #region Internal Methods

        /// <summary>
        /// Maps each supported button to a fixed slot from 0 to 24, shared by buttonStates and
        /// buttonPressedTimes. Any other value, including None, throws ArgumentException, so
        /// GetButtonState, GetButtonTimeDown and the press and release queries throw for it too.
        /// </summary>
        private int ButtonToIndex(Buttons button)
        {
            switch (button)
            {
                case Buttons.A:                    return 0;
                case Buttons.B:                    return 1;
                case Buttons.X:                    return 2;
                case Buttons.Y:                    return 3;
                case Buttons.Back:                 return 4;
                case Buttons.Start:                return 5;
                case Buttons.BigButton:            return 6;
                case Buttons.DPadUp:               return 7;
                case Buttons.DPadRight:            return 8;
                case Buttons.DPadDown:             return 9;
                case Buttons.DPadLeft:             return 10;
                case Buttons.LeftShoulder:         return 11;
                case Buttons.LeftTrigger:          return 12;
                case Buttons.LeftStick:            return 13;
                case Buttons.LeftThumbstickUp:     return 14;
                case Buttons.LeftThumbstickRight:  return 15;
                case Buttons.LeftThumbstickDown:   return 16;
                case Buttons.LeftThumbstickLeft:   return 17;
                case Buttons.RightShoulder:        return 18;
                case Buttons.RightTrigger:         return 19;
                case Buttons.RightStick:           return 20;
                case Buttons.RightThumbstickUp:    return 21;
                case Buttons.RightThumbstickRight: return 22;
                case Buttons.RightThumbstickDown:  return 23;
                case Buttons.RightThumbstickLeft:  return 24;
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// Marks the slot as pressed this frame and restarts its hold timer from zero. The queued
        /// event carries no pressure, time or position.
        /// </summary>
        private void OnButtonPressed(Buttons button)
        {
            int buttonIndex = ButtonToIndex(button);

            this.buttonStates[buttonIndex] = InputState.PressedThisFrame;
            this.buttonPressedTimes[buttonIndex] = 0;

            this.frameEvents.Add(new Tuple<int, GamePadEventArgs>(0, new GamePadEventArgs(button, 0, 0, Vector2.Zero)));
        }
        /// <summary>
        /// The caller reads the accumulated hold time before this resets the slot timer, so the
        /// release event carries how long the button was held.
        /// </summary>
        private void OnButtonReleased(Buttons button, float totalTimePressed)
        {
            int buttonIndex = ButtonToIndex(button);

            this.buttonStates[buttonIndex] = InputState.ReleasedThisFrame;
            this.buttonPressedTimes[buttonIndex] = 0;

            this.frameEvents.Add(new Tuple<int, GamePadEventArgs>(1, new GamePadEventArgs(button, 0, totalTimePressed, Vector2.Zero)));
        }
        /// <summary>
        /// Only queues the event. Update stores the new pressure in triggerPressure itself before
        /// calling this.
        /// </summary>
        private void OnTriggerMoved(Buttons trigger, float pressure, float totalTimePressed)
        {
            this.frameEvents.Add(new Tuple<int, GamePadEventArgs>(2, new GamePadEventArgs(trigger, pressure, totalTimePressed, Vector2.Zero)));
        }
        /// <summary>
        /// Queues the new position, then caches both the position and the movement. Any stick other
        /// than LeftStick lands in index 1.
        /// </summary>
        private void OnThumbStickMoved(Buttons thumbStick, Vector2 newPosition, Vector2 movement)
        {
            this.frameEvents.Add(new Tuple<int, GamePadEventArgs>(3, new GamePadEventArgs(thumbStick, 0, 0, newPosition)));

            this.thumbStickPositions[thumbStick == Buttons.LeftStick ? 0 : 1] = newPosition;
            this.thumbStickMovements[thumbStick == Buttons.LeftStick ? 0 : 1] = movement;
        }
        /// <summary>
        /// Update calls this only when the connected flag differs from the previous poll.
        /// </summary>
        private void OnConnectionChanged(bool isConnected)
        {
            this.IsConnected = isConnected;
        }

        #endregion

        #region Device

        /// <summary>
        /// Synchronizes device state to this wrapper.
        /// </summary>
        public GamePadState Synchronize()
        {
            // Discards events left over from the last Update, so nothing stale is replayed after a
            // resync.
            this.frameEvents.Clear();

            GamePadState state = PollState();

            this.IsConnected = state.IsConnected;

            // Buttons already held become plain Pressed rather than PressedThisFrame, so a resync
            // reports no fresh presses. The thumbstick-direction and trigger slots are not written
            // here.
            this.buttonStates[ButtonToIndex(Buttons.A)]             = state.Buttons.A.ToInputState();
            this.buttonStates[ButtonToIndex(Buttons.B)]             = state.Buttons.B.ToInputState();
            this.buttonStates[ButtonToIndex(Buttons.X)]             = state.Buttons.X.ToInputState();
            this.buttonStates[ButtonToIndex(Buttons.Y)]             = state.Buttons.Y.ToInputState();
            this.buttonStates[ButtonToIndex(Buttons.Back)]          = state.Buttons.Back.ToInputState();
            this.buttonStates[ButtonToIndex(Buttons.Start)]         = state.Buttons.Start.ToInputState();
            this.buttonStates[ButtonToIndex(Buttons.BigButton)]     = state.Buttons.BigButton.ToInputState();
            this.buttonStates[ButtonToIndex(Buttons.LeftStick)]     = state.Buttons.LeftStick.ToInputState();
            this.buttonStates[ButtonToIndex(Buttons.RightStick)]    = state.Buttons.RightStick.ToInputState();
            this.buttonStates[ButtonToIndex(Buttons.LeftShoulder)]  = state.Buttons.LeftShoulder.ToInputState();
            this.buttonStates[ButtonToIndex(Buttons.RightShoulder)] = state.Buttons.RightShoulder.ToInputState();

            this.buttonStates[ButtonToIndex(Buttons.DPadUp)]        = state.DPad.Up.ToInputState();
            this.buttonStates[ButtonToIndex(Buttons.DPadDown)]      = state.DPad.Down.ToInputState();
            this.buttonStates[ButtonToIndex(Buttons.DPadLeft)]      = state.DPad.Left.ToInputState();
            this.buttonStates[ButtonToIndex(Buttons.DPadRight)]     = state.DPad.Right.ToInputState();

            this.triggerPressure[0] = state.Triggers.Left;
            this.triggerPressure[1] = state.Triggers.Right;

            this.thumbStickPositions[0] = state.ThumbSticks.Left;
            this.thumbStickPositions[1] = state.ThumbSticks.Right;

            // Every hold timer restarts at zero, so GetButtonTimeDown counts from this resync even
            // for buttons held through it.
            for (int i = 0; i < this.buttonPressedTimes.Length; i++)
                this.buttonPressedTimes[i] = 0;

            // Pass this state as previousState to the first Update, so that comparisons start from
            // the same snapshot.
            return state;
        }

        /// <summary>
        /// Polls the current device state.
        /// </summary>
        public GamePadState PollState()
        {
            return Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex);
        }

        /// <summary>
        /// Updates internal device state.
        /// </summary>
        public GamePadState Update(GamePadState previousState, float delta)
        {
            // Events from the previous frame are dropped here, so ProcessEvents must run before
            // the next Update to see them.
            this.frameEvents.Clear();

            // Update state history
            for (int i = 0; i < this.buttonStates.Length; i++)
            {
                // Qualifiers set last frame are stripped before this frame's transitions are
                // written, so a ThisFrame state lasts for a single Update.
                this.buttonStates[i] = this.buttonStates[i].RemoveFrameQualifier();

                // Timers grow by delta for slots still counted as pressed. With delta 0.016 over
                // three such Updates, the last one being where the release is detected, the timer
                // holds 0.048. This loop runs before polling, so that full 0.048 is what the
                // release event reports.
                if (this.buttonStates[i].IsPressed(false))
                    this.buttonPressedTimes[i] += delta;
            }

            GamePadState state = PollState();

            // Transitions are compared while the pad is connected, and also on the one Update
            // where the connection flag flips. While the pad stays disconnected, the cached values
            // keep their last contents.
            if (state.IsConnected || state.IsConnected != previousState.IsConnected)
            {
                foreach (Buttons button in Enum.GetValues(typeof(Buttons)))
                {
                    // Edges are found by comparing with previousState, not with the cached arrays.
                    // A caller that passes anything other than the last returned state gets
                    // repeated or missed events.
                    if (state.IsButtonDown(button) && previousState.IsButtonUp(button))
                        OnButtonPressed(button);
                    else if (state.IsButtonUp(button) && previousState.IsButtonDown(button))
                        OnButtonReleased(button, this.buttonPressedTimes[ButtonToIndex(button)]);
                }

                // Pressure is cached on every Update, but the event fires only when the value
                // differs from previousState. Its time comes from the LeftTrigger slot, which
                // grows only while that slot reads as pressed.
                this.triggerPressure[0] = state.Triggers.Left;
                if (state.Triggers.Left != previousState.Triggers.Left)
                    OnTriggerMoved(Buttons.LeftTrigger, this.triggerPressure[0], this.buttonPressedTimes[ButtonToIndex(Buttons.LeftTrigger)]);

                this.thumbStickPositions[0] = state.ThumbSticks.Left;
                // Movement is the difference between the two polls; for example, (0.2, 0) to (0.5,
                // 0.1) gives (0.3, 0.1). When the stick has not moved, movement is reset to zero
                // instead of keeping the last difference.
                if (state.ThumbSticks.Left != previousState.ThumbSticks.Left)
                    OnThumbStickMoved(Buttons.LeftStick, state.ThumbSticks.Left, state.ThumbSticks.Left - previousState.ThumbSticks.Left);
                else
                    this.thumbStickMovements[0] = Vector2.Zero;

                // The right trigger follows the same rule as the left, using index 1 and the
                // RightTrigger timer slot.
                this.triggerPressure[1] = state.Triggers.Right;
                if (state.Triggers.Right != previousState.Triggers.Right)
                    OnTriggerMoved(Buttons.RightTrigger, this.triggerPressure[1], this.buttonPressedTimes[ButtonToIndex(Buttons.RightTrigger)]);

                this.thumbStickPositions[1] = state.ThumbSticks.Right;
                if (state.ThumbSticks.Right != previousState.ThumbSticks.Right)
                    OnThumbStickMoved(Buttons.RightStick, state.ThumbSticks.Right, state.ThumbSticks.Right - previousState.ThumbSticks.Right);
                else
                    this.thumbStickMovements[1] = Vector2.Zero;
            }

            // track connection changes
            if (state.IsConnected != previousState.IsConnected)
                OnConnectionChanged(state.IsConnected);

            // The returned state is what the next Update should receive as previousState.
            return state;
        }

        /// <summary>
        /// Processes buffered input events.
        /// </summary>
        public void ProcessEvents(IGamePadListener handler)
        {
            // A listener that is not receiving input gets nothing, but the queue is left intact.
            // Another listener can still be given the same events until the next Update clears
            // them.
            if (!handler.IsReceivingInput)
                return;

            foreach (Tuple<int, GamePadEventArgs> frameEventInfo in this.frameEvents)
            {
                // Codes outside 0 to 3 are ignored. Events arrive in the order Update queued them:
                // buttons first, then left trigger, left stick, right trigger and right stick.
                switch (frameEventInfo.Item1)
                {
                    case 0: handler.OnButtonPressed(frameEventInfo.Item2); break;
                    case 1: handler.OnButtonReleased(frameEventInfo.Item2); break;
                    case 2: handler.OnTriggerMoved(frameEventInfo.Item2); break;
                    case 3: handler.OnThumbStickMoved(frameEventInfo.Item2); break;
                }
            }
        }

        #endregion

        #region Buttons

        /// <summary>
        /// Gets the current state of a button.
        /// </summary>
        public InputState GetButtonState(Buttons button)
        {
            // Returns the state cached by the latest Synchronize or Update, without polling the
            // device.
            return this.buttonStates[ButtonToIndex(button)];
        }

        /// <summary>
        /// Returns true if a button has been pressed.
        /// </summary>
        public bool IsButtonPressed(Buttons button, bool thisFrameOnly)
        {
            return this.GetButtonState(button).IsPressed(thisFrameOnly);
        }

        /// <summary>
        /// Returns true if one or more buttons have been pressed.
        /// </summary>
        public bool AreButtonsPressed(bool allRequired, bool thisFrameOnly, params Buttons[] buttons)
        {
            // With allRequired, an empty list returns true and the first unpressed button ends the
            // check. Otherwise an empty list returns false and the first pressed button ends it.
            if (allRequired)
            {
                foreach (Buttons button in buttons)
                    if (!IsButtonPressed(button, thisFrameOnly))
                        return false;

                return true;
            }
            else
            {
                foreach (Buttons button in buttons)
                    if (IsButtonPressed(button, thisFrameOnly))
                        return true;

                return false;
            }
        }

        /// <summary>
        /// Returns true if a button has been released.
        /// </summary>
        public bool IsButtonReleased(Buttons button, bool thisFrameOnly)
        {
            return this.GetButtonState(button).IsReleased(thisFrameOnly);
        }

        /// <summary>
        /// Returns true if one or more buttons have been released.
        /// </summary>
        public bool AreButtonsReleased(bool allRequired, bool thisFrameOnly, params Buttons[] buttons)
        {
            // Follows the same rules as AreButtonsPressed, applied to the released state of each
            // button.
            if (allRequired)
            {
                foreach (Buttons button in buttons)
                    if (!IsButtonReleased(button, thisFrameOnly))
                        return false;

                return true;
            }
            else
            {
                foreach (Buttons button in buttons)
                    if (IsButtonReleased(button, thisFrameOnly))
                        return true;

                return false;
            }
        }

        /// <summary>
        /// Gets the amount of seconds a button has been down for.
        /// </summary>
        public float GetButtonTimeDown(Buttons button)
        {
            // Counted in the units of the delta passed to Update. It reads zero on the frame a
            // button is pressed or released, since both reset the slot.
            return this.buttonPressedTimes[ButtonToIndex(button)];
        }
        /// <summary>
        /// Gets the current pressure of a trigger.
        /// </summary>
        public float GetTriggerPressure(Buttons button)
        {
            // Any value other than LeftTrigger reads the right trigger.
            return button == Buttons.LeftTrigger ? this.triggerPressure[0] : this.triggerPressure[1];
        }

        /// <summary>
        /// Gets the thumb stick offset vector.
        /// </summary>
        public Vector2 GetThumbStickPosition(Buttons thumbStick)
        {
            // Any value other than LeftStick reads the right stick.
            return this.thumbStickPositions[thumbStick == Buttons.LeftStick ? 0 : 1];
        }

        /// <summary>
        /// Gets the thumb stick movement vector.
        /// </summary>
        public Vector2 GetThumbStickMovement(Buttons thumbStick)
        {
            // Zero when the stick did not move during the last Update. Synchronize leaves this
            // value unchanged.
            return this.thumbStickMovements[thumbStick == Buttons.LeftStick ? 0 : 1];
        }

        #endregion

        #region Convenience

        /// <summary>
        /// Convenience method. Returns true if any button was released this frame.
        /// </summary>
        public bool TestForSkipInput()
        {
            foreach (Buttons button in Enum.GetValues(typeof(Buttons)))
            {
                // None is skipped because ButtonToIndex has no slot for it and would throw.
                if (button == Buttons.None)
                    continue;

                if (IsButtonReleased(button, true)) //true because we only want to process this once
                    return true;
            }

            return false;
        }

        #endregion

        #endregion
    }

    internal static class ButtonStateExtensions
    {
        /// <summary>
        /// Maps only Pressed to Pressed and every other value to Released. The ThisFrame qualifiers
        /// are never produced here, only by Update's transition handlers.
        /// </summary>
        public static InputState ToInputState(this ButtonState buttonState)
        {
            return buttonState == ButtonState.Pressed ? InputState.Pressed : InputState.Released;
        }
    }
}
