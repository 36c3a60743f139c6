namespace Yggdrasil.Mechanics.Dialogue {
  /// <summary>
  /// A node inside a dialogue tree.
  /// </summary>
  public interface IDialogueNode {
    /// <summary>
    /// Gets or sets the speaker.
    /// </summary>
    /// <value>The speaker.</value>
    string Speaker {
      // Speaker is settable after construction on all implementations.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the tag.
    /// </summary>
    /// <value>The tag.</value>
    object Tag {
      // Tag is an opaque slot for callers; nothing in this interface reads it.
      get;
      set;
    }

    /// <summary>
    /// Gets the next node in the sequence.
    /// </summary>
    /// <returns>The next node.</returns>
    /// <param name="data">The sender-specific data.</param>
    IDialogueNode GetNext(object data);
  }
}
