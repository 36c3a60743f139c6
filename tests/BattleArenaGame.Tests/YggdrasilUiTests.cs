/*
 * Runs Yggdrasil screens and controls in a small 320x240 TestEngine on a real GraphicsDevice.
 * Tests check behaviour through lifecycle call logs and by rendering into a RenderTarget2D and
 * reading pixels back at index y * width + x. Screens go through engine.ScreenManager, where
 * RunOneFrame loads newly added screens and then updates and draws them. Other tests drive
 * controls directly through their listener interfaces, Click or Update, with no engine. Some tests
 * touch UIEnvironment's static notification and style state, which all tests in the process share.
 */
using System.Collections.Generic;
using System.Linq;
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SolnoLix.Core.Math;
using Wrath;
using Xunit;
using Yggdrasil.Core;
using Yggdrasil.Mapping;
using Yggdrasil.UI;

namespace BattleArenaGame.Tests
{
    // Screens and controls drawn by the engine on a real GraphicsDevice: run under Xvfb.
    [Collection("Yggdrasil graphics")]
    public class YggdrasilUiTests
    {
        private sealed class TestEngine : GameEngineBase
        {
            public TestEngine() : base(320, 240)
            {
                // Turns off fixed-length game steps, so each frame's timing is variable.
                IsFixedTimeStep = false;
            }
        }

        /// <summary>
        /// Logs each lifecycle call into Calls and each isCovered flag into Covered, then calls the
        /// PanelScreen base, so loading, updating and drawing still run.
        /// </summary>
        private sealed class HudScreen : PanelScreen<TestEngine>
        {
            public readonly List<string> Calls = new List<string>();
            public readonly List<bool> Covered = new List<bool>();
            public ProgressBar Health;
            public Button Fire;

            public override void LoadContent()
            {
                Calls.Add("load");
                // The panel spans the whole 320x240 screen, so both controls fall inside it.
                Panel.Bounds = GameEngine.ScreenRectangle;
                // A value of 3 out of 4 fills about three quarters of the 100-pixel bar, so red
                // runs from x=10 to about x=85. The pixel checks at x=20, 80 and 100 rely on this.
                Health = new ProgressBar { Position = new Point(10, 10), Size = new Point(100, 10), Value = 3, MaximumValue = 4, BarColor = Color.Red };
                Fire = new Button { Position = new Point(10, 40), Size = new Point(60, 20) };
                Panel.Controls.Add(Health);
                Panel.Controls.Add(Fire);
                base.LoadContent();
            }

            public override void Update(float delta, bool isCovered)
            {
                Calls.Add("update");
                Covered.Add(isCovered);
                base.Update(delta, isCovered);
            }

            public override void Draw()
            {
                Calls.Add("draw");
                base.Draw();
            }

            public override void UnloadContent()
            {
                Calls.Add("unload");
                base.UnloadContent();
            }
        }

        /// <summary>
        /// A minimal screen whose only setting is IsPopup. A popup leaves the screens below it
        /// uncovered, while a non-popup covers them.
        /// </summary>
        private sealed class OverlayScreen : GameScreenBase
        {
            private readonly bool isPopup;
            public OverlayScreen(bool isPopup) { this.isPopup = isPopup; }
            public override bool IsPopup { get { return isPopup; } }
        }

