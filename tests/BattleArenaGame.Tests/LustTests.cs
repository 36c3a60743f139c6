/*
 * Tests the renderer, bitmap-font layout, the animation controller and the 2D camera. The first
 * test creates a real graphics device, draws a red square and centred text into a 40x20 render
 * target and reads its pixels back. The layout tests use no texture at all. The font helper gives
 * each glyph a box, an advance and no kerning, and every glyph samples the same corner of one
 * page. The animation helper makes three frames of one second each, so every one-second update can
 * move the controller by a frame.
 */
using System;
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace BattleArenaGame.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection do not run in parallel, so these graphics tests run one
    /// at a time.
    /// </summary>
    [Collection("Yggdrasil graphics")]
    public class LustTests
    {
        // A font whose glyphs 'A' and 'B' are 4x6 white boxes with an advance of 5 pixels.
        private static BitmapFont CreateFont(Texture2D page)
        {
            BitmapFont font = new BitmapFont { Name = "test", Size = 6 };
            font.CharacterSet = new CharacterSet { LineHeight = 8, Pages = new[] { page } };
            // With the space's advance of 3 and the letters' advance of 5, "AB" measures A's
            // advance plus B's 4-pixel box, 5 + 4 = 9, and "AB AB" is too wide for a 12-pixel
            // line.
            foreach (char c in " AB")
                font.CharacterSet[c] = new CharacterDescriptor
                {
                    Id = c,
                    TextureRegion = c == ' ' ? new Rectangle(0, 0, 2, 6) : new Rectangle(0, 0, 4, 6),
                    Advance = c == ' ' ? 3 : 5,
                    KerningPairs = new Tuple<char, int>[0]
                };
            return font;
        }

        private static Animation CreateAnimation(LoopStyle loopStyle)
        {
            return new Animation
            {
                Name = loopStyle.ToString(),
                FrameDelay = 1f,
                LoopStyle = loopStyle,
                Frames = new[] { new AnimationFrame(), new AnimationFrame(), new AnimationFrame() }
            };
        }

        /// <summary>
        /// The result holds the starting frame index and then one digit for each step, so it has
        /// steps + 1 digits.
        /// </summary>
        private static string Play(AnimationController controller, int steps)
        {
            string frames = controller.CurrentFrameIndex.ToString();
            for (int i = 0; i < steps; i++)
            {
                controller.Update(1f);
                frames += controller.CurrentFrameIndex;
            }
            return frames;
        }

        [Fact]
        public void L5_RendererDrawsTexturesAndAlignedTextAndAnimationsLoop()
        {
            // The game is not disposed: Game.Dispose shuts MonoGame's OpenAL down for the whole process.
            Game game = GameHost.Keep(new Game());
            {
                GraphicsDeviceManager graphics = new GraphicsDeviceManager(game);
                ((IGraphicsDeviceManager)graphics).CreateDevice();
                GraphicsDevice device = game.GraphicsDevice;

                Texture2D white = new Texture2D(device, 8, 8);
                Color[] pixels = new Color[64];
                // An all-white page lets the tint passed to each draw show unchanged, which is
                // what the exact colour assertions need.
                for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.White;
                white.SetData(pixels);

                Renderer renderer = new Renderer();
                renderer.Initialize(game);
                renderer.LoadContent();
                BitmapFont font = CreateFont(white);

                RenderTarget2D target = new RenderTarget2D(device, 40, 20);
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                renderer.Begin();
                renderer.DrawTexture(white, new Rectangle(0, 0, 4, 4), Color.Red);
                // "AB" is 9 pixels wide: centred in a 40x20 box it starts at x = 15, and its 8-pixel line at y = 6.
                font.DrawString(renderer, "AB", new Rectangle(0, 0, 40, 20), Color.Lime, TextFormatFlags.Center);
                renderer.End();
                // Unbinds the render target before its pixels are read back.
                device.SetRenderTarget(null);

                // A pixel at column x and row y sits at index y * 40 + x.
                Color[] result = new Color[40 * 20];
                target.GetData(result);
                // Pixel (1,1) is inside the red 4x4 square, and (6,1) lies to its right.
                Assert.Equal(Color.Red, result[1 * 40 + 1]);
                Assert.Equal(Color.Black, result[1 * 40 + 6]);
                // Row 7 falls inside the glyphs, which span rows 6 to 11. Column 16 falls inside A
                // (15 to 18) and column 21 inside B (20 to 23), while columns 13 and 26 fall
                // outside both.
                Assert.Equal(Color.Lime, result[7 * 40 + 16]);
                Assert.Equal(Color.Lime, result[7 * 40 + 21]);
                Assert.Equal(Color.Black, result[7 * 40 + 13]);
                Assert.Equal(Color.Black, result[7 * 40 + 26]);
            }

            AnimationController controller = new AnimationController { CurrentAnimation = CreateAnimation(LoopStyle.PingPong), IsPlaying = true };
            // Ping-pong runs up to the last frame and back down: 0,1,2,1,0,1,2.
            Assert.Equal("0121012", Play(controller, 6));
        }

        [Fact]
        public void TextWrapsAtWordsAlignsRightAndBottomAndHonoursSingleLineAndEllipsis()
        {
            // Layout and measuring never touch the texture page, so null is enough here.
            BitmapFont font = CreateFont(null);
            Rectangle bounds = new Rectangle(10, 100, 12, 30);

            StringBatch wrapped = font.CreateBatch("AB AB", bounds, Color.White, TextFormatFlags.BottomRight, true);
            Assert.Equal("AB\nAB", wrapped.String);
            StringBatchNode last = wrapped.Nodes[wrapped.Nodes.Count - 1];
            // Two 8-pixel lines end at the bottom (y = 114, 122); each 9-pixel "AB" ends at the right (x = 13, B at 18).
            Assert.Equal(new Rectangle(18, 122, 4, 6), last.DestinationRectangle);

            Assert.Equal("AB", font.FormatString("AB AB", 12, TextFormatFlags.SingleLine));
            Assert.Equal("A...", font.FormatString("ABABAB", 21, TextFormatFlags.Ellipsis));
            Assert.Equal("A\nA-\nBA-\nBA-\nB", font.FormatString("A ABABAB", 12, TextFormatFlags.Default));
            // The empty middle line still counts, so three 8-pixel lines give 24.
            Assert.Equal(24, font.MeasureHeight("A\n\nA"));
        }

        [Fact]
        public void AnimationsStopOrWrapByLoopStyle()
        {
            AnimationController once = new AnimationController { CurrentAnimation = CreateAnimation(LoopStyle.None), IsPlaying = true };
            // With no loop style the controller stays on frame 2 and stops playing.
            Assert.Equal("01222", Play(once, 4));
            Assert.True(once.HasFinished);
            Assert.False(once.IsPlaying);

            AnimationController loop = new AnimationController { CurrentAnimation = CreateAnimation(LoopStyle.Normal), IsPlaying = true };
            // Normal looping wraps from 2 back to 0. The two steps back then go from 1 to 0 and
            // wrap to 2.
            Assert.Equal("01201", Play(loop, 4));
            loop.MoveToPreviousFrame();
            loop.MoveToPreviousFrame();
            Assert.Equal(2, loop.CurrentFrameIndex);
        }

        [Fact]
        public void CameraEasesTowardItsDestinationWithinItsBounds()
        {
            Camera2D camera = new Camera2D { MinBounds = Vector3.Zero, MaxBounds = new Vector3(100, 50, 0) };
            // The target y of 200 is beyond MaxBounds, so after half a second x is at 40 and y is
            // held at the bound of 50.
            camera.MoveTo(80, 200, 0);
            camera.Update(0.5f);
            Assert.Equal(new Vector3(40, 50, 0), camera.Position);

            // Setting the position directly is clamped as well: x = -10 becomes MinBounds.X = 0.
            camera.Position = new Vector3(-10, 20, 0);
            Assert.Equal(new Vector3(0, 20, 0), camera.Position);
        }
    }
}
