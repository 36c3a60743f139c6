using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;
using Yggdrasil.Core;

namespace Yggdrasil.UI
{
    /// <summary>
    /// Represents a label with an icon.
    /// </summary>
    public sealed class ActionLabel : Control
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the texture for the control.
        /// </summary>
        public Texture2D ActionTexture
        {
            get { return textureBox.SelectedTexture; }
            set { textureBox.SelectedTexture = value; }
        }

        /// <summary>
        /// Gets or sets the texture region for the control.
        /// </summary>
        public Microsoft.Xna.Framework.Rectangle ActionTextureRegion
        {
            get { return textureBox.TextureRegion; }
            set { textureBox.TextureRegion = value; }
        }

        /// <summary>
        /// Gets or sets the icon size of the control.
        /// </summary>
        public int? IconSize
        {
            // Null lets Refresh size the icon from the text; a value fixes the icon's side length.
            get { return iconSize; }
            set { iconSize = value; }
        }

        /// <summary>
        /// Gets or sets whether to force the text to be on the right side.
        /// </summary>
        public bool TextIsOnRight
        {
            get { return textIsOnRight; }
            set { textIsOnRight = value; }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Creates a new action label.
        /// </summary>
        public ActionLabel()
        {
            // create action icon
            InternalControls.Add( textureBox = new TextureBox()
            {
                Position = new Point( 0, 0 ),
                Size = new Point( 32, 32 ),
                DrawMode = TextureBoxDrawMode.Zoom,
                Parent = this
            } );
            // The icon is 32x32 at the origin and the label starts at x 35, leaving the same 3
            // pixel gap that Refresh keeps.
            FlatStyle.ApplyStyles( textureBox, FlatStyle.ClearTheme );

            // create label
            InternalControls.Add( actionLabel = new Label()
            {
                Position = new Point( 35, 0 ),
                Size = new Point( 100, 32 ),
                Parent = this,
                AutoSize = false,
                TextFormatFlags = TextFormatFlags.HorizontalCenter,
                TextPadding = new Padding( 5, 0, 5, 0 )
            } );
            FlatStyle.ApplyStyles( actionLabel, FlatStyle.ClearTheme );
        }

        #endregion

        #region Fields

        private TextureBox textureBox = null;
        private Label actionLabel = null;
        private int? iconSize = null;
        private bool textIsOnRight = false;

        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when the text value of the control is changed.
        /// </summary>
        protected override void OnTextChanged()
        {
            // Every text change forces the text back to the right, so set TextIsOnRight to false
            // only after setting Text.
            base.OnTextChanged();

            actionLabel.Text = Text;

            TextIsOnRight = true;
        }

        /// <summary>
        /// Called when the control should draw its background.
        /// </summary>
        /// <param name="renderer">The reference of the renderer to use to draw the background.</param>
        protected override void OnDrawBackground( Renderer renderer )
        {
        }

        /// <summary>
        /// Called when the control should draw its text.
        /// </summary>
        /// <param name="renderer">The reference of the renderer to use to draw the text.</param>
        protected override void OnDrawText( Renderer renderer, string overrideText = null )
        {
        }

        #endregion

        #region Update and Refresh

        public override void Update( float delta )
        {
            // Copies this control's current styles onto the inner label every frame, so restyling
            // the ActionLabel reaches its text.
            FlatStyle.ApplyStyles( actionLabel, Styles.ToArray() );

            base.Update( delta );
        }
        /// <summary>
        /// Refresh the size and positioning of the control.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            // Font falls back through the parents; when none is found, size and layout stay as
            // they were.
            if( actionLabel.Font != null )
            {
                Vector2 stringSize = actionLabel.Font.MeasureString( actionLabel.Text );
                stringSize.X += actionLabel.TextPadding.Horizontal;
                stringSize.Y += actionLabel.TextPadding.Vertical;

                // The icon is square: IconSize, or else the smaller side of the padded text. For
                // example, text of 60x20 with padding 5,0,5,0 gives 70x20, a 20x20 icon and an
                // overall size of 20 + 3 + 70 = 93 by 20.
                int iconDim = iconSize ?? ( int )System.Math.Min( stringSize.X, stringSize.Y );
                textureBox.Size = new Point( iconDim, iconDim );
                actionLabel.Size = new Point( ( int )stringSize.X, ( int )stringSize.Y );
                // Height follows the icon alone. It must be set before CenterVertically, which
                // centres the label within this control's Height.
                Size = new Point( textureBox.Width + 3 + actionLabel.Width, textureBox.Height );

               if( TextIsOnRight )
                {
                    textureBox.Position = new Point( 0, 0 );
                    actionLabel.Position = new Point( textureBox.Width + 3, 0 );
                    // The label's Parent is this control, so centring uses the Size set above.
                    actionLabel.CenterVertically();
                }
                else
                {                    
                    actionLabel.Position = new Point( 0, 0 );
                    textureBox.Position = new Point( actionLabel.Width + 3, 0 );
                    actionLabel.CenterVertically();
                }
            }
        }

        #endregion
    }
}
