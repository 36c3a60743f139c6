using System;

namespace Yggdrasil.Mechanics.Dialogue
{
    /// <summary>
    /// Defines a single node of text in a line of dialogue.
    /// </summary>
    public sealed class TextNode
        : SimpleDialogueNodeBase
    {
        /// <summary>
        /// Gets or sets the text within the node.
        /// </summary>
        public String Text { get; set; }

        /// <summary>
        /// Initializes the text node.
        /// </summary>
        /// <param name="speaker">The speaker of the node.</param>
        /// <param name="text">The text of the node.</param>
        /// <param name="nextNode">The node that comes next in the sequence</param>
        public TextNode(String speaker, String text, IDialogueNode nextNode)
            : base(speaker, nextNode)
        {
            // Text is stored unchanged. Linking to the next node is handled entirely by the base
            // class.
            this.Text = text;
        }
    }
}
