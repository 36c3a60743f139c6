/*
 * Tests the Wrath input layer against real XNA input state. Each test puts keys or touches into
 * XNA through reflection, steps a Wrath device or the InputManager with a frame delta, then checks
 * either the events a Listener records or the pressed and released queries. Devices follow a
 * Synchronize-then-Update pattern: Synchronize returns a starting state, and each Update compares
 * against the previous state it is given and returns the new one, which the next Update must
 * receive. The keys set through HoldKeys live in XNA's static keyboard state, so every test that
 * uses them reads and writes the same state.
 */
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Wrath;
using Xunit;

namespace BattleArenaGame.Tests
{
    public class WrathTests
    {
        private static readonly Game game;

        // XNA reads touches (and the mouse) from the game window, as it does in the game; run under Xvfb.
        static WrathTests()
        {
            game = new Game();
        }

        // What the platform's event loop does when keys go down or up.
        private static void HoldKeys(params Keys[] keys)
        {
            // Passes the whole set of held keys to XNA's non-public Keyboard.SetKeys, so a call
            // with no arguments means every key is up. Each call replaces the earlier set: the
            // keyboard test expects keys left out of a later call to report up.
            typeof(Microsoft.Xna.Framework.Input.Keyboard).GetMethod("SetKeys", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { new List<Keys>(keys) });
        }

        private static void Touch(TouchLocationState touchState, float x, float y)
        {
            // Finds TouchPanel's non-public AddEvent by its exact (int, TouchLocationState,
            // Vector2) signature and queues an event for touch id 1. Because the id is fixed, a
            // Released after a Pressed ends that same touch.
            typeof(Microsoft.Xna.Framework.Input.Touch.TouchPanel)
                .GetMethod("AddEvent", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null)
                .Invoke(null, new object[] { 1, touchState, new Vector2(x, y) });
        }

        /// <summary>
        /// Records each callback as a short string, so a test can compare the whole event order
        /// with one Assert.Equal. IsReceivingInput always returns true.
        /// </summary>
        private sealed class Listener : IKeyboardListener, IMouseListener
        {
            public List<string> Events = new List<string>();
            public bool IsReceivingInput { get { return true; } }
            /// <summary>
            /// RepeatCount is logged so the tests can tell a first press (0) from an auto-repeat
            /// (1).
            /// </summary>
            public void OnKeyDown(KeyboardEventArgs args) { Events.Add("down " + args.Key + " " + args.RepeatCount); }
            public void OnKeyUp(KeyboardEventArgs args) { Events.Add("up " + args.Key); }
            /// <summary>
            /// The character is logged as its integer code so control characters such as backspace
            /// (8) show plainly.
            /// </summary>
            public void OnCharacter(KeyboardEventArgs args) { Events.Add("char " + (int)args.Character); }
            public void OnMouseButtonDown(MouseEventArgs args) { Events.Add("mouse down " + args.Button); }
            public void OnMouseButtonUp(MouseEventArgs args) { Events.Add("mouse up " + args.Button); }
            public void OnMouseMove(MouseEventArgs args) { Events.Add("mouse move " + args.Position); }
            public void OnMouseScrollWheel(MouseEventArgs args) { Events.Add("mouse wheel"); }
        }

        /// <summary>
        /// Jump is bound in the keybinding test; Fire stays unbound to check that an unbound action
        /// never reads as pressed.
        /// </summary>
        private enum Action { Jump, Fire }

        [Fact]
        public void KeyboardEventsCarryTypedCharactersAndRepeatWhileHeld()
        {
            Wrath.Keyboard keyboard = new Wrath.Keyboard();
            Listener listener = new Listener();
            HoldKeys();
            // Synchronize with no keys held gives the starting state that the first Update
            // compares against.
            KeyboardState state = keyboard.Synchronize();

            // Shift plus semicolon: the test expects both key downs in the order given and then
            // char 58, the colon, so the character is translated with Shift applied.
            HoldKeys(Keys.LeftShift, Keys.OemSemicolon);
            state = keyboard.Update(state, 0.1f);
            keyboard.ProcessEvents(listener);
            // Only Back is now held. The expected events list Back's down and char 8 before the
            // ups of the two keys that left the set.
            HoldKeys(Keys.Back);
            state = keyboard.Update(state, 0.1f);
            keyboard.ProcessEvents(listener);
            // A 1-second step with Back still held is long enough to produce a repeat: down Back
            // with RepeatCount 1 and another char 8, with no new ups. The returned state is
            // dropped because nothing follows.
            keyboard.Update(state, 1f);
            keyboard.ProcessEvents(listener);

            Assert.Equal(new[]
            {
                "down LeftShift 0", "down OemSemicolon 0", "char 58",
                "down Back 0", "char 8", "up LeftShift", "up OemSemicolon",
                "down Back 1", "char 8",
            }, listener.Events);
        }

