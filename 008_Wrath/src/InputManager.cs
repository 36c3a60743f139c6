using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Wrath
{
    #region InputManager

    /// <summary>
    /// Manages all of the different input devices used in a game, so that multiple
    /// input devices can be mixed together at once.
    /// </summary>
    public static class InputManager
    {
        #region Device Fields

        static TouchCollection previousTouchState;
        static TouchPanel touchPanel = null;

        static MouseState previousMouseState;
        static Mouse mouse = null;

        static KeyboardState previousKeyboardState;
        static Keyboard keyboard = null;

        static GamePadState[] previousGamePadStates;
        static GamePad[] gamePads = null;

        #endregion


        #region Device Properties

        /// <summary>
        /// The group starts as KeyboardAndMouse, and no change event is raised for this initial
        /// value.
        /// </summary>
        static InputDeviceGroup currentDeviceGroup = InputDeviceGroup.KeyboardAndMouse;
        public static event EventHandler CurrentDeviceGroupChanged;

        /// <summary>
        /// Returns the instance of the Mouse input device manager.
        /// </summary>
        public static Mouse Mouse { get { return mouse; } }


        /// <summary>
        /// Returns the instance of the TouchPanel input device manager.
        /// </summary>
        public static TouchPanel TouchPanel { get { return touchPanel; } }


        /// <summary>
        /// Returns the instance of the Keyboard input device manager.
        /// </summary>
        public static Keyboard Keyboard { get { return keyboard; } }


        /// <summary>
        /// Returns the instance of the Player One GamePad input device manager.
        /// </summary>
        public static GamePad PlayerOneGamePad { get { return gamePads[0]; } }


        /// <summary>
        /// Returns the instance of the Player Two GamePad input device manager.
        /// </summary>
        public static GamePad PlayerTwoGamePad { get { return gamePads[1]; } }


        /// <summary>
        /// Returns the instance of the Player Three GamePad input device manager.
        /// </summary>
        public static GamePad PlayerThreeGamePad { get { return gamePads[2]; } }


        /// <summary>
        /// Returns the instance of the Player Four GamePad input device manager.
        /// </summary>
        public static GamePad PlayerFourGamePad { get { return gamePads[3]; } }


        /// <summary>
        /// Gets or sets the current device group being used by the player.
        /// </summary>
        public static InputDeviceGroup CurrentDeviceGroup
        {
            get { return currentDeviceGroup; }
            private set
            {
                // The event is raised only on an actual change, so handlers run once per switch
                // rather than every frame.
                if (currentDeviceGroup != value)
                {
                    currentDeviceGroup = value;

                    // The sender is null because the class is static and there is no instance to
                    // pass.
                    if (CurrentDeviceGroupChanged != null)
                        CurrentDeviceGroupChanged(null, EventArgs.Empty);
                }
            }
        }

        #endregion


        #region Initialization

        /// <summary>
        /// Initializes static members of the <see cref="InputManager" /> class.
        /// </summary>
        static InputManager()
        {
            mouse = new Mouse();
            touchPanel = new TouchPanel();
            keyboard = new Keyboard();

            // The order must match PlayerIndex, because the PlayerOne to PlayerFour properties
            // read this array by position 0 to 3.
            gamePads = new GamePad[]
            {
                new GamePad(PlayerIndex.One),
                new GamePad(PlayerIndex.Two),
                new GamePad(PlayerIndex.Three),
                new GamePad(PlayerIndex.Four),
            };

            // Seeding the previous states here gives the first Update a baseline taken at start-up
            // rather than a default-valued state.
            previousMouseState = mouse.Synchronize();
            previousTouchState = touchPanel.Synchronize();
            previousKeyboardState = keyboard.Synchronize();

            // Sized from gamePads so that index i always pairs a stored state with the same
            // device.
            previousGamePadStates = new GamePadState[gamePads.Length];

            for (int i = 0; i < gamePads.Length; i++)
                previousGamePadStates[i] = gamePads[i].Synchronize();
        }

        #endregion


        #region Updates

        /// <summary>
        /// Updates all input devices.
        /// </summary>
        public static void Update(float delta)
        {
            // update all devices that could generate events...

            // ...keyboard and mouse...
            previousMouseState = mouse.Update(previousMouseState, delta);
            previousKeyboardState = keyboard.Update(previousKeyboardState, delta);


            // Devices are checked in a fixed order and each match overwrites the group, so when
            // several devices report events in the same frame the last one checked wins: game pads
            // over touch over keyboard and mouse.
            if (mouse.HasFrameEvents || keyboard.HasFrameEvents)
                CurrentDeviceGroup = InputDeviceGroup.KeyboardAndMouse;


            // ...touch device events...
            previousTouchState = touchPanel.Update(previousTouchState, delta);

            if (touchPanel.HasFrameEvents)
                CurrentDeviceGroup = InputDeviceGroup.Touch;


            // ...and game pads...
            for (int i = 0; i < gamePads.Length; i++)
            {
                // The returned state is stored as the baseline for the next call; without it, each
                // frame would be compared against a stale state.
                previousGamePadStates[i] = gamePads[i].Update(previousGamePadStates[i], delta);

                if (gamePads[i].HasFrameEvents)
                    CurrentDeviceGroup = InputDeviceGroup.GamePad;
            }
        }

        #endregion


        #region Utilities

        /// <summary>
        /// Gets a gamepad by player index.
        /// </summary>
        public static GamePad GetGamePadByPlayerIndex(PlayerIndex playerIndex)
        {
            switch (playerIndex)
            {
                case PlayerIndex.One: return PlayerOneGamePad;
                case PlayerIndex.Two: return PlayerTwoGamePad;
                case PlayerIndex.Three: return PlayerThreeGamePad;
                case PlayerIndex.Four: return PlayerFourGamePad;

                // Reached only for values outside the four named members, such as an integer cast
                // to PlayerIndex.
                default:
                    throw new ArgumentException(
                        string.Format("{0} is not a valid player index value.", playerIndex),
                        "playerIndex");
            }
        }


        /// <summary>
        /// Tests the state of input devices for common input signifying that
        /// a player wants to skip cut-scenes, move through start screens, etc.
        /// </summary>
        /// <remarks>
        /// This method does not require per-frame events.  Instead, it simply
        /// tests the release state of device buttons for this frame.
        /// </remarks>
        /// <returns>True if any device indicates the player wants to skip input</returns>
        public static bool TestForSkipInput()
        {
            // Any one device is enough, and evaluation stops at the first device that returns
            // true.
            if (TouchPanel.TestForSkipInput() ||
                Mouse.TestForSkipInput() ||
                Keyboard.TestForSkipInput())
                return true;

            foreach (GamePad gamePad in gamePads)
            {
                if (gamePad.TestForSkipInput())
                    return true;
            }

            return false;
        }

        #endregion
    }

    #endregion
}
