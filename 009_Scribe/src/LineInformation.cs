namespace Scribe
{
    public sealed class LineInformation
    {
        /// <summary>
        /// Gets or sets the type of this line.
        /// </summary>
        public LineType LineType { get; set; }

        /// <summary>
        /// Gets or sets the scope ID of this line.
        /// </summary>
        public int ScopeId { get; set; }

        /// <summary>
        /// Gets or sets the line number of this line (1-based).
        /// </summary>
        public int LineNumber { get; set; }

        /// <summary>
        /// Gets or sets the text of this line.
        /// </summary>
        public string Text { get; set; }

        public ExpressionTreeNode TreeNode { get; set; }

        public LineInformation(LineType lineType, int scopeId, int lineNumber, string script,
            ExpressionTreeNode treeNode = null)
        {
            this.LineType = lineType;
            this.ScopeId = scopeId;
            this.LineNumber = lineNumber;
            this.Text = script;
            this.TreeNode = treeNode;
        }

        /// <summary>
        /// Whitespace-only lines become Empty with scope 0.
        /// </summary>
        public static LineInformation Parse(int lineNumber, string input)
        {
            // Empty line
            if (string.IsNullOrWhiteSpace(input)) return new LineInformation(LineType.Empty, 0, lineNumber, input);
            // Scope ID
            int scopeIdValue = 0;
            // Scope is the count of leading tab characters only; spaces do not count. For example,
            // "\t\tx = 1" gives scope 2.
            for (int i = 0; i < input.Length; i++)
            {
                if (input[i] != '\t') break;
                scopeIdValue++;
            }
            // Trimming lets indented "//" lines count as comments. Text is stored untrimmed.
            return new LineInformation(input.Trim().StartsWith("//") ? LineType.Comment : LineType.Expression,
                scopeIdValue, lineNumber, input);
        }
    }
}
