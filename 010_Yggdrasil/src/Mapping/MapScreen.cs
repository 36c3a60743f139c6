using System;
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Wrath;
using Yggdrasil.Core;

namespace Yggdrasil.Mapping {
  /// <summary>
  /// A game screen for map display and edting.
  /// </summary>
  /// <typeparam name="TEngine">The 1st type parameter.</typeparam>
  public abstract class MapScreen<TEngine> : TypedGameScreenBase<TEngine> where TEngine : GameEngineBase {
    private int startColumn;
    private int startRow;
    private int endColumn;
    private int endRow;
    /// <summary>
    /// This starts dirty so the first GetCoordinates call computes the range. Update sets it dirty
    /// again every frame.
    /// </summary>
    private bool coordinatesAreDirty = true;

    /// <summary>
    /// Initializes a new instance of the <see cref="Yggdrasil.Mapping.MapScreen`1"/> class.
    /// </summary>
    protected MapScreen() {
    }

    /// <summary>
    /// Gets a value indicating whether this instance is popup.
    /// </summary>
    /// <returns><c>true</c> if this instance is popup; otherwise, <c>false</c>.</returns>
    public override bool IsPopup {
      get {
        return false;
      }
    }

    /// <summary>
    /// Gets the selected map.
    /// </summary>
    public abstract Map SelectedMap {
      get;
    }

    /// <summary>
    /// Gets the selected tile set.
    /// </summary>
    public abstract TileSet SelectedTileSet {
      get;
    }

    /// <summary>
    /// Gets the width of the tiles.
    /// </summary>
    public abstract int TileWidth {
      get;
    }

    /// <summary>
    /// Gets the height of the tiles.
    /// </summary>
    public abstract int TileHeight {
      get;
    }

    /// <summary>
    /// Gets the camera.
    /// </summary>
    public abstract ICamera Camera {
      get;
    }

    public abstract bool FreeMove {
      get;
    }

    /// <summary>
    /// Returns the visible tile range as column, row, width and height, with the end exclusive. The
    /// same call also refreshes the camera bounds.
    /// </summary>
    protected Rectangle GetCoordinates() {
      if(this.coordinatesAreDirty) {
        // Camera position is truncated to whole pixels before dividing. For example, Camera.X 100
        // with 32-pixel tiles gives start column 3.
        this.startColumn = Math.Max(0, (int)this.Camera.X / this.TileWidth);
        this.startRow = Math.Max(0, (int)this.Camera.Y / this.TileHeight);
        // The +1 covers the partly visible tile when the camera is not tile-aligned. For example,
        // an 800-pixel viewport with 32-pixel tiles gives 25 + 1 = 26 columns past the start. The
        // result is clamped to the map width.
        this.endColumn = Math.Min(
          this.startColumn + (int)Math.Ceiling((double)this.GameEngine.GraphicsDevice.Viewport.Width / this.TileWidth) + 1,
          this.SelectedMap.Width);
        this.endRow = Math.Min(
          this.startRow + (int)Math.Ceiling((double)this.GameEngine.GraphicsDevice.Viewport.Height / this.TileHeight) + 1,
          this.SelectedMap.Height);
        Rectangle mapBounds = this.SelectedMap.Bounds;
        // Max bounds subtract the viewport so the camera's top-left stops where the map's right
        // and bottom edges reach the screen edge.
        this.Camera.MinBounds = new Vector3(mapBounds.Left * this.TileWidth, mapBounds.Top * this.TileHeight, 0f);
        this.Camera.MaxBounds = new Vector3(
          mapBounds.Right * this.TileWidth - this.GameEngine.GraphicsDevice.Viewport.Width,
          mapBounds.Bottom * this.TileHeight - this.GameEngine.GraphicsDevice.Viewport.Height, 0f);
      }

      // The cached range is reused until the next Update, so several draws in one frame share one
      // computation.
      this.coordinatesAreDirty = false;

      return new Rectangle(this.startColumn, this.startRow, this.endColumn - this.startColumn, this.endRow - this.startRow);
    }

    /// <summary>
    /// Draws the first pass (used for the configuration-set map only)
    /// </summary>
    protected virtual void DrawFirstPass() {
      Rectangle region = this.GetCoordinates();

      // Right and Bottom are passed as exclusive end column and row.
      this.SelectedMap.Draw(
        this.Renderer,
        this.SelectedTileSet,
        this.TileWidth,
        this.TileHeight,
        region.Left,
        region.Top,
        region.Right,
        region.Bottom,
        -1,
        -1);
    }

    /// <summary>
    /// Draws the second pass (used for the entity set).
    /// </summary>
    protected virtual void DrawSecondPass() {
    }

    /// <summary>
    /// Draws the third pass (generally used for effects drawing).
    /// </summary>
    protected virtual void DrawThirdPass() {
    }

    /// <summary>
    /// Updates the input.
    /// </summary>
    /// <param name="delta">The delta time.</param>
    public override void HandleInput(float delta) {
      if(this.FreeMove) {
        Vector2 movement = Vector2.Zero;

        // Only one source is used per call, in this order: mouse drag, touch, game pad, keyboard.
        // Mouse and touch movement is added to the camera unchanged.
        if(InputManager.Mouse.IsButtonPressed(MouseButton.Left, true))
          movement = InputManager.Mouse.Movement.ToVector2();
        else if(InputManager.TouchPanel.IsPointerPressed(PointerIndex.One))
          movement = InputManager.TouchPanel.GetPointerMovement(PointerIndex.One).ToVector2();
        else if(InputManager.PlayerOneGamePad.GetThumbStickPosition(Buttons.LeftStick) != Vector2.Zero)
          movement = new Vector2(
            InputManager.PlayerOneGamePad.GetThumbStickPosition(Buttons.LeftStick).X * 10,
            -(InputManager.PlayerOneGamePad.GetThumbStickPosition(Buttons.LeftStick).Y * 10));
        else {
          // Keyboard moves 4 tiles per second. For example, 32-pixel tiles at delta 0.016 move
          // about 2 pixels. Opposite keys cancel out.
          if(InputManager.Keyboard.IsKeyPressed(Keys.Left))
            movement.X -= 4 * (this.TileWidth * delta);
          if(InputManager.Keyboard.IsKeyPressed(Keys.Up))
            movement.Y -= 4 * (this.TileHeight * delta);
          if(InputManager.Keyboard.IsKeyPressed(Keys.Right))
            movement.X += 4 * (this.TileWidth * delta);
          if(InputManager.Keyboard.IsKeyPressed(Keys.Down))
            movement.Y += 4 * (this.TileHeight * delta);
        }

        // The camera position is only assigned when there is some movement.
        if(movement != Vector2.Zero)
          this.Camera.Position += movement.ToVector3(0f);
      }

      base.HandleInput(delta);
    }

    public override void Update(float delta, bool isCovered) {
      // Marking the range dirty here makes camera moves and viewport changes take effect on the
      // next draw.
      this.coordinatesAreDirty = true;
      base.Update(delta, isCovered);
    }

    /// <summary>
    /// Draws the three map passes.
    /// </summary>
    public override void Draw() {
      // All three passes share this one Begin/End pair. base.Draw runs after End, outside it.
      this.Renderer.Begin(this.Camera.X, this.Camera.Y);
      this.DrawFirstPass();
      this.DrawSecondPass();
      this.DrawThirdPass();
      this.Renderer.End();
      base.Draw();
    }
  }
}
