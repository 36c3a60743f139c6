using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Wrath
{
    /// <summary>
    /// A binding of actions to different types of input.
    /// </summary>
    public sealed class KeybindingCollection<TKey> where TKey : struct
    {
        /// <summary>
        /// All the inputs
        /// </summary>
        private Dictionary<TKey, Keybinding> bindings = new Dictionary<TKey, Keybinding>();

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public KeybindingCollection() { }

        /// <summary>
        /// The inputs that will inflict the action assigned.
        /// </summary>
        public Keybinding this[TKey action]
        {
            // Reading an unbound action creates and stores an empty binding, so a plain lookup
            // adds the action to the collection.
            get
            {
                Keybinding keybinding = null;
                if (!bindings.TryGetValue(action, out keybinding))
                {
                    keybinding = new Keybinding();
                    bindings[action] = keybinding;
                }
                return keybinding;
            }
            set
            {
                // Assigning null removes the action. The next read then hands back a fresh empty
                // binding.
                if (value == null) bindings.Remove(action);
                else bindings[action] = value;
            }
        }

        #region Finding Action

        /// <summary>
        /// Finds the action that is bound to a given key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public TKey? FindKey(Keys key)
        {
            // Returns the first match in dictionary enumeration order, which is unspecified, so a
            // key bound to several actions may resolve to any of them. Null when no action binds
            // the key.
            foreach (KeyValuePair<TKey, Keybinding> keyValuePair in bindings)
            {
                if (keyValuePair.Value.ContainsKey(key))
                    return keyValuePair.Key;
            }
            return null;
        }

        /// <summary>
        /// Finds the action that is bound to a given game pad button.
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        public TKey? FindGamePadButton(Buttons button)
        {
            foreach (KeyValuePair<TKey, Keybinding> keyValuePair in bindings)
            {
                if (keyValuePair.Value.ContainsGamePadButton(button))
                    return keyValuePair.Key;
            }
            return null;
        }

        /// <summary>
        /// Finds the action that is bound to a given mouse button.
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        public TKey? FindMouseButton(MouseButton button)
        {
            foreach (KeyValuePair<TKey, Keybinding> keyValuePair in bindings)
            {
                if (keyValuePair.Value.ContainsMouseButton(button))
                    return keyValuePair.Key;
            }
            return null;
        }

        #endregion

        #region Keys

        /// <summary>
        /// Binds a key to a given action.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="key"></param>
        public void BindKey(TKey action, Keys key)
        {
            // The indexer creates the binding if the action had none. A key already bound to this
            // action is not added twice.
            Keybinding keybinding = this[action];

            if (!keybinding.ContainsKey(key))
                keybinding.keyboardKeys.Add(key);
        }

        /// <summary>
        /// Removes all bindings with the given key.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="removeAll"></param>
        /// <returns></returns>
        public bool UnbindKey(Keys key, bool removeAll = false)
        {
            // Unless removeAll is set, this stops at the first binding that held the key. Only a
            // binding's own list changes, never the dictionary, so the enumeration stays valid.
            bool wasUnbound = false;
            foreach (KeyValuePair<TKey, Keybinding> pair in bindings)
            {
                if (pair.Value.keyboardKeys.Remove(key))
                {
                    wasUnbound = true;

                    if (!removeAll)
                        return true;
                }
            }
            return wasUnbound;
        }

        #endregion

        #region Game Pad

        /// <summary>
        /// Binds a game pad button to a given action.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="key"></param>
        public void BindGamePadButton(TKey action, Buttons button)
        {
            // Creates the binding if needed and skips a button already bound to this action.
            Keybinding keybinding = this[action];

            if (!keybinding.ContainsGamePadButton(button))
                keybinding.gamePadButtons.Add(button);
        }

        /// <summary>
        /// Removes all bindings with the given game pad button.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="removeAll"></param>
        /// <returns></returns>
        public bool UnbindGamePadButton(Buttons button, bool removeAll = false)
        {
            // Same rules as UnbindKey: first binding only unless removeAll is set, and only the
            // inner list changes during enumeration.
            bool wasUnbound = false;
            foreach (KeyValuePair<TKey, Keybinding> pair in bindings)
            {
                if (pair.Value.gamePadButtons.Remove(button))
                {
                    wasUnbound = true;

                    if (!removeAll)
                        return true;
                }
            }
            return wasUnbound;
        }

        #endregion

        #region Mouse

        /// <summary>
        /// Binds a mouse button to a given action.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="key"></param>
        public void BindMouseButton(TKey action, MouseButton button)
        {
            // Creates the binding if needed and skips a mouse button already bound to this action.
            Keybinding keybinding = this[action];

            if (!keybinding.ContainsMouseButton(button))
                keybinding.mouseButtons.Add(button);
        }

        /// <summary>
        /// Removes all bindings with the given key.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="removeAll"></param>
        /// <returns></returns>
        public bool UnbindMouseButton(MouseButton button, bool removeAll = false)
        {
            // Same rules as UnbindKey: first binding only unless removeAll is set, and only the
            // inner list changes during enumeration.
            bool wasUnbound = false;
            foreach (KeyValuePair<TKey, Keybinding> pair in bindings)
            {
                if (pair.Value.mouseButtons.Remove(button))
                {
                    wasUnbound = true;

                    if (!removeAll)
                        return true;
                }
            }
            return wasUnbound;
        }

        #endregion

        /// <summary>
        /// Checks if a given action has occurred by their desired inputs being pressed down.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="playerIndex"></param>
        /// <param name="thisFrameOnly"></param>
        /// <returns></returns>
        public bool IsActionPressed(TKey key, PlayerIndex playerIndex = PlayerIndex.One, bool thisFrameOnly = true)
        {
            Keybinding keybinding;
            // Uses TryGetValue rather than the indexer, so checking an unbound action neither
            // creates a binding nor returns true.
            if (bindings.TryGetValue(key, out keybinding))
            {
                // Keyboard and mouse count only for player one. Any single bound input is enough,
                // since allRequired is passed as false.
                if ((playerIndex == PlayerIndex.One) && keybinding.keyboardKeys.Count > 0 &&
                InputManager.Keyboard.AreKeysPressed(false, thisFrameOnly, keybinding.keyboardKeys.ToArray()))
                    return true;

                if ((playerIndex == PlayerIndex.One) && keybinding.mouseButtons.Count > 0 &&
                    InputManager.Mouse.AreButtonsPressed(false, thisFrameOnly, keybinding.mouseButtons.ToArray()))
                    return true;

                // The game pad is checked for whichever player was asked for.
                if (keybinding.gamePadButtons.Count > 0 &&
                    InputManager.GetGamePadByPlayerIndex(playerIndex).AreButtonsPressed(false, thisFrameOnly, keybinding.gamePadButtons.ToArray()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if a given action has occurred by their desired inputs being released down.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="playerIndex"></param>
        /// <param name="thisFrameOnly"></param>
        /// <returns></returns>
        public bool IsActionReleased(TKey key, PlayerIndex playerIndex = PlayerIndex.One, bool thisFrameOnly = true)
        {
            Keybinding keybinding;
            // Same rules as IsActionPressed: no binding is created, keyboard and mouse count only
            // for player one, and any one released input is enough.
            if (bindings.TryGetValue(key, out keybinding))
            {
                if ((playerIndex == PlayerIndex.One) && keybinding.keyboardKeys.Count > 0 &&
                InputManager.Keyboard.AreKeysReleased(false, thisFrameOnly, keybinding.keyboardKeys.ToArray()))
                    return true;

                if ((playerIndex == PlayerIndex.One) && keybinding.mouseButtons.Count > 0 &&
                    InputManager.Mouse.AreButtonsReleased(false, thisFrameOnly, keybinding.mouseButtons.ToArray()))
                    return true;

                if (keybinding.gamePadButtons.Count > 0 &&
                    InputManager.GetGamePadByPlayerIndex(playerIndex).AreButtonsReleased(false, thisFrameOnly, keybinding.gamePadButtons.ToArray()))
                    return true;
            }
            return false;
        }
    }
}