        [Fact]
        public void MouseButtonHeldLastFrameIsReleasedOnceAndMovementFollowsThePolledPosition()
        {
            Wrath.Mouse mouse = new Wrath.Mouse();
            Listener listener = new Listener();
            MouseState polled = mouse.Synchronize();
            // A made-up previous state, with the left button pressed and the pointer 5 pixels
            // right of the real one. The real mouse has no button down, so comparing the two
            // yields a release and a move.
            MouseState held = new MouseState(polled.X + 5, polled.Y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);

            MouseState state = mouse.Update(held, 0.1f);
            mouse.ProcessEvents(listener);
            Assert.True(mouse.IsButtonReleased(MouseButton.Left, true));
            // Movement is the current position minus the previous one: polled.X - (polled.X + 5) =
            // -5, and Y is unchanged.
            Assert.Equal(new Point(-5, 0), mouse.Movement);
            // The release comes before the move, and the move reports the polled position, not the
            // made-up one.
            Assert.Equal(new[] { "mouse up Left", "mouse move " + new Point(polled.X, polled.Y) }, listener.Events);

            // Passing back the state Update returned makes this frame unchanged. The frame-only
            // release query clears, the plain release query stays true, and Movement drops to
            // zero.
            mouse.Update(state, 0.1f);
            Assert.False(mouse.IsButtonReleased(MouseButton.Left, true));
            Assert.True(mouse.IsButtonReleased(MouseButton.Left, false));
            Assert.Equal(Point.Zero, mouse.Movement);

            // The wheel turned a notch since the last state: one wheel event, and ScrollWheel follows the polled value.
            listener.Events.Clear();
            MouseState scrolled = new MouseState(state.X, state.Y, state.ScrollWheelValue + 120, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            mouse.Update(scrolled, 0.1f);
            mouse.ProcessEvents(listener);
            Assert.Equal(new[] { "mouse wheel" }, listener.Events);
            // The real wheel did not move, so the polled value still equals
            // state.ScrollWheelValue; the +120 only served as a different previous value.
            Assert.Equal(state.ScrollWheelValue, mouse.ScrollWheel);
        }

        [Fact]
        public void GamePadButtonHeldWhenThePadGoesAwayIsReleasedOnce()
        {
            // The test expects player four's pad to be absent (IsConnected is false below), so its
            // polled state has no buttons down.
            Wrath.GamePad pad = new Wrath.GamePad(PlayerIndex.Four);
            GamePadState state = pad.Synchronize();
            // A made-up previous state with only A held, so the difference from the empty polled
            // state is a release of A.
            GamePadState held = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(Buttons.A), new GamePadDPad());

            state = pad.Update(held, 0.1f);
            Assert.Equal(new[] { Buttons.A }, pad.ButtonsReleasedThisFrame);
            Assert.True(pad.IsButtonReleased(Buttons.A, true));
            // Nothing is held now, so even the pressed query that is not limited to this frame
            // returns false.
            Assert.False(pad.IsButtonPressed(Buttons.A, false));
            Assert.False(pad.IsConnected);

            // Passing back the returned state leaves no difference, so the release of A is
            // reported only once.
            pad.Update(state, 0.1f);
            Assert.False(pad.IsButtonReleased(Buttons.A, true));
        }