        [Fact]
        public void L8_EngineRunsAPanelScreenThatDrawsItsControls()
        {
            var engine = GameHost.Keep(new TestEngine());
            {
                var hud = new HudScreen();
                engine.ScreenManager.AddScreen(hud);
                Assert.Same(engine, hud.GameEngine);

                // One frame loads the newly added screen, then updates and draws it, in the order
                // the Calls log checks.
                engine.RunOneFrame();

                Assert.Equal(new[] { "load", "update", "draw" }, hud.Calls);
                Assert.Equal(new Rectangle(0, 0, 320, 240), engine.ScreenRectangle);
                // The safe area is the screen inset by 10% on each side: 320 * 0.1 = 32 and 240 *
                // 0.1 = 24, which leaves 256x192.
                Assert.Equal(new Rectangle(32, 24, 256, 192), engine.InnerSafeArea);

                var target = new RenderTarget2D(engine.GraphicsDevice, 320, 240);
                engine.GraphicsDevice.SetRenderTarget(target);
                engine.GraphicsDevice.Clear(Color.Black);
                // Drawing again into an offscreen target lets the test read the pixels back.
                hud.Draw();
                engine.GraphicsDevice.SetRenderTarget(null);
                var pixels = new Color[320 * 240];
                target.GetData(pixels);
                // Row 15 lies inside the bar's rows 10 to 19. x=20 and x=80 fall in the filled
                // part and x=100 lies beyond it, while (20, 30) is between the bar and the button.
                Assert.Equal(Color.Red, pixels[15 * 320 + 20]);
                Assert.Equal(Color.Red, pixels[15 * 320 + 80]);
                Assert.Equal(Color.Black, pixels[15 * 320 + 100]);
                Assert.Equal(Color.Black, pixels[30 * 320 + 20]);

                var clicks = new List<string>();
                hud.Fire.Clicked = (control, button, x, y) => clicks.Add(button + " " + x + "," + y);
                IMouseListener mouse = hud.Fire;
                // Down and up both at (20, 50), inside the button's area from (10, 40) to (70,
                // 60), make one click. The second pair starts at (200, 200), outside the button,
                // so releasing inside does not count.
                mouse.OnMouseButtonDown(new MouseEventArgs(MouseButton.Left, new Point(20, 50), 1, 0f));
                mouse.OnMouseButtonUp(new MouseEventArgs(MouseButton.Left, new Point(20, 50), 1, 0.1f));
                mouse.OnMouseButtonDown(new MouseEventArgs(MouseButton.Left, new Point(200, 200), 1, 0f));
                mouse.OnMouseButtonUp(new MouseEventArgs(MouseButton.Left, new Point(20, 50), 1, 0.1f));
                Assert.Equal(new[] { "Left 20,50" }, clicks);

                // Removing the screen unloads it and empties the manager.
                engine.ScreenManager.RemoveScreen(hud);
                Assert.Equal("unload", hud.Calls.Last());
                Assert.Equal(0, engine.ScreenManager.Count);
            }
        }

        [Fact]
        public void L8_AShownNotificationIsDrawnOverThePanelsUntilItIsCleared()
        {
            var engine = GameHost.Keep(new TestEngine());
            engine.RunOneFrame();
            // The test expects a notification with Duration 0 to stay drawn until
            // ClearNotification is called.
            var notification = new Notification { Message = "Saved", Alignment = Alignment.Center, Duration = 0f };
            var target = new RenderTarget2D(engine.GraphicsDevice, 320, 240);
            var pixels = new Color[320 * 240];
            // Clears the target to black, draws only UIEnvironment's layer and counts the pixels
            // that are not black; a nonzero count means the notification was drawn.
            System.Func<int> drawnPixels = () =>
            {
                engine.GraphicsDevice.SetRenderTarget(target);
                engine.GraphicsDevice.Clear(Color.Black);
                UIEnvironment.Draw();
                engine.GraphicsDevice.SetRenderTarget(null);
                target.GetData(pixels);
                return pixels.Count(pixel => pixel != Color.Black);
            };

            UIEnvironment.ShowNotification(notification);
            Assert.NotEqual(0, drawnPixels());
            UIEnvironment.ClearNotification(notification);
            Assert.Equal(0, drawnPixels());
        }

        private sealed class Ground : MapNodeBase
        {
            /// <summary>
            /// A plain map node that carries a tile-set brush index and a tint color, with no
            /// flags.
            /// </summary>
            public Ground(int brushIndex, Color color) : base(brushIndex, MapNodeFlags.None, color) { }
        }

