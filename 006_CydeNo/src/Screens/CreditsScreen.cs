/*
 * Shows the credits as an overlay on a dimmed background, with a "Close" prompt in the
 * bottom-right corner that shows key and button icons. Releasing the Cancel action for player one
 * closes it. If that leaves the screen stack empty, a title screen is pushed so something is
 * always shown. Show is the entry point that pushes a new instance onto the engine's screen
 * manager.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Yggdrasil.UI;
using Yggdrasil.Utilities;
using CydeNo.Core;
using Yggdrasil.Core;
using Wrath;
using CydeNo.Utilities;

namespace CydeNo.Screens
{
    public sealed class CreditsScreen : CreditsScreen<GameEngine>
    {
        #region Instance Fields

        /// <summary>
        /// This field is null until LoadContent runs, which is why Update and Draw check it.
        /// </summary>
        private MappedActionLabel<InputDeviceGroup> closeLabel;

        #endregion

        #region Constructors

        public CreditsScreen(string headerFontAssetName, string entryFontAssetName, params Tuple<string, string[]>[] groups)
            : base(headerFontAssetName, entryFontAssetName, groups) { }

        #endregion

        #region Methods

        public override void LoadContent()
        {
            base.LoadContent();

            // Load graphics required for map mapped action labels.
            TextureAtlas pcKeyAtlas = Content.Load<TextureAtlas>("Data/pc_keys");
            TextureAtlas xboxButtonAtlas = Content.Load<TextureAtlas>("Data/xbox_buttons");

            // Load controls.
            closeLabel = new MappedActionLabel<InputDeviceGroup>()
            {
                Text = "Close",
                TextIsOnRight = true,
                Font = this.EntryFont,
                IconSize = 32
            };

            // Assigns an icon for the keyboard-and-mouse group and one for the controller group.
            // The label then starts on keyboard and mouse, and Refresh applies that choice.
            CydeNo.Utilities.Helper.SetActionMaps(Engine, closeLabel, "Right Shift", pcKeyAtlas, "B", xboxButtonAtlas);
            closeLabel.CurrentMapping = InputDeviceGroup.KeyboardAndMouse;
            closeLabel.Refresh();

            // Anchors the label to the bottom-right corner of the engine's inner safe area.
            closeLabel.RightAlign(Engine.InnerSafeArea).BottomAlign(Engine.InnerSafeArea);
        }

        public override void HandleInput(float delta)
        {
            if (Engine.Keybindings.IsActionReleased(PlayerAction.Cancel, PlayerIndex.One))
            {
                // The screen removes itself first, so the count below reflects the stack without
                // it.
                ScreenManager.RemoveScreen(this);

                if (ScreenManager.Count == 0) // Just in case credits were called from the title screen, but the transition animation from the title screen to the login screen is not done yet at this time.
                    ScreenManager.AddScreen(new TitleScreen());
            }

            base.HandleInput(delta);
        }

        public override void Update(float delta, bool isCovered)
        {
            base.Update(delta, isCovered);

            if (closeLabel != null)
                closeLabel.Update(delta);
        }

        public override void Draw()
        {
            // The base draw runs first so the close label is rendered on top of the credits.
            base.Draw();

            Renderer.Begin();

            if (closeLabel != null)
                closeLabel.Draw(Renderer);

            Renderer.End();
        }

        public override void DrawBackground()
        {
            // Fills the whole screen with black at alpha 192 of 255, so whatever lies underneath
            // stays faintly visible.
            Renderer.DrawFilledRectangle(0, 0, Engine.ScreenWidth, Engine.ScreenHeight, new Color(0, 0, 0, 192));
        }

        public static void Show(GameEngine engine, string headerFontAssetName, string entryFontAssetName, params Tuple<string, string[]>[] groups)
        {
            engine.ScreenManager.AddScreen(new CreditsScreen(headerFontAssetName, entryFontAssetName, groups));
        }

        #endregion
    }
}
