/*
 * Keeps an editable line of text with a caret and selection: SelectionStart is the caret or the
 * start of the selection, and SelectionLength counts the selected characters after it.
 * HandleCharacter filters typed characters through IsValid against Mode and replaces the selection
 * with them. HandleKey handles Delete, the arrows, Home and End, and extends the selection instead
 * when Shift is held. Assigning Text repositions the caret through ChangeText, while the editing
 * methods write the field directly and update the caret themselves.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace Wrath
{
    public sealed class TextInput
    {
        /// <summary>
        /// The current text within the input.
        /// </summary>
        public string Text
        {
            get { return text; }
            // Assignments go through ChangeText so the caret is moved or reset along with the
            // text.
            set { ChangeText(value); }
        }

        /// <summary>
        /// The text that is selected at the moment.
        /// </summary>
        public string SelectedText
        {
            get
            {
                // An empty selection or empty text yields an empty string without calling
                // Substring.
                if (SelectionLength == 0 || Text.Length == 0)
                    return string.Empty;

                return Text.Substring(SelectionStart, SelectionLength);
            }
            set
            {
                // Replaces the selection with the value, or inserts at the caret when nothing is
                // selected; for example "hello" with start 1 and length 3, given "X", becomes
                // "hXo" with the caret at 2 and no selection.
                string text = SelectionLength > 0 ? Text.Remove(SelectionStart, SelectionLength) : Text;
                text = text.Insert(SelectionStart, value);
                SelectionStart += value.Length;
                SelectionLength = 0;
                this.text = text;
            }
        }

        /// <summary>
        /// The position of which the section begins.
        /// </summary>
        public int SelectionStart { get; set; }

        /// <summary>
        /// The length of the section.
        /// </summary>
        public int SelectionLength { get; set; }

        /// <summary>
        /// The types of text that can be inputted within this text input.
        /// </summary>
        public TextInputModes Mode { get; set; }

        public TextInput()
        {
            this.Mode = TextInputModes.All;
        }

        /// <summary>
        /// All of the text currently within the input.
        /// </summary>
        private string text = string.Empty;

        /// <summary>
        /// Changes the text of the text input.
        /// </summary>
        /// <param name="newText"></param>
        private void ChangeText(string newText)
        {
            // The selection is kept when the new text is blank, or when non-blank text grows; so
            // "ab" to "abc" leaves the caret alone, while "abc" to "ab" or "" to "a" puts the
            // caret at the end of the new text.
            bool keepSelection = string.IsNullOrWhiteSpace(newText) || !string.IsNullOrWhiteSpace(Text) && Text.Length < newText.Length;
            if (!keepSelection)
            {
                SelectionStart = newText.Length;
                SelectionLength = 0;
            }
            else if (string.IsNullOrWhiteSpace(newText))
            {
                // Blank new text sends the caret back to the start.
                SelectionStart = 0;
                SelectionLength = 0;
            }

            this.text = newText;
        }

        /// <summary>
        /// Handles a given character.
        /// </summary>
        /// <param name="character"></param>
        public void HandleCharacter(char character)
        {
            // Backspace is a control character, so it fails IsValid and falls through to the next
            // branch.
            if (IsValid(character, Mode))
                SelectedText = character.ToString();
            else if (character == 8) // back
            {
                if (SelectionLength > 0)
                {
                    this.text = Text.Remove(SelectionStart, SelectionLength);
                    SelectionLength = 0;
                }
                else
                {
                    // Backspace does nothing when no character lies before the caret.
                    if (SelectionStart == 0 || Text.Length == 0)
                        return;

                    this.text = text.Remove(SelectionStart - 1, 1);
                    SelectionStart -= 1;
                }
            }
        }

        /// <summary>
        /// Handles a given key press.
        /// </summary>
        /// <param name="key"></param>
        public void HandleKey(Keys key)
        {
            if (key == Keys.Delete) // Delete
            {
                if (SelectionLength > 0)
                {
                    this.text = Text.Remove(SelectionStart, SelectionLength);
                    SelectionLength = 0;
                }
                else
                {
                    // With the caret at the end there is nothing to delete; otherwise Delete
                    // removes the character after the caret without moving it.
                    if (SelectionStart == text.Length)
                        return;

                    this.text = text.Remove(SelectionStart, 1);
                }
            }
            else if (InputManager.Keyboard.AreKeysPressed(false, false, Keys.LeftShift, Keys.RightShift))
            {
                if (key == Keys.Left && SelectionStart > 0)
                {
                    SelectionStart -= 1;
                    SelectionLength += 1;
                }
                else if (key == Keys.Right && SelectionStart < text.Length)
                {
                    // Shift+Right keeps SelectionStart fixed and grows the selection's end,
                    // stopping at the end of the text.
                    if (SelectionStart + SelectionLength < text.Length)
                        SelectionLength += 1;
                }
                else if (key == Keys.Home)
                {
                    // Extends the selection back to the start of the text; start 3 with length 2
                    // becomes start 0 with length 5.
                    int selectionStart = SelectionStart;
                    SelectionStart = 0;
                    SelectionLength += selectionStart;
                }
                else if (key == Keys.End)
                {
                    // The start jumps to the selection's end and the length covers the rest; in
                    // "hello", start 1 with length 2 becomes start 3 with length 2.
                    SelectionStart += SelectionLength;
                    SelectionLength = text.Length - SelectionStart;
                }
            }
            else
            {
                if (key == Keys.Left)
                {
                    // Plain arrows move the caret one step, clamped to the text bounds, and drop
                    // any selection.
                    SelectionStart = Math.Max(0, SelectionStart - 1);
                    SelectionLength = 0;
                }
                else if (key == Keys.Right)
                {
                    SelectionStart = Math.Min(Text.Length, SelectionStart + 1);
                    SelectionLength = 0;
                }
                else if (key == Keys.Home)
                {
                    SelectionStart = 0;
                    SelectionLength = 0;
                }
                else if (key == Keys.End)
                {
                    SelectionStart = text.Length;
                    SelectionLength = 0;
                }
            }
        }

        /// <summary>
        /// Checks if a given character is valid, and can be inputted into the text input.
        /// </summary>
        /// <param name="character"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static bool IsValid(char character, TextInputModes mode)
        {
            // These control characters are rejected before any mode is checked.
            if (character == '\0' || character == '\r' || character == '\t' || character == '\n')
                return false;

            // A character passes if any category enabled in Mode matches it.
            return (mode.HasFlag(TextInputModes.Characters) && char.IsLetter(character)) ||
                (mode.HasFlag(TextInputModes.Numbers) && char.IsDigit(character)) ||
                (mode.HasFlag(TextInputModes.Punctuation) && char.IsPunctuation(character)) ||
                (mode.HasFlag(TextInputModes.Symbols) && char.IsSymbol(character)) ||
                (mode.HasFlag(TextInputModes.WhiteSpace) && (character == '\t' || character == ' '));
        }
    }
}