        /// <summary>
        /// Supplies the map, tile set, 32x32 tile size and camera that MapScreen draws from. The
        /// pixel checks assume the camera's default view puts tile (0, 0) at the screen's top-left
        /// corner.
        /// </summary>
        private sealed class FieldScreen : MapScreen<TestEngine>
        {
            private readonly Camera2D camera = new Camera2D();
            public Map Map;
            public TileSet TileSet;
            public override Map SelectedMap { get { return Map; } }
            public override TileSet SelectedTileSet { get { return TileSet; } }
            public override int TileWidth { get { return 32; } }
            public override int TileHeight { get { return 32; } }
            public override ICamera Camera { get { return camera; } }
            public override bool FreeMove { get { return false; } }
        }

        /// <summary>
        /// Draws one screen into a new target the size of the screen and returns its pixels row by
        /// row. The target is disposed once its pixels have been copied into the array.
        /// </summary>
        private static Color[] Render(GameEngineBase engine, GameScreenBase screen)
        {
            var target = new RenderTarget2D(engine.GraphicsDevice, engine.ScreenWidth, engine.ScreenHeight);
            engine.GraphicsDevice.SetRenderTarget(target);
            engine.GraphicsDevice.Clear(Color.Black);
            screen.Draw();
            engine.GraphicsDevice.SetRenderTarget(null);
            var pixels = new Color[engine.ScreenWidth * engine.ScreenHeight];
            target.GetData(pixels);
            target.Dispose();
            return pixels;
        }

        [Fact]
        public void L9_MapScreenDrawsTheMapWithTilesFromAGeneratedTileSet()
        {
            var engine = GameHost.Keep(new TestEngine());
            {
                engine.RunOneFrame();
                var field = new FieldScreen();

                // A 2x1 atlas of 32x32 tiles: green, then blue.
                var atlas = new Texture2D(engine.GraphicsDevice, 64, 32);
                var texels = new Color[64 * 32];
                for (int i = 0; i < texels.Length; i++)
                    texels[i] = (i % 64) < 32 ? Color.Lime : Color.Blue;
                atlas.SetData(texels);
                // Cutting the atlas into 32x32 tiles gives two brushes, and brush 1's region
                // starts at x=32.
                field.TileSet = TileSet.Generate("atlas", atlas, 32, 32, Rectangle.Empty, Rectangle.Empty);
                Assert.Equal(2, field.TileSet.Count);
                Assert.Equal(new Rectangle(32, 0, 32, 32), ((TileBrush)field.TileSet[1]).TextureRegion);

                field.Map = new Map(10, 8, 1);
                // Every node gets brush 0 (Lime) except column 2, row 1, which gets brush 1
                // (Blue). The test relies on ForEach storing the node each call returns.
                field.Map.ForEach((column, row, layer, node) => new Ground(column == 2 && row == 1 ? 1 : 0, Color.White));
                // Brush index -1 picks no tile; the test expects this cell to show the node's red
                // color instead.
                field.Map[3, 3, 0] = new Ground(-1, Color.Red);
                // An empty cell, which the test expects to stay black.
                field.Map[4, 3, 0] = null;
                engine.ScreenManager.AddScreen(field);
                engine.RunOneFrame();

                Color[] pixels = Render(engine, field);
                // Tile (c, r) covers pixels 32c to 32c+31 across and 32r to 32r+31 down. So (16,
                // 16) is tile (0, 0), Lime; (80, 48) is tile (2, 1), Blue; (112, 112) is tile (3,
                // 3), red; and (144, 112) is the empty tile (4, 3).
                Assert.Equal(Color.Lime, pixels[16 * 320 + 16]);
                Assert.Equal(Color.Blue, pixels[48 * 320 + 80]);
                Assert.Equal(Color.Red, pixels[112 * 320 + 112]);
                Assert.Equal(Color.Black, pixels[112 * 320 + 144]);

                // Helper.Save writes the atlas as a PNG (System.Drawing with libgdiplus) that reads back the same.
                string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "yggdrasil-atlas-" + System.Guid.NewGuid().ToString("N") + ".png");
                try
                {
                    Yggdrasil.Utilities.Helper.Save(atlas, path);
                    using (var stream = System.IO.File.OpenRead(path))
                    using (Texture2D saved = Texture2D.FromStream(engine.GraphicsDevice, stream))
                    {
                        var savedTexels = new Color[64 * 32];
                        saved.GetData(savedTexels);
                        Assert.Equal(texels, savedTexels);
                    }
                }
                finally
                {
                    // Runs in finally, so the temporary PNG is deleted even when an assertion
                    // fails.
                    System.IO.File.Delete(path);
                }
            }
        }

