using System;

namespace Yggdrasil.Mechanics.Dialogue
{
    /// <summary>
    /// Defines a general-purpose dialogue node.
    /// </summary>
    public abstract class DialogueNodeBase : IDialogueNode
    {
        /// <summary>
        /// Gets or sets the speaker of the node.
        /// </summary>
        public String Speaker { get; set; }

        /// <summary>
        /// Gets or sets the game-object specific data that can be
        /// used to keep track of game state in the node.
        /// </summary>
        public Object Tag { get; set; }

        /// <summary>
        /// Initializes the dialogue node.
        /// </summary>
        /// <param name="speaker">The speaker of the dialogue.</param>
        protected DialogueNodeBase(String speaker)
        {
            // The speaker is stored exactly as passed, with no check for null or empty text.
            // GetNext is left to subclasses.
            this.Speaker = speaker;
        }

        /// <summary>
        /// When implemented in a derived class, returns the next node
        /// of the sequence.
        /// </summary>
        /// <param name="data">Any game-object specific data that can be
        /// used to help determine the <see cref="IDialogueNode" /> to return.</param>
        /// <returns>The next dialogue node of the sequence.</returns>
        public abstract IDialogueNode GetNext(Object data);
    }
}
