namespace Scribe
{
    /// <summary>
    /// Describes the origin of an event or error and the location of that occurance.
    /// </summary>
    public struct DebugState
    {
        /// <summary>
        /// Empty chunk name, line zero and empty text, so IsBlank is true and ToString returns an
        /// empty string.
        /// </summary>
        public static readonly DebugState Blank = new DebugState(string.Empty, 0, string.Empty);

        /// <summary>
        /// Gets a <see cref="System.Boolean">System.Boolean</see> describing whether this value is in a default state.
        /// </summary>
        public bool IsBlank
        {
            get
            {
                // Null or whitespace strings count as blank too, so default(DebugState) with null
                // fields is also blank.
                return string.IsNullOrWhiteSpace(this.ChunkName)
                    && this.LineNumber == 0
                    && string.IsNullOrWhiteSpace(this.LineText);
            }
        }

        public string ChunkName;
        public int LineNumber;
        public string LineText;

        public DebugState(string chunkName, int lineNumber, string lineText)
        {
            this.ChunkName = chunkName;
            this.LineNumber = lineNumber;
            this.LineText = lineText;
        }

        /// <summary>
        /// Returns a string representation of this value, presenting the ChunkName and LineNumber in the syntax:
        /// "ChunkName(LineNumber)"
        /// </summary>
        public override string ToString()
        {
            if (this.IsBlank) return string.Empty;
            return string.Format("{0}({1})", this.ChunkName, this.LineNumber);
        }

        /// <summary>
        /// Merges the state values during the following syntax:
        /// "ChunkName(LineNumber): Message"
        /// </summary>
        public string DebugMessage(string message, params object[] values)
        {
            // Blank states get no location prefix. The message is still passed to string.Format,
            // so literal braces in it must be doubled.
            if (this.IsBlank) return string.Format(message, values);
            return string.Format("{1}{0}",
                string.Format(message, values),
                this.IsBlank ? string.Empty : this.ToString() + ": "
            );
        }
    }
}
