using System;

namespace Wrath
{
    /// <summary>
    /// Qualifies the format of text input.
    /// </summary>
    [Flags]
    public enum TextInputModes : int
    {
        /// <summary>
        /// Input includes letters.
        /// </summary>
        Characters = 1,
        /// <summary>
        /// Input includes numbers.
        /// </summary>
        Numbers = 2,
        /// <summary>
        /// Input includes punctuations.
        /// </summary>
        Punctuation = 4,
        /// <summary>
        /// Input includes symbols (like &amp;, ~, ?)
        /// </summary>
        Symbols = 8,
        /// <summary>
        /// Input includes spaces and tabs.
        /// </summary>
        WhiteSpace = 16,

        /// <summary>
        /// Input includes all of the above.
        /// </summary>
        All = 31
    }
}
