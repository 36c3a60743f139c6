namespace Yggdrasil.UI
{
  using System;
  using Lust;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;

  /// <summary>
  /// Represents a control intended to display a texture;
  /// </summary>
  public sealed class TextureBox : Control
  {
    /// <summary>
    /// Initializes a new instance of the TextureBox class.
    /// </summary>
    public TextureBox() { }

    /// <summary>
    /// Gets or sets the callback that is fired when the SelectedTexture property changes.
    /// </summary>
    public Action<Control> TextureChanged { get; set; }
    
    /// <summary>
    /// Gets or sets the callback that is fired when the TextureRegion property changes.
    /// </summary>
    public Action<Control> TextureRegionChanged { get; set; }

    /// <summary>
    /// Gets or sets the callback that is fired when the DrawMode property changes.
    /// </summary>
    public Action<Control> DrawModeChanged { get; set; }

    /// <summary>
    /// The texture with which drawing operations are performed.
    /// </summary>
    private Texture2D texture       = null;
    
    /// <summary>
    /// The region inside the texture that is to be drawn.
    /// </summary>
    private Rectangle textureRegion = Rectangle.Empty;

    /// <summary>
    /// The drawing modew that should be used when drawing the texture.
    /// </summary>
    private TextureBoxDrawMode drawMode = TextureBoxDrawMode.Normal;

    /// <summary>
    /// Gets or sets the texture with which drawing operations are pperformed.
    /// </summary>
    public Texture2D SelectedTexture
    {
      get
      {
        return texture;
      }
      set
      {
        // Unlike TextureRegion and DrawMode, this raises TextureChanged on every set, even to the
        // same texture.
        texture = value;
        OnTextureChanged();
      }
    }

    /// <summary>
    /// Gets or sets the source region inside the texture to draw.
    /// </summary>
    public Rectangle TextureRegion
    {
      get
      {
        return textureRegion;
      }
      set
      {
        // The callback runs only for a real change.
        if (textureRegion != value)
        {
          textureRegion = value;
          OnTextureRegionChanged();
        }
      }
    }

    /// <summary>
    /// Gets or sets the draw mode for the selected texture.
    /// </summary>
    public TextureBoxDrawMode DrawMode
    {
      get
      {
        return drawMode;
      }
      set
      {
        if (drawMode != value)
        {
          drawMode = value;
          OnDrawModeChanged();
        } 
      }
    }

    /// <summary>
    /// Handles the case when the texture has changed.
    /// </summary>
    private void OnTextureChanged()
    {
      if (TextureChanged != null)
        TextureChanged(this);
    }

    /// <summary>
    /// Handles the case when the texture region has changed.
    /// </summary>
    private void OnTextureRegionChanged()
    {
      if (TextureRegionChanged != null)
        TextureRegionChanged(this);
    }

    /// <summary>
    /// Handles the case when the draw mode of this control has changed.
    /// </summary>
    private void OnDrawModeChanged()
    {
      if (DrawModeChanged != null)
        DrawModeChanged(this);
    }

    /// <summary>
    /// Draws the background of the texture box, including the selected texture.
    /// </summary>
    /// <param name="renderer">The renderer with which the drawing operation will be performed.</param>
    protected override void OnDrawBackground(Renderer renderer)
    {
      // The background is drawn first so the texture sits on top.
      base.OnDrawBackground(renderer);

      // In every mode an empty TextureRegion means the whole texture.
      if (SelectedTexture != null)
      {
        // Only these four modes draw. Any other value leaves just the background.
        switch (DrawMode)
        {
          // Draws at the source's own size from the top-left corner, and the control's size is not
          // used.
          case TextureBoxDrawMode.Normal:
            {
              var bounds = GlobalBounds;
              renderer.DrawTexture(
                texture:  SelectedTexture, 
                destination: new Vector2(bounds.X, bounds.Y), 
                sourceRectangle: TextureRegion.IsEmpty ? null : (Rectangle?)TextureRegion, //Only provide the regeion if it wasn't empty.
                color:    Color.White
              );
            }
            break;
          case TextureBoxDrawMode.Zoom:
            {
              float zoom   = 0;
              int zoomedW  = 0;
              int zoomedH  = 0;

              if (TextureRegion.IsEmpty)
              {
                // A uniform scale that fits both sides and keeps the aspect ratio. A 100x50
                // control and a 200x200 source give zoom min(0.5, 0.25) = 0.25, so a 50x50 image
                // is drawn at offset (25, 0).
                zoom = Math.Min((float)Width / (float)SelectedTexture.Width, (float)Height / (float)SelectedTexture.Height);

                zoomedW = (int)(SelectedTexture.Width * zoom);
                zoomedH = (int)(SelectedTexture.Height * zoom);
              }
              else
              {
                zoom = Math.Min((float)Width / (float)TextureRegion.Width, (float)Height / (float)TextureRegion.Height);

                zoomedW = (int)(TextureRegion.Width * zoom);
                zoomedH = (int)(TextureRegion.Height * zoom);
              }

              int centerX = (Width - zoomedW) / 2;
              int centerY = (Height - zoomedH) / 2;
              var bounds = GlobalBounds;

              renderer.DrawTexture(
                texture: SelectedTexture,
                destinationRectangle: new Rectangle(bounds.X + centerX, bounds.Y + centerY, zoomedW, zoomedH),
                sourceRectangle: TextureRegion.IsEmpty ? null : (Rectangle?)TextureRegion, //Only provide the regeion if it wasn't empty.
                color:   Color.White
              );
            }
            break;
          case TextureBoxDrawMode.Scale:
            {
              int width  = 0;
              int height = 0;

              if (TextureRegion.IsEmpty)
              {
                // Source size times control/source reduces to the control size, so the image
                // stretches to fill it without keeping its aspect ratio. Float rounding can leave
                // it one pixel short.
                width  = (int)((float)SelectedTexture.Width * ((float)Width / (float)SelectedTexture.Width));
                height = (int)((float)SelectedTexture.Height * ((float)Height / (float)SelectedTexture.Height));
              }
              else
              {
                width  = (int)((float)TextureRegion.Width * ((float)Width / (float)TextureRegion.Width));
                height = (int)((float)TextureRegion.Height * ((float)Height / (float)TextureRegion.Height));
              }

              var bounds = GlobalBounds;
              renderer.DrawTexture(
                texture: SelectedTexture,
                destinationRectangle: new Rectangle(bounds.X, bounds.Y, width, height),
                sourceRectangle: TextureRegion.IsEmpty ? null : (Rectangle?)TextureRegion, //Only provide the regeion if it wasn't empty.
                color:   Color.White
              );
            }
            break;
          case TextureBoxDrawMode.Center:
            {
              int width  = TextureRegion.IsEmpty ? SelectedTexture.Width : TextureRegion.Width;
              int height = TextureRegion.IsEmpty ? SelectedTexture.Height : TextureRegion.Height;
              // The source is drawn at native size, centered. A 40-wide source in a 100-wide
              // control sits at 30, and a 120-wide one at -10, overhanging equally on both sides.
              int centerX = (Width - width) / 2;
              int centerY = (Height - height) / 2;
              var bounds = GlobalBounds;

              renderer.DrawTexture(
                texture: SelectedTexture,
                destinationRectangle: new Rectangle(bounds.X + centerX, bounds.Y + centerY, width, height),
                sourceRectangle: TextureRegion.IsEmpty ? null : (Rectangle?)TextureRegion, //Only provide the regeion if it wasn't empty.
                color:   Color.White
              );
            }
            break;
        }
      }
    } 
  }
}
