namespace Yggdrasil.UI
{
  using System.Collections.Generic;
  using System.Linq;
  using SolnoLix.Core.Extensions;
  using Lust;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;

  /// <summary>
  /// Gets or sets texture-based drawing information.
  /// </summary>
  public sealed class TextureStyle : IStyle
  {
    /// <summary>
    /// Gets or sets the texture with which all drawing operations will be performed.
    /// </summary>
    public Texture2D StyleTexture { get; set; }

    /// <summary>
    /// Gets or sets the region inside the style texture that drawing is to clipped to.
    /// </summary>
    public Rectangle? StyleTextureRegion { get; set; }

    /// <summary>
    /// Gets or sets the drawing mode with which the Drawer instance will calculate gridded drawing regions.
    /// </summary>
    public TextureStyleDrawingMode StyleDrawingMode { get; set; }

    /// <summary>
    /// Gets or sets the background color with which the background should be drawn.
    /// </summary>
    public Color BackgroundColor { get; set; }

    /// <summary>
    /// Gets or sets the color with which text will be drawn.
    /// </summary>
    public Color TextColor { get; set; }
    
    /// <summary>
    /// Draws the background for the specified control.
    /// </summary>
    /// <param name="renderer">The renderer to use for drawing operations.</param>
    /// <param name="target">The target control for which the background is to be drawn.</param>
    public void DrawBackground(Renderer renderer, Control target)
    {
      // Any mode other than Grid9 or Grid3 falls through to a plain stretched draw over the
      // control's global bounds.
      if (StyleDrawingMode == TextureStyleDrawingMode.Grid9)
        TextureStyleRenderer.DrawGrid9(renderer, target.GlobalBounds, this);
      else if (StyleDrawingMode == TextureStyleDrawingMode.Grid3)
        TextureStyleRenderer.DrawGrid3(renderer, target.GlobalBounds, this);
      else
        TextureStyleRenderer.DrawStretched(renderer, target.GlobalBounds, this);
    }
    
    public void DrawBorder(Renderer renderer, Control target) { }

    /// <summary>
    /// Draws the specified text, or the text of the specified control if it's null.
    /// </summary>
    /// <param name="renderer">The renderer to use for drawing operations.</param>
    /// <param name="target">The target control for which the text is to be drawn.</param>
    /// <param name="overrideText">The text to draw which overrides the control text.</param>
    /// <returns>A string batch containing the drawing information.</returns>
    public StringBatch DrawText(Renderer renderer, Control target, string overrideText = null)
    {
      // The font falls back only one level, to the direct parent. If both are null,
      // TextureStyleRenderer.DrawText draws nothing and returns null.
      return TextureStyleRenderer.DrawText(renderer, target.Font ?? (target.Parent != null ? target.Parent.Font : null), overrideText ?? target.Text, target.GlobalBounds, this, StyleDrawingMode, target.TextFormatFlags, null, target.TextEffects.ToArray());
    }

    /// <summary>
    /// Creates a default PC-style theme which is intended to act as both a demonstration of
    /// the designer system as well as suggest a general scheme for general-purpose GUIs.
    /// </summary>
    /// <param name="texture">The texture with which drawing operations will be performed.</param>
    /// <returns>An array containing the default set of styles per control state.</returns>
    public static KeyValuePair<ControlState, IStyle>[] GetDefaultTheme(Texture2D texture)
    {
      // The texture must hold at least two 15x15 cells side by side, so it must be at least 30x15.
      // Normal uses the cell at (0,0). Every other state uses the cell at (15,0). Disabled differs
      // from Active, Hover and Selected only by its gray tint. With Grid9, a 15 pixel cell gives 7
      // pixel corners around one stretched centre pixel: (15 - 1) / 2 = 7.
      return new KeyValuePair<ControlState, IStyle>[]
      {
        new KeyValuePair<ControlState, IStyle>(ControlState.Disabled, new TextureStyle()
        {
          StyleTexture       = texture,
          StyleTextureRegion = new Rectangle(15, 00, 15, 15),
          BackgroundColor    = Color.Gray,
          StyleDrawingMode   = TextureStyleDrawingMode.Grid9,
          TextColor          = Color.White
        }),
        new KeyValuePair<ControlState, IStyle>(ControlState.Normal, new TextureStyle()
        {
          StyleTexture       = texture,
          StyleTextureRegion = new Rectangle(00, 00, 15, 15),
          BackgroundColor    = Color.White,
          StyleDrawingMode   = TextureStyleDrawingMode.Grid9,
          TextColor          = Color.White
        }),
        new KeyValuePair<ControlState, IStyle>(ControlState.Active, new TextureStyle()
        {
          StyleTexture       = texture,
          StyleTextureRegion = new Rectangle(15, 00, 15, 15),
          BackgroundColor    = Color.White,
          StyleDrawingMode   = TextureStyleDrawingMode.Grid9,
          TextColor          = Color.White
        }),
        new KeyValuePair<ControlState, IStyle>(ControlState.Hover, new TextureStyle()
        {
          StyleTexture       = texture,
          StyleTextureRegion = new Rectangle(15, 00, 15, 15),
          BackgroundColor    = Color.White,
          StyleDrawingMode   = TextureStyleDrawingMode.Grid9,
          TextColor          = Color.White
        }),
        new KeyValuePair<ControlState, IStyle>(ControlState.Selected, new TextureStyle()
        {
          StyleTexture       = texture,
          StyleTextureRegion = new Rectangle(15, 00, 15, 15),
          BackgroundColor    = Color.White,
          StyleDrawingMode   = TextureStyleDrawingMode.Grid9,
          TextColor          = Color.White
        })
      };
    }
  }
}
