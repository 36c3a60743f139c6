/*
 * Tracks the XNA keyboard frame by frame. For each key it keeps a pressed or released state, how
 * long the key has been held and how many repeats it has fired. Synchronize seeds that state from
 * a poll without raising events. Each Update then strips last frame's this-frame qualifiers, ages
 * held keys, polls, and compares the poll with the state the caller passes back from the previous
 * call, buffering key-down, repeat, key-up and character events. ProcessEvents replays that buffer
 * to a listener, and the query methods read the per-key states, so their answers hold until the
 * next Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace Wrath
{
    /// <summary>
    /// Wraps the XNA Framework keyboard.
    /// </summary>
    public sealed class Keyboard : IInputDevice<KeyboardState>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new <see cref="Keyboard"/>.
        /// </summary>
        public Keyboard()
        {
            // The three arrays run in parallel, indexed by a key's enum value cast to int; every
            // key starts Released, with zero held time and no repeats.
            this.keyStates = new InputState[KeyCount];
            this.keyPressedTimes = new float[KeyCount];
            this.keyRepeatCounts = new int[KeyCount];

            for (int i = 0; i < KeyCount; i++)
                this.keyStates[i] = InputState.Released;

            this.frameEvents = new List<Tuple<int, KeyboardEventArgs>>();
        }

        #endregion

        #region State

        /// <summary>
        /// Sizes every per-key array, so any Keys value given to the query methods must be below
        /// 256 to index them.
        /// </summary>
        private const int KeyCount = 256;

        private InputState[] keyStates = null;
        private float[] keyPressedTimes = null;
        private int[] keyRepeatCounts = null;

        /// <summary>
        /// Buffered events for the current frame. Item1 is the kind that ProcessEvents dispatches
        /// on: 0 for key down, 1 for key up, 2 for character.
        /// </summary>
        private List<Tuple<int, KeyboardEventArgs>> frameEvents = null;

        #endregion

        #region Properties

        /// <summary>
        /// True if the keyboard is supported on this platform.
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
            get { return frameEvents != null && frameEvents.Count > 0; }
        }

        #endregion

        #region Methods

        #region Internal Methods

        /// <summary>
        /// A repeatCount of 0 marks a fresh press and resets the key's timer and repeat count.
        /// Repeats leave the state as it is, so a held key stays Pressed instead of going back to
        /// PressedThisFrame.
        /// </summary>
        private void OnKeyDown(Keys key, char character, int repeatCount)
        {
            int keyIndex = (int)key;

            if (repeatCount == 0)
            {
                this.keyStates[keyIndex] = InputState.PressedThisFrame;
                this.keyPressedTimes[keyIndex] = 0;
                this.keyRepeatCounts[keyIndex] = 0;
            }

            KeyboardEventArgs args = new KeyboardEventArgs(key, character, this.keyPressedTimes[keyIndex], repeatCount);
            this.frameEvents.Add(new Tuple<int, KeyboardEventArgs>(0, args));

            // The same args object is queued a second time as a character event, but only when the
            // key types a character.
            if (character != '\0')
                this.frameEvents.Add(new Tuple<int, KeyboardEventArgs>(2, args));
        }
        private void OnKeyUp(Keys key, char character)
        {
            int keyIndex = (int)key;

            // The event is built before the reset below, so it carries how long the key was held
            // and how many repeats it fired.
            this.frameEvents.Add(new Tuple<int, KeyboardEventArgs>(1, new KeyboardEventArgs(key, character, this.keyPressedTimes[keyIndex], this.keyRepeatCounts[keyIndex])));

            this.keyStates[keyIndex] = InputState.ReleasedThisFrame;
            this.keyPressedTimes[keyIndex] = 0;
            this.keyRepeatCounts[keyIndex] = 0;
        }

        /// <summary>
        /// Gets the character a key types on a US keyboard layout, or '\0' if it types none.
        /// </summary>
        private static char ToCharacter(Keys key, bool shift, bool capsLock)
        {
            // Letters are upper case when exactly one of shift and caps lock is on; with both on,
            // A gives 'a'.
            if (key >= Keys.A && key <= Keys.Z)
                return (char)((shift != capsLock ? 'A' : 'a') + (key - Keys.A));

            // Shifted digits take the symbol at the digit's offset in the string, so shift with D2
            // gives '@'.
            if (key >= Keys.D0 && key <= Keys.D9)
                return shift ? ")!@#$%^&*("[key - Keys.D0] : (char)('0' + (key - Keys.D0));

            // Numeric keypad digits ignore shift.
            if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
                return (char)('0' + (key - Keys.NumPad0));

            switch (key)
            {
                case Keys.Space:            return ' ';
                case Keys.Back:             return (char)8;
                case Keys.OemSemicolon:     return shift ? ':' : ';';
                case Keys.OemPlus:          return shift ? '+' : '=';
                case Keys.OemComma:         return shift ? '<' : ',';
                case Keys.OemMinus:         return shift ? '_' : '-';
                case Keys.OemPeriod:        return shift ? '>' : '.';
                case Keys.OemQuestion:      return shift ? '?' : '/';
                case Keys.OemTilde:         return shift ? '~' : '`';
                case Keys.OemOpenBrackets:  return shift ? '{' : '[';
                case Keys.OemCloseBrackets: return shift ? '}' : ']';
                case Keys.OemPipe:          return shift ? '|' : '\\';
                case Keys.OemQuotes:        return shift ? '"' : '\'';
                case Keys.Multiply:         return '*';
                case Keys.Add:              return '+';
                case Keys.Subtract:         return '-';
                case Keys.Divide:           return '/';
                case Keys.Decimal:          return '.';
            }

            return '\0';
        }

        #endregion

        #region Device

        /// <summary>
        /// Synchronizes device state to this wrapper.
        /// </summary>
        public KeyboardState Synchronize()
        {
            // Seeds state from a fresh poll with no this-frame qualifiers and no events, so keys
            // already held count as Pressed but not as pressed this frame. The returned state is
            // what the next Update needs as previousState.
            this.frameEvents.Clear();

            KeyboardState state = PollState();

            for (int i = 0; i < KeyCount; i++)
            {
                this.keyStates[i] = state.IsKeyDown((Keys)i) ? InputState.Pressed : InputState.Released;
                this.keyPressedTimes[i] = 0;
                this.keyRepeatCounts[i] = 0;
            }

            return state;
        }

        /// <summary>
        /// Polls the current device state.
        /// </summary>
        public KeyboardState PollState()
        {
            return Microsoft.Xna.Framework.Input.Keyboard.GetState();
        }

        /// <summary>
        /// Updates internal device state.
        /// </summary>
        public KeyboardState Update(KeyboardState previousState, float delta)
        {
            // Order matters: events are cleared, qualifiers removed and timers advanced before the
            // poll. A key pressed during this call therefore starts from zero time, and one
            // pressed last frame now reads Pressed.
            this.frameEvents.Clear();

            // Update state history
            for (int i = 0; i < KeyCount; i++)
            {
                this.keyStates[i] = this.keyStates[i].RemoveFrameQualifier();

                if (this.keyStates[i].IsPressed(false))
                    this.keyPressedTimes[i] += delta;
            }

            KeyboardState state = PollState();

            bool shift = state.IsKeyDown(Keys.LeftShift) || state.IsKeyDown(Keys.RightShift);

            foreach (Keys key in state.GetPressedKeys())
            {
                int keyIndex = (int)key;

                // A key that is down now but was up in previousState is a fresh press. Otherwise
                // it is held, and a repeat fires once its held time reaches the initial delay plus
                // one repeat delay per repeat so far. With an initial delay of 0.5 and a repeat
                // delay of 0.1, repeats fire at 0.5, 0.6 and 0.7 seconds, at most one per key per
                // call. The pre-increment passes 1 for the first repeat, so OnKeyDown never
                // mistakes a repeat for a fresh press.
                if (previousState.IsKeyUp(key))
                    OnKeyDown(key, ToCharacter(key, shift, state.CapsLock), 0);
                else if (this.keyPressedTimes[keyIndex] >= DefaultSettings.InitialRepeatDelay + this.keyRepeatCounts[keyIndex] * DefaultSettings.RepeatDelay)
                    OnKeyDown(key, ToCharacter(key, shift, state.CapsLock), ++this.keyRepeatCounts[keyIndex]);
            }

            // Keys that were down in previousState but are up now are releases; their characters
            // use the current shift state.
            foreach (Keys key in previousState.GetPressedKeys())
            {
                if (state.IsKeyUp(key))
                    OnKeyUp(key, ToCharacter(key, shift, state.CapsLock));
            }

            return state;
        }

        /// <summary>
        /// Processes buffered input events.
        /// </summary>
        public void ProcessEvents(IKeyboardListener handler)
        {
            // A listener that is not receiving input just misses this frame's events, because the
            // next Update clears the buffer.
            if (!handler.IsReceivingInput)
                return;

            // Events reach the listener in the order they were recorded.
            foreach (Tuple<int, KeyboardEventArgs> frameEventInfo in this.frameEvents)
            {
                switch (frameEventInfo.Item1)
                {
                    case 0: handler.OnKeyDown(frameEventInfo.Item2); break;
                    case 1: handler.OnKeyUp(frameEventInfo.Item2); break;
                    case 2: handler.OnCharacter(frameEventInfo.Item2); break;
                }
            }
        }

        #endregion

        #region Keys

        /// <summary>
        /// Returns true if a key has been pressed.
        /// </summary>
        public bool IsKeyPressed(Keys key, bool thisFrameOnly = false)
        {
            return this.keyStates[(int)key].IsPressed(thisFrameOnly);
        }

        /// <summary>
        /// Returns true if one or more keys have been pressed.
        /// </summary>
        public bool AreKeysPressed(bool allRequired, bool thisFrameOnly, params Keys[] keys)
        {
            // With no keys given, the all-required case returns true and the any-key case returns
            // false.
            if (allRequired)
            {
                foreach (Keys key in keys)
                    if (!IsKeyPressed(key, thisFrameOnly))
                        return false;

                return true;
            }
            else
            {
                foreach (Keys key in keys)
                    if (IsKeyPressed(key, thisFrameOnly))
                        return true;

                return false;
            }
        }

        /// <summary>
        /// Returns true if a key has been released (by default: released this frame).
        /// </summary>
        public bool IsKeyReleased(Keys key, bool thisFrameOnly = true)
        {
            // Unlike IsKeyPressed, this defaults to this frame only, so a key released in an
            // earlier frame reads false.
            return this.keyStates[(int)key].IsReleased(thisFrameOnly);
        }

        /// <summary>
        /// Returns true if one or more keys have been released.
        /// </summary>
        public bool AreKeysReleased(bool allRequired, bool thisFrameOnly, params Keys[] keys)
        {
            // As with AreKeysPressed, an empty key list gives true when all keys are required and
            // false otherwise.
            if (allRequired)
            {
                foreach (Keys key in keys)
                    if (!IsKeyReleased(key, thisFrameOnly))
                        return false;

                return true;
            }
            else
            {
                foreach (Keys key in keys)
                    if (IsKeyReleased(key, thisFrameOnly))
                        return true;

                return false;
            }
        }

        #endregion

        #region Convenience

        /// <summary>
        /// Convenience method. Returns true if any key was released this frame.
        /// </summary>
        public bool TestForSkipInput()
        {
            for (int i = 0; i < KeyCount; i++)
            {
                if (this.keyStates[i].IsReleased(true)) //true because we only want to process this once
                    return true;
            }

            return false;
        }

        #endregion

        #endregion
    }
}
