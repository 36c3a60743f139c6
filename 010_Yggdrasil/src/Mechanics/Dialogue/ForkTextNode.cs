namespace Yggdrasil.Mechanics.Dialogue {
  /// <summary>
  /// A fork node that emits a specified text.
  /// </summary>
  public sealed class ForkTextNode : ForkNodeBase {
    /// <summary>
    /// Gets or sets the text.
    /// </summary>
    /// <value>The text.</value>
    public string Text {
      get;
      set;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Yggdrasil.Mechanics.Dialogue.ForkTextNode"/> class.
    /// </summary>
    /// <param name="speaker">The text speaker.</param>
    /// <param name="text">The text.</param>
    /// <param name="leftBranch">The left branching node.</param>
    /// <param name="rightBranch">The right branching node.</param>
    public ForkTextNode(string speaker, string text, IDialogueNode leftBranch, IDialogueNode rightBranch) : base(speaker, leftBranch, rightBranch) {
      // Text is stored as given. Both branches go to ForkNodeBase unchanged, and either may be
      // null.
      this.Text = text;
    }
  }
}
