/*
 * A clickable control that plays its optional click sound before running the base click handling,
 * which still runs when ClickSound is null.
 */
namespace Yggdrasil.UI
{
    using Wrath;

    using Lust;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using Pride;

    public sealed class Button : ClickableControl
    {
        public SoundEffect ClickSound { get; set; }

        #region Constructors and Finalizer

        public Button()
            : base()
        {
        }

        #endregion

        protected override void OnClick(MouseButton button, Point position)
        {
            if (ClickSound != null)
                ClickSound.Play();

            base.OnClick(button, position);
        }
    }
}
