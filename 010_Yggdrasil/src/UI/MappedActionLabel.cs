using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lust;

namespace Yggdrasil.UI
{
    /// <summary>
    /// Defines a label that can have multiple actions mapped to it.
    /// </summary>
    /// <typeparam name="TKey">The type of enum that the actions are keyed with.</typeparam>
    public sealed class MappedActionLabel<TKey>
        : Control
    {
        /// <summary>
        /// Defines a structure that describes how the texture that represents
        /// the action should look when mapped to the action label.
        /// </summary>
        public sealed class ActionMapEntry
        {
            /// <summary>
            /// The texture that represents the action.
            /// </summary>
            public Texture2D ActionTexture;

            /// <summary>
            /// The region of the texture that represents the action.
            /// </summary>
            public Rectangle ActionTextureRegion;

            public ActionMapEntry()
            {

            }

            public ActionMapEntry(Texture2D actionTexture, Rectangle actionTextureRegion)
            {
                ActionTexture = actionTexture;
                ActionTextureRegion = actionTextureRegion;
            }
        }

        /// <summary>
        /// The <see cref="TextureBox"/> used for the action icon.
        /// </summary>
        private TextureBox textureBox = null;

        /// <summary>
        /// The label that displays the action text.
        /// </summary>
        private Label actionLabel = null;

        /// <summary>
        /// The size of the action icon.  If null, then the icon is the same size as the height of the control.
        /// </summary>
        private int? iconSize = null;

        /// <summary>
        /// The current action key that is mapped.
        /// </summary>
        private TKey currentMap = default(TKey);

        /// <summary>
        /// Gets or sets the texture that represents the action.
        /// </summary>
        public Texture2D ActionTexture
        {
            get { return textureBox.SelectedTexture; }
            set { textureBox.SelectedTexture = value; }
        }

        /// <summary>
        /// Gets or sets the region of the texture that represents the action.
        /// </summary>
        public Rectangle ActionTextureRegion
        {
            get { return textureBox.TextureRegion; }
            set { textureBox.TextureRegion = value; }
        }

        /// <summary>
        /// Gets or sets the size of the icon.  If null, the icon's size is equal to the height of the control.
        /// </summary>
        public int? IconSize
        {
            get { return iconSize; }
            set { iconSize = value; }
        }

        /// <summary>
        /// Gets or sets whether the text is on the right side or left side of the icon.
        /// </summary>
        public bool TextIsOnRight
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the action that is mapped to the texture.
        /// </summary>
        public TKey CurrentMapping
        {
            get { return currentMap; }
            set
            {
                // The constructor assigns an empty dictionary, so this throws only if ActionMaps
                // has since been set to null.
                if (ActionMaps == null)
                    throw new InvalidOperationException("You cannot change the mapping without setting the ActionMaps first.");

                currentMap = value;
                // currentMap is updated before the lookup. For a key that is not in the
                // dictionary, the indexer throws, leaving the new key stored but the texture and
                // region unchanged.
                ActionMapEntry entry = ActionMaps[currentMap];
                ActionTexture = entry.ActionTexture;
                ActionTextureRegion = entry.ActionTextureRegion;
            }
        }

        /// <summary>
        /// Gets or sets the mapping from the action.
        /// </summary>
        public Dictionary<TKey, ActionMapEntry> ActionMaps
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MappedActionLabel{TKey}" /> class.
        /// </summary>
        public MappedActionLabel()
        {
            // The initial layout is a 32x32 icon with the label at x = 35, which is 32 plus a
            // 3-pixel gap. Refresh replaces these sizes once the label has a font.
            ActionMaps = new Dictionary<TKey, ActionMapEntry>();

            // Create the texture box
            InternalControls.Add(textureBox = new TextureBox() { Position = new Point(0, 0), Size = new Point(32, 32), DrawMode = TextureBoxDrawMode.Zoom, Parent = this });
            // Both inner controls start with the clear theme. Update later copies this control's
            // styles onto the label only, so the texture box keeps the clear theme.
            FlatStyle.ApplyStyles(textureBox, FlatStyle.ClearTheme);

            // Create the label
            InternalControls.Add(actionLabel = new Label() { Position = new Point(35, 0), Size = new Point(100, 32), Parent = this, AutoSize = false, TextFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter, TextPadding = new Padding(5, 0, 5, 0) });
            FlatStyle.ApplyStyles(actionLabel, FlatStyle.ClearTheme);
        }

        /// <summary>
        /// Called when the text of the control changes and sets the text of the label.
        /// </summary>
        protected override void OnTextChanged()
        {
            base.OnTextChanged();

            actionLabel.Text = Text;
            // Every text change resets TextIsOnRight to true, overriding any earlier choice of
            // false.
            TextIsOnRight = true;
        }

        /// <summary>
        /// Overridden so the control does not draw its background.
        /// </summary>
        /// <param name="renderer">The renderer used to draw the control.</param>
        protected override void OnDrawBackground(Renderer renderer) { }

        /// <summary>
        /// Overridden so the control does not draw text.
        /// </summary>
        /// <param name="renderer">The renderer used to draw the control.</param>
        /// <param name="overrideText">The text to draw instead of the control's text.</param>
        protected override void OnDrawText(Renderer renderer, string overrideText = null) { }

        /// <summary>
        /// Updates the control.
        /// </summary>
        /// <param name="delta">The time elapsed since the last update.</param>
        public override void Update(float delta)
        {
            // The label's styles are reapplied from this control's styles on every update, so
            // style changes here reach the label.
            FlatStyle.ApplyStyles(actionLabel, Styles.ToArray());

            base.Update(delta);
        }

        /// <summary>
        /// Refreshes the control.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            // Without a font, nothing is measured, and the sizes and positions set earlier are
            // kept.
            if (actionLabel.Font != null)
            {
                // Find out what size the text should be.
                Vector2 dimensions = actionLabel.Font.MeasureString(actionLabel.Text);

                // Add padding to the dimensions
                dimensions.X += actionLabel.TextPadding.Horizontal;
                // For example, text measuring 80x14 with 5 px of padding on each side becomes
                // 90x14.
                dimensions.Y += actionLabel.TextPadding.Vertical;

                // Set the size of the icon.
                int size = iconSize ?? Math.Min((int)dimensions.X, (int)dimensions.Y);
                textureBox.Size = new Point(size, size);

                // Set the size of the label
                actionLabel.Size = new Point((int)dimensions.X, (int)dimensions.Y);

                // Set the size of our control.
                Size = new Point(textureBox.Width + 3 + actionLabel.Width, textureBox.Height);

                // Set the position of the two components.
                if (TextIsOnRight)
                {
                    // Icon first, text after the 3-pixel gap. The label is centered vertically
                    // only after it has been positioned.
                    textureBox.Position = new Point(0, 0);
                    actionLabel.Position = new Point(textureBox.Width + 3, 0);

                    actionLabel.CenterVertically();
                }
                else
                {
                    // Mirror layout: text first, icon after the same 3-pixel gap.
                    actionLabel.Position = new Point(0, 0);
                    textureBox.Position = new Point(actionLabel.Width + 3, 0);

                    actionLabel.CenterVertically();
                }
            }
        }
    }
}