        [Fact]
        public void L8_TextBoxTakesTypedCharactersOnlyWhileFocused()
        {
            var textBox = new TextBox { Size = new Point(100, 20) };
            IKeyboardListener keyboard = textBox;
            // The box is not focused yet, so the character is ignored.
            keyboard.OnCharacter(new KeyboardEventArgs(Keys.A, 'a', 0f, 0));
            Assert.Equal(string.Empty, textBox.Text ?? string.Empty);

            textBox.Focus();
            foreach (char character in "hi!")
                keyboard.OnCharacter(new KeyboardEventArgs(Keys.None, character, 0f, 0));
            // The test expects this repeated 'h' (RepeatCount 3) to add nothing. With "hi!" typed,
            // only ignoring it and then letting backspace delete the '!' leaves "hi".
            keyboard.OnCharacter(new KeyboardEventArgs(Keys.H, 'h', 0.5f, 3));
            keyboard.OnCharacter(new KeyboardEventArgs(Keys.Back, (char)8, 0f, 0));
            Assert.Equal("hi", textBox.Text);

            textBox.Blur();
            // After Blur, typed characters are ignored again.
            keyboard.OnCharacter(new KeyboardEventArgs(Keys.X, 'x', 0f, 0));
            Assert.Equal("hi", textBox.Text);
        }

        [Fact]
        public void ScreenManagerTellsScreensBelowAFullScreenThatTheyAreCovered()
        {
            var engine = GameHost.Keep(new TestEngine());
            {
                var hud = new HudScreen();
                engine.ScreenManager.AddScreen(hud);
                engine.RunOneFrame();

                Assert.False(hud.Covered.Last());
                var popup = new OverlayScreen(true);
                engine.ScreenManager.AddScreen(popup);
                engine.RunOneFrame();
                // A popup on top does not cover the HUD.
                Assert.False(hud.Covered.Last());
                var full = new OverlayScreen(false);
                engine.ScreenManager.AddScreen(full);
                engine.RunOneFrame();
                // A non-popup screen on top covers everything below it, popup included.
                Assert.True(hud.Covered.Last());
                full.IsVisible = false;
                // An invisible full screen no longer covers the screens below it.
                engine.RunOneFrame();
                Assert.False(hud.Covered.Last());
                Assert.Same(engine, popup.GameEngine);
                Assert.Equal(3, engine.ScreenManager.Count);
                // Clear unloads the screens it removes, as the HUD's last logged call shows.
                engine.ScreenManager.Clear();
                Assert.Equal(0, engine.ScreenManager.Count);
                Assert.Equal("unload", hud.Calls.Last());
            }
        }

        [Fact]
        public void L8_ControlBarLaysOutItsControlsInARowOrAColumn()
        {
            var bar = new ControlBar { Size = new Point(300, 40) };
            var buttons = Enumerable.Range(0, 3).Select(i => new Button { Size = new Point(10, 10) }).ToArray();
            foreach (var button in buttons)
                bar.Controls.Add(button);

            // The bar divides its length evenly: 300 / 3 = 100 pixels per button, at x = 0, 100
            // and 200. Each button's own 10x10 size is replaced by 100x40.
            Assert.Equal(new[] { new Point(0, 0), new Point(100, 0), new Point(200, 0) }, buttons.Select(b => b.Position));
            Assert.All(buttons, b => Assert.Equal(new Point(100, 40), b.Size));

            bar.Size = new Point(90, 150);
            // Changing Size and Orientation lays out the existing children again: 150 / 3 = 50
            // pixels per button going down, each 90 wide.
            bar.Orientation = Orientation.Vertical;
            Assert.Equal(new[] { new Point(0, 0), new Point(0, 50), new Point(0, 100) }, buttons.Select(b => b.Position));
            Assert.All(buttons, b => Assert.Equal(new Point(90, 50), b.Size));
        }

