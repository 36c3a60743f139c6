using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Yggdrasil.UI {
  /// <summary>
  /// Describes the rendering aspects of a control.
  /// </summary>
  public interface IStyle {
    /// <summary>
    /// Gets or sets the color of the background.
    /// </summary>
    /// <value>The color of the background.</value>
    Color BackgroundColor {
      // TextBox picks one IStyle per ControlState from its Styles map, so each state can have its
      // own colors.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the color of the text.
    /// </summary>
    /// <value>The color of the text.</value>
    Color TextColor {
      // TextBox inverts the RGB of this color to draw its caret and selection.
      get;
      set;
    }

    /// <summary>
    /// Called to draw the background.
    /// </summary>
    /// <param name="renderer">The renderer.</param>
    /// <param name="target">The target control.</param>
    void DrawBackground(Renderer renderer, Control target);

    /// <summary>
    /// Called to draw the border.
    /// </summary>
    /// <param name="renderer">The renderer.</param>
    /// <param name="target">The target.</param>
    void DrawBorder(Renderer renderer, Control target);

    /// <summary>
    /// Called to draw the text.
    /// </summary>
    /// <returns>The text batch.</returns>
    /// <param name="renderer">The renderer.</param>
    /// <param name="target">The target.</param>
    /// <param name="overrideText">The override text.</param>
    StringBatch DrawText(Renderer renderer, Control target, string overrideText = null);
  }
}
