/*
 * Keeps an on-screen pointer whose position follows mouse moves and touch pointer moves, which set
 * it absolutely, and gamepad thumbstick events, which nudge it. Every other input callback is
 * ignored. Update picks and advances an animation on the sprite. Draw renders the current frame at
 * X, Y, so Update must run first.
 */
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wrath;

namespace Yggdrasil.UI
{
  public class Cursor : IMouseListener, ITouchListener, IGamePadListener
  {
    public AnimatedSprite Sprite { get; set; }
    public float X { get; private set; }
    public float Y { get; private set; }
    public Color Color { get; set; }
    public bool IsReceivingInput { get { return true; } }
    public bool IsVisible { get; set; }

    private AnimationController animationController = new AnimationController();

    public Cursor()
    {
      Color = Color.White;
      IsVisible = true;
    }

    public void Update(float delta)
    {
      // When no animation is chosen yet, the sprite's "default" animation is used, so Sprite must
      // be set before the first Update.
      if (animationController.CurrentAnimation == null)
        animationController.CurrentAnimation = Sprite["default"];

      animationController.Update(delta);
    }

    public void Draw(Renderer renderer)
    {
      AnimationFrame frame = animationController.CurrentFrame;

      // Before Update has chosen an animation the frame is null and nothing is drawn.
      if (frame != null)
        renderer.DrawTexture(frame.Texture, new Vector2(X, Y), frame.TextureRegion,
          Color, 0.0f, frame.Offset, 1.0f, SpriteEffects.None, 0.0f);
    }

    public void SetAnimation(string animationName)
    {
      // Unknown names are ignored and the current animation keeps playing.
      if (Sprite.HasAnimation(animationName))
        animationController.CurrentAnimation = Sprite[animationName];
    }

    #region IMouseListener Members

    public void OnMouseButtonDown(MouseEventArgs args)
    {
    }

    public void OnMouseButtonUp(MouseEventArgs args)
    {
    }

    public void OnMouseMove(MouseEventArgs args)
    {
      X = args.Position.X;
      Y = args.Position.Y;
    }

    public void OnMouseScrollWheel(MouseEventArgs args)
    {
    }

    #endregion
    #region ITouchListener member

    public void OnPointerDown(PointerEventArgs args)
    {
    }

    public void OnPointerMove(PointerEventArgs args)
    {
      X = args.Position.X;
      Y = args.Position.Y;
    }

    public void OnPointerUp(PointerEventArgs args)
    {
    }

    #endregion
    #region IGamePadListener members

    public void OnButtonPressed(GamePadEventArgs args)
    {
    }

    public void OnButtonReleased(GamePadEventArgs args)
    {
    }

    public void OnThumbStickMoved(GamePadEventArgs args)
    {
      // Each event adds the stick deflection to the position. Y is subtracted so pushing the stick
      // up lowers Y.
      X += args.ThumbStickPosition.X;
      Y -= args.ThumbStickPosition.Y;
    }

    public void OnTriggerMoved(GamePadEventArgs args)
    {
    }

    #endregion
  }
}