        [Fact]
        public void TouchPointerIsPressedOnceHeldThenReleasedOnce()
        {
            Wrath.TouchPanel panel = new Wrath.TouchPanel();
            TouchCollection state = panel.Synchronize();

            // A Pressed event at (10, 20) for touch id 1, which the next Update exposes as
            // PointerIndex.One.
            Touch(TouchLocationState.Pressed, 10, 20);
            state = panel.Update(state, 0.1f);
            Assert.True(panel.IsPointerPressed(PointerIndex.One, true));
            Assert.Equal(new Point(10, 20), panel.GetPointerPosition(PointerIndex.One));

            // A second Update with no new event keeps the touch held: the frame-only press query
            // turns false while the plain press query stays true.
            state = panel.Update(state, 0.1f);
            Assert.False(panel.IsPointerPressed(PointerIndex.One, true));
            Assert.True(panel.IsPointerPressed(PointerIndex.One));

            // The release is reported for this frame, and from then on the pointer no longer reads
            // as pressed.
            Touch(TouchLocationState.Released, 10, 20);
            panel.Update(state, 0.1f);
            Assert.True(panel.IsPointerReleased(PointerIndex.One, true));
            Assert.False(panel.IsPointerPressed(PointerIndex.One));
        }

        [Fact]
        public void L4_KeybindingActionFiresOnceForEachPressAndRelease()
        {
            KeybindingCollection<Action> bindings = new KeybindingCollection<Action>();
            // Two keys are bound to one action. Either key fires Jump, and FindKey maps a key back
            // to its action.
            bindings.BindKey(Action.Jump, Keys.Space);
            bindings.BindKey(Action.Jump, Keys.W);
            HoldKeys();
            // Updating with no keys held sets the starting state of the global devices, so the W
            // press on the next frame counts as new.
            InputManager.Update(0.1f);

            HoldKeys(Keys.W);
            InputManager.Update(0.1f);
            Assert.True(bindings.IsActionPressed(Action.Jump));
            Assert.False(bindings.IsActionPressed(Action.Fire));
            Assert.False(bindings.IsActionPressed(Action.Jump, PlayerIndex.Two)); // the keyboard is player one's
            Assert.Equal(Action.Jump, bindings.FindKey(Keys.W));

            // W is still held on this frame, so Jump is no longer newly pressed but still reads as
            // held when the frame-only flag is false.
            InputManager.Update(0.1f);
            Assert.False(bindings.IsActionPressed(Action.Jump));
            Assert.True(bindings.IsActionPressed(Action.Jump, PlayerIndex.One, false));

            HoldKeys();
            InputManager.Update(0.1f);
            // Releasing W reports Jump released on this frame only; one more Update clears it.
            Assert.True(bindings.IsActionReleased(Action.Jump));
            InputManager.Update(0.1f);
            Assert.False(bindings.IsActionReleased(Action.Jump));
        }

        [Fact]
        public void TextInputTypesFiltersDeletesAndSelectsWithShiftHeld()
        {
            // The mode allows letters and white space only, so the digit 1 is dropped and "ab c1"
            // becomes "ab c".
            TextInput input = new TextInput { Mode = TextInputModes.Characters | TextInputModes.WhiteSpace };
            foreach (char character in "ab c1")
                input.HandleCharacter(character);
            Assert.Equal("ab c", input.Text);

            // Character 8 acts as backspace and deletes the character before the caret, which sits
            // at the end.
            input.HandleCharacter((char)8);
            Assert.Equal("ab ", input.Text);

            // HandleKey reads Shift from InputManager's keyboard state, so an Update must follow
            // HoldKeys before it sees the key.
            HoldKeys(Keys.LeftShift);
            InputManager.Update(0.1f);
            // With Shift held, Home selects from the caret at the end back to the start, all three
            // characters; typing 'x' then replaces the selection.
            input.HandleKey(Keys.Home);
            Assert.Equal("ab ", input.SelectedText);
            input.HandleCharacter('x');
            Assert.Equal("x", input.Text);

            HoldKeys();
            InputManager.Update(0.1f);
            // Without Shift, Home only moves the caret to 0. 'y' goes in to give "yx" with the
            // caret at 1, and Delete removes the character after the caret, the "x".
            input.HandleKey(Keys.Home);
            input.HandleCharacter('y');
            input.HandleKey(Keys.Delete);
            Assert.Equal("y", input.Text);

            // Backspace over a selection leaves the caret where the selection began.
            input.Text = "abcd";
            input.SelectionStart = 1;
            input.SelectionLength = 2;
            // The selection covers "bc" (indexes 1 and 2). Backspace removes it, and 'x' goes in
            // at index 1, so "abcd" becomes "axd".
            input.HandleCharacter((char)8);
            input.HandleCharacter('x');
            Assert.Equal("axd", input.Text);
        }
    }
}
