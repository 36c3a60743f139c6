/*
 * Tracks a position in a dialogue graph, starting at a root node and advancing through each node's
 * GetNext, which picks the successor from data supplied by the caller.
 */
namespace Yggdrasil.Mechanics.Dialogue
{
    using System;

    public sealed class DialogueMarker
    {
        private IDialogueNode root = null;

        public IDialogueNode Current { get; private set; }

        public DialogueMarker(IDialogueNode root)
        {
            this.root = root;
            Current = root;
        }

        public void Reset()
        {
            Current = root;
        }

        public Boolean MoveNext(Object data)
        {
            // After a false return Current is null, so Reset must run before the next MoveNext or
            // HasNext.
            Current = Current.GetNext(data);
            return Current != null;
        }

        public Boolean HasNext(Object data)
        {
            return Current.GetNext(data) != null;
        }
    }
}
