using System.Collections.Generic;
using Yggdrasil.Utilities;

namespace Yggdrasil.Mechanics.Dialogue {
  /// <summary>
  /// A dialogue node that emits a specified text.
  /// </summary>
  public sealed class BranchingTextNode : BranchingNode {
    /// <summary>
    /// Gets or sets the text.
    /// </summary>
    /// <value>The text.</value>
    public string Text {
      get;
      set;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Yggdrasil.Mechanics.Dialogue.BranchingTextNode"/> class.
    /// </summary>
    /// <param name="speaker">The text speaker.</param>
    /// <param name="text">The text.</param>
    /// <param name="branchNodes">The branching nodes.</param>
    public BranchingTextNode(string speaker, string text, params KeyValuePair<string, IDialogueNode>[] branchNodes) : base(speaker, branchNodes) {
      // Text is stored as given, with no null check. With no branch pairs, base receives an empty
      // array.
      this.Text = text;
    }
  }
}
