using SolnoLix.Core.Extensions;
using Lust;
using Microsoft.Xna.Framework;
using System;
using Yggdrasil.Core;

namespace Yggdrasil.UI
{
    /// <summary>
    /// Represents a game screen which displays credits for the game.
    /// </summary>
    public class CreditsScreen<TGameEngine> : PanelScreen<TGameEngine>
        where TGameEngine : GameEngineBase
    {
        #region Protected Properties

        protected BitmapFont HeaderFont { get { return headerFont; } }
        protected BitmapFont EntryFont { get { return entryFont; } }

        #endregion

        #region Construction

        /// <summary>
        /// Creates a new <see cref="CreditsScreen"/>.
        /// </summary>
        /// <param name="headerFontAssetName">The path to the font of the headers.</param>
        /// <param name="entryFontAssetName">The path to the font for the credit entries.</param>
        /// <param name="groups">The credit entries for each category.</param>
        public CreditsScreen( string headerFontAssetName, string entryFontAssetName,
            params Tuple<string,string[]>[] groups )
        {
            this.headerFontAssetName = headerFontAssetName;
            this.entryFontAssetName = entryFontAssetName;
            this.groups = groups;
        }

        #endregion

        #region Fields

        private string headerFontAssetName = null;
        private string entryFontAssetName = null;
        private BitmapFont headerFont;
        private BitmapFont entryFont;
        private Tuple<string,string[]>[] groups;

        #endregion

        #region Methods

        public override void LoadContent()
        {
            headerFont = Content.Load<BitmapFont>( headerFontAssetName.EnsurePrefixed( "Fonts/" ) );
            entryFont = Content.Load<BitmapFont>( entryFontAssetName.EnsurePrefixed( "Fonts/" ) );

            // The panel spans the screen, so every label is screen-wide and HorizontalCenter
            // centres it on screen.
            Panel.Bounds = Engine.ScreenRectangle;

            int offset = 0;
            foreach( var group in groups )
            {
                Label headerLabel = new Label();
                headerLabel.AutoSize = false;
                headerLabel.Width = Panel.Bounds.Width;
                headerLabel.Height = headerFont.CharacterSet.LineHeight;
                headerLabel.Position = new Point( 0, offset );
                headerLabel.Font = headerFont;
                headerLabel.Text = group.Item1;
                headerLabel.TextFormatFlags = TextFormatFlags.HorizontalCenter;
                headerLabel.CanBatchText = false;
                FlatStyle.ApplyStyles( headerLabel, FlatStyle.ClearTheme );
                Panel.Controls.Add( headerLabel );

                // The header takes exactly one line height, and the entries start directly below
                // it.
                offset += headerFont.CharacterSet.LineHeight;

                foreach( string entryValue in group.Item2 )
                {
                    Label entryLabel = new Label();
                    entryLabel.AutoSize = false;
                    entryLabel.Width = Panel.Bounds.Width;
                    entryLabel.Height = entryFont.CharacterSet.LineHeight;
                    entryLabel.Position = new Point( 0, offset );
                    entryLabel.Font = entryFont;
                    entryLabel.Text = entryValue;
                    entryLabel.TextFormatFlags = TextFormatFlags.HorizontalCenter;
                    entryLabel.CanBatchText = false;
                    FlatStyle.ApplyStyles( entryLabel, FlatStyle.ClearTheme );
                    Panel.Controls.Add( entryLabel );

                    offset += entryFont.CharacterSet.LineHeight;

                    // Height follows offset after each entry. It therefore ends at the bottom of
                    // the last entry and leaves out the trailing 100-unit gap.
                    Panel.Height = offset;
                }

                // This adds a fixed 100-unit gap between groups.
                offset += 100;
            }

            // The panel starts just below the visible area, so the credits scroll up into view.
            Panel.Y = Engine.ScreenHeight;

            base.LoadContent();
        }

        /// <summary>
        /// Handles drawing the game screen.
        /// </summary>
        public override void Draw()
        {
            // The background is drawn before base.Draw, so the scrolling labels appear on top of
            // it.
            Renderer.Begin( 0, 0 );
            DrawBackground();
            DrawText();
            Renderer.End();

            base.Draw();
        }

        private int textPosition = 0;
        private float scrollRemainder = 0f;

        /// <summary>
        /// Handles updating and animation game logic for the game screen.
        /// </summary>
        /// <param name="delta">The amount of time which has passed since the last update.</param>
        public override void Update( float delta, bool isCovered )
        {
            // The panel scrolls 128 units per unit of delta. The fractional part carries over, so
            // slow frames still add up. For example, delta 0.016 gives 2.048, which moves the
            // panel 2 and keeps 0.048 for the next update.
            scrollRemainder += 128 * delta;
            int scrollStep = ( int )scrollRemainder;
            scrollRemainder -= scrollStep;
            Panel.Y -= scrollStep;

            // The screen removes itself once the whole panel has passed above the top edge.
            if( Panel.GlobalBounds.Bottom < 0 )
                ScreenManager.RemoveScreen( this );

            base.Update( delta, isCovered  );
        }

        /// <summary>
        /// Draws the background of the credits screen.
        /// </summary>
        public virtual void DrawBackground()
        {
            Renderer.DrawFilledRectangle( 0, 0, GameEngine.ScreenWidth, GameEngine.ScreenHeight, Color.Black );
        }

        /// <summary>
        /// Draws the text of the credits.
        /// </summary>
        public virtual void DrawText()
        {
        }

        #endregion
    }
}
