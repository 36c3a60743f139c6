using Microsoft.Xna.Framework.Graphics;
using Yggdrasil.Core;

namespace Yggdrasil.UI
{
    /// <summary>
    /// Represents a game screen which displays a flat panel which can contain UI controls.
    /// </summary>
    public abstract class PanelScreen<TEngine> : TypedGameScreenBase<TEngine>
        where TEngine : GameEngineBase
    {
        #region Properties

        /// <summary>
        /// Gets a panel used to contain UI controls.
        /// </summary>
        protected Panel Panel { get; private set; }

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="PanelScreen"/> class.
        /// </summary>
        public PanelScreen()
        {
            Panel = new Panel();
            FlatStyle.ApplyStyles( Panel, FlatStyle.ClearTheme );
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles input for the game screen.
        /// </summary>
        public override void HandleInput( float delta )
        {
            // Input reaches the panel whenever the screen is visible, even while covered.
            if( IsVisible ) Panel.HandleInput( delta );

            base.HandleInput( delta );
        }

        /// <summary>
        /// Handles updating and animation game logic for the game screen.
        /// </summary>
        /// <param name="delta">The amount of time which has passed since the last update.</param>
        public override void Update( float delta, bool isCovered )
        {
            // Panel logic and animation freeze while another screen covers this one.
            if( !isCovered && IsVisible )
                Panel.Update( delta );

            base.Update( delta, isCovered );
        }

        /// <summary>
        /// Handles drawing the game screen.
        /// </summary>
        public override void Draw()
        {
            if( IsVisible )
            {
                // Any effect left on the Renderer is cleared, so the panel draws without one, in
                // its own Begin/End batch before base.Draw.
                Renderer.Effect = null;
                Renderer.Begin( 0, 0 );
                Panel.Draw( Renderer );
                Renderer.End();
            }

            base.Draw();
        }

        #endregion
    }
}