        [Fact]
        public void L8_TablePanelPlacesCellsInRowsAndRefusesAnExtraCell()
        {
            var table = new TablePanel { Size = new Point(200, 100), RowSize = 20, FillCell = true };
            // Starts a row with room for two cells.
            table.AddRow(2);
            var a = new Button { Size = new Point(5, 5) };
            var b = new Button { Size = new Point(5, 5) };
            table.AddColumn(a);
            // With FillCell on, the only cell in the row spans the full 200-pixel width; once b is
            // added, b is 100 wide.
            Assert.Equal(new Point(200, 20), a.Size);
            table.AddColumn(b);

            Assert.True(table.IsRowFull);
            Assert.Equal(new[] { new Point(0, 0), new Point(100, 0) }, new[] { a.Position, b.Position });
            Assert.Equal(new Point(100, 20), b.Size);
            // The row already holds its two cells, so a third AddColumn throws.
            Assert.Throws<System.InvalidOperationException>(() => table.AddColumn(new Button()));

            TablePanelRow first = table.CurrentRow;
            // Zero columns are requested, yet the test expects the new row to report 2 columns.
            // The new row sits RowSize (20) pixels below the first.
            table.AddRow(0);
            Assert.Equal(2, table.CurrentRow.ColumnCount);
            Assert.Equal(new Point(0, 20), table.CurrentRow.Position);
            Assert.False(table.IsRowFull);
            Assert.NotSame(first, table.CurrentRow);
        }

        [Fact]
        public void L8_PropertyAnimationsMoveAControlOverTime()
        {
            var button = new Button { Position = new Point(0, 0), Size = new Point(10, 10) };
            var finished = new List<Control>();
            // Animates X to 100 over 1 second. Half the duration gives 50, so the value moves in a
            // straight line.
            button.Animate("X", 100f, 1f, control => finished.Add(control));

            button.Update(0.5f);
            Assert.Equal(50, button.X);
            Assert.Empty(finished);
            button.Update(0.5f);
            Assert.Equal(100, button.X);
            // The finish callback runs once with the control, and the animation is then removed
            // from Animations.
            Assert.Equal(new[] { button }, finished);
            Assert.Empty(button.Animations);

            // Stopping the animation before any Update leaves X at 100.
            button.Animate("X", 0f, 1f, null).Stop();
            button.Update(1f);
            Assert.Equal(100, button.X);
        }

        [Fact]
        public void L8_CheckableControlTogglesOnClickAndStylesComeFromTheEnvironment()
        {
            var box = new CheckableControl { CheckOnClick = true, Size = new Point(10, 10) };
            int changes = 0;
            box.IsCheckedChanged = control => changes++;

            box.Click();
            Assert.True(box.IsChecked);
            // A checked box reports the Selected state.
            Assert.Equal(ControlState.Selected, box.State);
            box.Click();
            Assert.False(box.IsChecked);
            Assert.Equal(2, changes);

            var red = new FlatStyle { BackgroundColor = Color.Red };
            // A name used only by this test, so it cannot clash with entries that other code puts
            // in UIEnvironment's shared style registry.
            UIEnvironment.RegisterStyles("yggdrasil-test-red", new KeyValuePair<ControlState, IStyle>(ControlState.Normal, red));
            FlatStyle.ApplyStyles(box, UIEnvironment.GetStyles("yggdrasil-test-red"));
            Assert.Same(red, box.Styles[ControlState.Normal]);
            // An unknown style name returns the default theme.
            Assert.Same(UIEnvironment.DefaultTheme, UIEnvironment.GetStyles("yggdrasil-test-unknown"));

            // The overload that takes a single style applies it to every ControlState.
            FlatStyle.ApplyStyles(box, red);
            Assert.All(System.Enum.GetValues(typeof(ControlState)).Cast<ControlState>(), state => Assert.Same(red, box.Styles[state]));
        }
    }
}
