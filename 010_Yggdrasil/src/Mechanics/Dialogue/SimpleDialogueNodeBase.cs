using System;

namespace Yggdrasil.Mechanics.Dialogue
{
    /// <summary>
    /// Defines a dialogue node type with no branching.
    /// </summary>
    public abstract class SimpleDialogueNodeBase : DialogueNodeBase
    {
        /// <summary>
        /// Gets or sets the next node of the dialogue sequence.
        /// </summary>
        public IDialogueNode NextNode { get; protected set; }

        /// <summary>
        /// Initializes the dialogue node.
        /// </summary>
        /// <param name="speaker">The speaker of the dialogue.</param>
        /// <param name="nextNode">The node that comes next in the sequence.</param>
        protected SimpleDialogueNodeBase(String speaker, IDialogueNode nextNode)
            : base(speaker)
        {
            // nextNode is stored as given. A null value here makes GetNext return null, because no
            // other value is ever substituted.
            this.NextNode = nextNode;
        }

        /// <summary>
        /// Returns the next node of the sequence.
        /// </summary>
        /// <param name="data">Any game-object specific data that can be
        /// used to help determine the <see cref="IDialogueNode" /> to return.</param>
        /// <returns>The next dialogue node of the sequence.</returns>
        public override IDialogueNode GetNext(Object data)
        {
            // The data argument is ignored. This node always returns the same successor, whatever
            // is passed.
            return NextNode;
        }
    }
}
