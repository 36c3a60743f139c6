/*
 * Hosts the game loop on top of the XNA-style Game class: it owns the renderer, audio, screen and
 * task managers, script VM and profiler, and drives them each frame. The constructor builds these
 * objects and picks an input scheme. Initialize sets up the renderer and UI before the base class
 * loads content, and LoadContent then loads renderer and screen content and sizes a screenshot
 * target to the back buffer. Update and Draw pass each frame to tasks, input, screens and the UI
 * in a fixed order, and Draw can divert one frame into the screenshot target. Exiting sets a flag
 * that stops both loops and writes a profiling report.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Pride;
using Lust;
using System.IO;
using Yggdrasil.Utilities;
using Scribe;
using Wrath;
using SolnoLix.Core.Utilities;
using SolnoLix.Core;
using Yggdrasil.Utilities.Profiling;
using Yggdrasil.UI;

namespace Yggdrasil.Core
{
    public class GameEngineBase : Game
    {
        private InputScheme selectedInputScheme;
        /// <summary>
        /// Fraction of the screen size used to inset the safe areas below, set to 0.1 by the
        /// constructor.
        /// </summary>
        private float safeAreaScale;

        public static object Activity { get { return null; } }
        public static Platform CurrentPlatform { get { return Platform.PC; } }

        protected RenderTarget2D ScreenshotRenderTarget { get; private set; }
        protected bool TakeScreenshot { get; set; }

        public GraphicsDeviceManager GraphicsDeviceManager { get; private set; }
        public AudioManager AudioManager { get; private set; }
        public Renderer Renderer { get; private set; }
        public GameScreenManager ScreenManager { get; private set; }
        public TaskManager TaskManager { get; private set; }
        public VirtualMachine ScriptVM { get; private set; }
        public float TotalTimePlayed { get; private set; }

        public Color ClearColor { get; set; }
        public Color ScreenOverlayColor { get; set; }
        public int ScreenWidth { get { return GraphicsDevice.Viewport.Width; } }
        public int ScreenHeight { get { return GraphicsDevice.Viewport.Height; } }
        public Point Resolution { get { return new Point(ScreenWidth, ScreenHeight); } }
        public Rectangle ScreenRectangle { get { return new Rectangle(0, 0, ScreenWidth, ScreenHeight); } }

        /// <summary>
        /// A new value is stored and passed to SafeAreaScaleChanged; assigning the current value
        /// again changes nothing and raises no callback.
        /// </summary>
        public float SafeAreaScale
        {
            get { return safeAreaScale; }
            set
            {
                if (safeAreaScale != value)
                {
                    safeAreaScale = value;
                    if (SafeAreaScaleChanged != null)
                        SafeAreaScaleChanged(value);
                }
            }
        }
        public Action<float> SafeAreaScaleChanged { get; set; }

        public Rectangle OuterSafeArea
        {
            get
            {
                // Half the scale is taken from each edge, e.g. at 800x480 and 0.1: X = 40, Y = 24,
                // giving a 720x432 rectangle centered on the screen.
                int X = (int)(ScreenWidth * (SafeAreaScale * 0.5f));
                int Y = (int)(ScreenHeight * (SafeAreaScale * 0.5f));
                return new Rectangle(X, Y, ScreenWidth - (X * 2), ScreenHeight - (Y * 2));
            }
        }
        public Rectangle InnerSafeArea
        {
            get
            {
                // The full scale is taken from each edge, e.g. at 800x480 and 0.1: X = 80, Y = 48,
                // giving 640x384; a scale of 0.5 or more leaves zero or negative size.
                int X = (int)(ScreenWidth * SafeAreaScale);
                int Y = (int)(ScreenHeight * SafeAreaScale);
                return new Rectangle(X, Y, ScreenWidth - (X * 2), ScreenHeight - (Y * 2));
            }
        }

        /// <summary>
        /// The selected input scheme. Must be supported and initialized as the first scheme. Defaults to KeyboardAndMouse. 
        /// </summary>
        public InputScheme SelectedInputScheme
        {
            get { return selectedInputScheme; }
            // Unlike SafeAreaScale, this setter has no equality check, so the callback runs on
            // every assignment, even with the same scheme.
            set
            {
                selectedInputScheme = value;
                if (SelectedInputSchemeChanged != null)
                    SelectedInputSchemeChanged(SelectedInputScheme);
            }
        }
        /// <summary>
        /// Called when SelectedInputScheme changes.
        /// </summary>
        public Action<InputScheme> SelectedInputSchemeChanged { get; set; }

        /// <summary>
        /// The name of the folder under the local user's folder where saved game data is persisted. Defaults to "My Games".
        /// </summary>
        public virtual string DataFolderPath { get { return "My Games"; } }

        /// <summary>
        /// Whether or not the game is exiting.
        /// </summary>
        public bool IsExiting { get; private set; }
        /// <summary>
        /// The profile manager used to manage the game's profiling entries.
        /// </summary>
        public ProfileManager ProfileManager { get; private set; }

        public GameEngineBase(int preferredBackBufferWidth = 800, int preferredBackBufferHeight = 480, Type contentManagerType = null)
            : base()
        {
            selectedInputScheme = InputScheme.KeyboardAndMouse;
            safeAreaScale = 0.1f;
            SafeAreaScale = 0.1f;

            ScreenManager = new GameScreenManager(this);
            TaskManager = new TaskManager();
            ScriptVM = new VirtualMachine();

            GraphicsDeviceManager = new GraphicsDeviceManager(this)
            {
                PreferredBackBufferWidth = preferredBackBufferWidth,
                PreferredBackBufferHeight = preferredBackBufferHeight,
            };
            GraphicsDeviceManager.SupportedOrientations = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;
            Renderer = new Renderer();

            // The given type needs a constructor that accepts the service provider; without a
            // type, the base class's default content manager is kept.
            if (contentManagerType != null)
                Content = (ContentManager)Activator.CreateInstance(contentManagerType, Services);
            Content.RootDirectory = "Content";

            ClearColor = Color.Black;
            ScreenOverlayColor = Color.FromNonPremultiplied(0, 0, 0, 0);

            // A gamepad is chosen only when it is reported both supported and connected at
            // construction time; otherwise keyboard and mouse are used.
            if (IsInputSchemeSupported(InputScheme.GamePad) && InputManager.PlayerOneGamePad.IsConnected)
                SelectedInputScheme = InputScheme.GamePad;
            else
            {
                SelectedInputScheme = InputScheme.KeyboardAndMouse;
            }

            AudioManager = new AudioManager(this);
            ProfileManager = new ProfileManager();
        }

        protected override void Initialize()
        {
            // Both run before base.Initialize because the base call goes on to LoadContent, which
            // uses the renderer.
            Renderer.Initialize(this);
            UIEnvironment.Initialize(this);
            base.Initialize();
            RuntimeLog.LogInformation("Game engine initialized.");
        }
        protected override void LoadContent()
        {
            Renderer.LoadContent();
            ScreenManager.LoadContent();

            // Created once, at the back buffer size current at load time, and used only when
            // TakeScreenshot is set.
            ScreenshotRenderTarget = new RenderTarget2D(GraphicsDevice, GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight);

            base.LoadContent();
        }
        protected override void UnloadContent()
        {
            // Each object is checked for null because all four are cleared below, so a later call
            // skips what was already released.
            if (Renderer != null)
                Renderer.UnloadContent();
            if (ScreenManager != null)
                ScreenManager.UnloadContent();
            if (ScreenshotRenderTarget != null)
                ScreenshotRenderTarget.Dispose();
            if (AudioManager != null)
            {
                AudioManager.Unload();
                AudioManager.Dispose();
            }

            Renderer = null;
            ScreenManager = null;
            ScreenshotRenderTarget = null;
            AudioManager = null;

            base.UnloadContent();
        }
        protected override void Update(GameTime gameTime)
        {
            // Once OnExiting has set the flag, no further frame updates reach the managers.
            if (IsExiting)
                return;

            // Base game components update first, then tasks, then input, so screens and UI in the
            // same frame see freshly polled input.
            base.Update(gameTime);

            // Elapsed game time in seconds is the single delta handed to every subsystem this
            // frame.
            float delta = (float)gameTime.ElapsedGameTime.TotalSeconds;
            TaskManager.Update(delta);
            InputManager.Update(delta);

            ScreenManager.Update(delta);
            UIEnvironment.HandleInput(delta);
            UIEnvironment.Update(delta);

            // update internal data
            if (IsActive)
                TotalTimePlayed += delta;
        }
        protected override void Draw(GameTime gameTime)
        {
            if (IsExiting)
                return;

            // For a screenshot frame, the whole scene is first drawn into the off-screen target
            // instead of the back buffer.
            if (TakeScreenshot)
                GraphicsDevice.SetRenderTarget(ScreenshotRenderTarget);
            
            GraphicsDevice.Clear(ClearColor);

            // draw screens:
            ScreenManager.Draw();

            // draw UI:
            UIEnvironment.Draw();

            // The overlay is skipped for alpha of 8 or less out of 255, so an almost transparent
            // overlay costs no extra draw.
            if (ScreenOverlayColor.A > 8)
            {
                Renderer.Begin(0f, 0f);
                Renderer.DrawFilledRectangle(0f, 0f, ScreenWidth, ScreenHeight, ScreenOverlayColor);
                Renderer.End();
            }

            if (TakeScreenshot)
            {
                // The back buffer has to be bound again before saving, and the scene is then
                // redrawn because this frame's drawing went only into the screenshot target.
                GraphicsDevice.SetRenderTarget(null);
                SaveScreenshot();
                GraphicsDevice.Clear(ClearColor);
                ScreenManager.Draw();
                UIEnvironment.Draw();
                if (ScreenOverlayColor.A > 8)
                {
                    Renderer.Begin(0f, 0f);
                    Renderer.DrawFilledRectangle(0f, 0f, ScreenWidth, ScreenHeight, ScreenOverlayColor);
                    Renderer.End();
                }
            }

            base.Draw(gameTime);
        }

        protected void SaveScreenshot()
        {
            DateTime dt = DateTime.Now;
            string ext = ".png";
            string outputLocation = DataFolder.Screenshots.GetFullPath(true, this);
            // The file name comes from local time to the second plus ".png"; two shots in the same
            // second share a name.
            string outputPath = String.Format("{0}{1}", Path.Combine(outputLocation, dt.ToString("ddMMMMyyyy_HHmmss")), ext);

            if (!Directory.Exists(outputLocation))
                Directory.CreateDirectory(outputLocation);

            // FileMode.Create overwrites an existing file, so a second shot in the same second
            // replaces the first.
            using (Stream output = new FileStream(outputPath, FileMode.Create))
            {
                ScreenshotRenderTarget.SaveAsPng(output, ScreenshotRenderTarget.Width, ScreenshotRenderTarget.Height);
            }
            // Runs after the stream is closed, so overrides receive the path of a complete file.
            OnScreenshotTaken(outputPath);

            // The flag is cleared only after a successful save, so each request captures one
            // frame; if writing throws, the flag stays set.
            TakeScreenshot = false;
        }
        protected virtual void OnScreenshotTaken(string outputPath)
        {
        }


        protected override void OnExiting(object sender, EventArgs args)
        {
            // Set before anything else so that Update and Draw return early from here on.
            IsExiting = true;
            base.OnExiting(sender, args);

            RuntimeLog.LogInformation("Game exiting");
            // The report is written as ProfileReport.xml, relative to the process's working
            // directory.
            ProfileManager.CreateXmlReport().Save("ProfileReport.xml");
        }

        /// <summary>
        /// Returns true if the input is supported; otherwise false.
        /// </summary>
        public bool IsInputSchemeSupported(InputScheme scheme)
        {
            if (scheme == InputScheme.Touch)
            {
                if (InputManager.TouchPanel.IsSupported)
                    return false;
                return false;
            }
            else if (scheme == InputScheme.GamePad)
            {
                // A supported gamepad counts only while connected, so an unplugged pad yields
                // false.
                if (InputManager.PlayerOneGamePad.IsSupported)
                    return InputManager.PlayerOneGamePad.IsConnected;
                return false;
            }
            else if (scheme == InputScheme.KeyboardAndMouse)
                return InputManager.Mouse.IsSupported && InputManager.Keyboard.IsSupported;
            // Any scheme not handled above is treated as unsupported.
            return false;
        }
    }
}
