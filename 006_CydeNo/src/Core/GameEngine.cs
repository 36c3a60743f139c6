/*
 * Sets up a 1280x720 game and its lifetime hooks. The constructor creates the keybinding
 * collection, camera and notification manager. Initialize binds keyboard and gamepad input to
 * player actions, wires scripting and movement callbacks, applies saved audio settings and loads
 * the player profile. LoadContent registers the two arrow-button styles, writes a default profile
 * when none exists, and then opens the title screen. OnExiting leaves any active lobby before the
 * base shutdown runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SolnoLix.Core.Extensions;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CydeNo.Properties;
using CydeNo.Screens;
using CydeNo.Utilities;
using Wrath;
using Yggdrasil.Components;
using Yggdrasil.Core;
using Yggdrasil.UI;
using Yggdrasil.Utilities;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace CydeNo.Core
{
  /// <summary>
  /// A game engine for CydeNo.
  /// </summary>
  public class GameEngine : GameEngineBase
  {
    /// <summary>
    /// Gets or sets the range the enemy has to be within to be
    /// able to see the player.
    /// </summary>
    public static float EnemyViewDistance = 160f;

    /// <summary>
    /// Gets or sets the angle the enemy can see out of.
    /// </summary>
    public static int EnemyViewingAngle = 45;

    /// <summary>
    /// Gets the keybindings the player uses to trigger different actions.
    /// </summary>
    public KeybindingCollection<PlayerAction> Keybindings { get; private set; }

    /// <summary>
    /// Gets or sets the current camera.
    /// </summary>
    public Lust.ICamera Camera { get; set; }

    /// <summary>
    /// Gets or sets the current lobby, null if there is none.
    /// </summary>
    public ILobby CurrentLobby { get; set; }

    /// <summary>
    /// Gets or sets the current player profile.
    /// </summary>
    public PlayerProfile Profile { get; set; }

    /// <summary>
    /// Gets or sets whether free roam command is enabled on the engine
    /// </summary>
    public bool FreeMoveEnabled { get; set; }

    /// <summary>
    /// Gets the game's script proxy.
    /// </summary>
    public ScriptProxy ScriptProxy { get; private set; }

    /// <summary>
    /// Gets the object controlling notifications.
    /// </summary>
    public NotificationManager NotificationManager { get; private set; }

    public bool WaitingForInformation { get; set; }

    /// <summary>
    /// Gets the path to the folder where the game's data is stored.
    /// </summary>
    public override string DataFolderPath
    {
      // Path.Combine appends the game's own subfolder to the base path with the platform
      // separator, so a base path of X becomes X/CydeNo on Linux.
      get { return Path.Combine(base.DataFolderPath, "CydeNo"); }
    }

    /// <summary>
    /// Gets the version of the game.
    /// </summary>
    public static string VersionKey
    {
      // Nothing is cached here: every read asks the helper for the assembly version again.
      get { return CydeNo.Utilities.Helper.GetAssemblyVersion(); }
    }

    /// <summary>
    /// Intializes a new instance of the <see cref="GameEngine" /> class.
    /// </summary>
    public GameEngine()
      : base(1280, 720)
    {
      // Created in the constructor so the collection already exists when Initialize fills it with
      // bindings.
      this.Keybindings = new KeybindingCollection<PlayerAction>();
      // The default is a 2D camera, but the public setter lets another camera implementation
      // replace it.
      this.Camera = new Lust.Camera2D();

      // The private setter means this manager is the only instance for the engine's lifetime.
      this.NotificationManager = new NotificationManager();
    }

    /// <summary>
    /// Initializes the game.
    /// </summary>
    protected override void Initialize()
    {
      // The base setup runs before any bindings, audio settings or profile loading below.
      base.Initialize();

      this.IsMouseVisible = true;

      // Keyboard and gamepad keybindings
      this.Keybindings.BindKey(PlayerAction.MoveUp, Keys.Up);
      // Each action gets one keyboard key and can also get several gamepad buttons, so upward
      // movement responds to both the left thumbstick and the D-pad.
      this.Keybindings.BindGamePadButton(PlayerAction.MoveUp, Microsoft.Xna.Framework.Input.Buttons.LeftThumbstickUp);
      this.Keybindings.BindGamePadButton(PlayerAction.MoveUp, Microsoft.Xna.Framework.Input.Buttons.DPadUp);

      this.Keybindings.BindKey(PlayerAction.MoveRight, Keys.Right);
      this.Keybindings.BindGamePadButton(PlayerAction.MoveRight, Microsoft.Xna.Framework.Input.Buttons.LeftThumbstickRight);
      this.Keybindings.BindGamePadButton(PlayerAction.MoveRight, Microsoft.Xna.Framework.Input.Buttons.DPadRight);

      this.Keybindings.BindKey(PlayerAction.MoveDown, Keys.Down);
      this.Keybindings.BindGamePadButton(PlayerAction.MoveDown, Microsoft.Xna.Framework.Input.Buttons.LeftThumbstickDown);
      this.Keybindings.BindGamePadButton(PlayerAction.MoveDown, Microsoft.Xna.Framework.Input.Buttons.DPadDown);

      this.Keybindings.BindKey(PlayerAction.MoveLeft, Keys.Left);
      this.Keybindings.BindGamePadButton(PlayerAction.MoveLeft, Microsoft.Xna.Framework.Input.Buttons.LeftThumbstickLeft);
      this.Keybindings.BindGamePadButton(PlayerAction.MoveLeft, Microsoft.Xna.Framework.Input.Buttons.DPadLeft);

      this.Keybindings.BindKey(PlayerAction.Attack, Keys.RightAlt);
      this.Keybindings.BindGamePadButton(PlayerAction.Attack, Microsoft.Xna.Framework.Input.Buttons.X);

      this.Keybindings.BindKey(PlayerAction.Tool, Keys.RightControl);
      this.Keybindings.BindGamePadButton(PlayerAction.Tool, Microsoft.Xna.Framework.Input.Buttons.Y);

      this.Keybindings.BindKey(PlayerAction.Accept, Keys.Enter);
      this.Keybindings.BindGamePadButton(PlayerAction.Accept, Microsoft.Xna.Framework.Input.Buttons.A);

      this.Keybindings.BindKey(PlayerAction.Cancel, Keys.RightShift);
      this.Keybindings.BindGamePadButton(PlayerAction.Cancel, Microsoft.Xna.Framework.Input.Buttons.B);

      this.Keybindings.BindKey(PlayerAction.Stats, Keys.Tab);
      this.Keybindings.BindGamePadButton(PlayerAction.Stats, Microsoft.Xna.Framework.Input.Buttons.Back);

      this.Keybindings.BindKey(PlayerAction.Menu, Keys.Escape);
      this.Keybindings.BindGamePadButton(PlayerAction.Menu, Microsoft.Xna.Framework.Input.Buttons.Start);

      this.Keybindings.BindKey(PlayerAction.PreviousScreen, Keys.LeftShift);
      this.Keybindings.BindGamePadButton(PlayerAction.PreviousScreen, Microsoft.Xna.Framework.Input.Buttons.LeftTrigger);

      this.Keybindings.BindKey(PlayerAction.NextScreen, Keys.RightShift);
      this.Keybindings.BindGamePadButton(PlayerAction.NextScreen, Microsoft.Xna.Framework.Input.Buttons.RightTrigger);

      // The console action has a keyboard binding only, with no gamepad button.
      this.Keybindings.BindKey(PlayerAction.Console, Keys.Delete);

      // The proxy receives this engine instance, so it is only created once the engine's own state
      // above has been set up.
      this.ScriptProxy = new ScriptProxy(this);

      // These are static hooks on the component type, so they apply to every four-way input
      // component in the process, not just to one entity.
      FourWayInputComponent.EntityMoving = CydeNo.Utilities.Helper.EntityMoving;
      FourWayInputComponent.EntityStoppedMoving = CydeNo.Utilities.Helper.EntityStoppedMoving;

      // The user settings live under the local application data folder (~/.local/share on Linux): it must exist before they are first read.
      Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
      // The stored level is a percentage. A value of 75 becomes 0.75, and a disabled setting
      // forces 0 whatever level is stored.
      this.AudioManager.MasterMusicVolume = Properties.Settings.Default.MusicEnabled ? Properties.Settings.Default.MusicLevel / 100f : 0;
      this.AudioManager.MasterSoundEffectVolume = Properties.Settings.Default.SoundEffectsEnabled ? Properties.Settings.Default.SoundEffectsLevel / 100f : 0f;

      // Load profile.
      this.Profile = PlayerProfile.ReadFromFile(DataFolder.Data.GetFullPath("profile.sip", true, this));

      // Equipped item instances in the saved profile carry an item id. This loop swaps each one
      // for the full Item asset from the content pipeline.
      foreach (var character in this.Profile.Characters)
      {
        // Every value of the EquipmentSlot enum is visited, so new slots are covered without
        // changing this loop.
        foreach (var slot in (EquipmentSlot[])Enum.GetValues(typeof(EquipmentSlot)))
        {
          var itemInstance = character.Equipment.GetSlot(slot);

          // Empty slots return null and are skipped. An id such as wood_sword is loaded under the
          // Data/ content path, the same form the default profile uses.
          if (itemInstance != null)
            itemInstance.Data = this.Content.Load<Item>(itemInstance.Data.ItemId.EnsurePrefixed("Data/", false));
        }
      }
    }

    /// <summary>
    /// Loads the game's content.
    /// </summary>
    protected override void LoadContent()
    {
      // The base content loads before the styles below pull the ui texture through the content
      // manager.
      base.LoadContent();

      // All five control states share one identical style, so the button looks the same when
      // hovered, selected, active or disabled. The 32x32 tile at (64, 96) in Textures/ui is
      // stretched over the control, and the transparent text colour hides any label. The content
      // manager caches loaded assets, so the repeated loads return the already loaded texture.
      UIEnvironment.RegisterStyles("previous-button",
        new KeyValuePair<ControlState, IStyle>(ControlState.Normal, new TextureStyle { StyleTexture = this.Content.Load<Texture2D>("Textures/ui"), StyleTextureRegion = new Microsoft.Xna.Framework.Rectangle(64, 96, 32, 32), StyleDrawingMode = TextureStyleDrawingMode.Stretch, TextColor = Microsoft.Xna.Framework.Color.Transparent, BackgroundColor = Microsoft.Xna.Framework.Color.White }),
        new KeyValuePair<ControlState, IStyle>(ControlState.Hover, new TextureStyle { StyleTexture = this.Content.Load<Texture2D>("Textures/ui"), StyleTextureRegion = new Microsoft.Xna.Framework.Rectangle(64, 96, 32, 32), StyleDrawingMode = TextureStyleDrawingMode.Stretch, TextColor = Microsoft.Xna.Framework.Color.Transparent, BackgroundColor = Microsoft.Xna.Framework.Color.White }),
        new KeyValuePair<ControlState, IStyle>(ControlState.Selected, new TextureStyle { StyleTexture = this.Content.Load<Texture2D>("Textures/ui"), StyleTextureRegion = new Microsoft.Xna.Framework.Rectangle(64, 96, 32, 32), StyleDrawingMode = TextureStyleDrawingMode.Stretch, TextColor = Microsoft.Xna.Framework.Color.Transparent, BackgroundColor = Microsoft.Xna.Framework.Color.White }),
        new KeyValuePair<ControlState, IStyle>(ControlState.Active, new TextureStyle { StyleTexture = this.Content.Load<Texture2D>("Textures/ui"), StyleTextureRegion = new Microsoft.Xna.Framework.Rectangle(64, 96, 32, 32), StyleDrawingMode = TextureStyleDrawingMode.Stretch, TextColor = Microsoft.Xna.Framework.Color.Transparent, BackgroundColor = Microsoft.Xna.Framework.Color.White }),
        new KeyValuePair<ControlState, IStyle>(ControlState.Disabled, new TextureStyle { StyleTexture = this.Content.Load<Texture2D>("Textures/ui"), StyleTextureRegion = new Microsoft.Xna.Framework.Rectangle(64, 96, 32, 32), StyleDrawingMode = TextureStyleDrawingMode.Stretch, TextColor = Microsoft.Xna.Framework.Color.Transparent, BackgroundColor = Microsoft.Xna.Framework.Color.White }));

      // This style matches the previous button except for the source tile, the neighbouring 32x32
      // region at x = 96.
      UIEnvironment.RegisterStyles("next-button",
        new KeyValuePair<ControlState, IStyle>(ControlState.Normal, new TextureStyle { StyleTexture = this.Content.Load<Texture2D>("Textures/ui"), StyleTextureRegion = new Microsoft.Xna.Framework.Rectangle(96, 96, 32, 32), StyleDrawingMode = TextureStyleDrawingMode.Stretch, TextColor = Microsoft.Xna.Framework.Color.Transparent, BackgroundColor = Microsoft.Xna.Framework.Color.White }),
        new KeyValuePair<ControlState, IStyle>(ControlState.Hover, new TextureStyle { StyleTexture = this.Content.Load<Texture2D>("Textures/ui"), StyleTextureRegion = new Microsoft.Xna.Framework.Rectangle(96, 96, 32, 32), StyleDrawingMode = TextureStyleDrawingMode.Stretch, TextColor = Microsoft.Xna.Framework.Color.Transparent, BackgroundColor = Microsoft.Xna.Framework.Color.White }),
        new KeyValuePair<ControlState, IStyle>(ControlState.Selected, new TextureStyle { StyleTexture = this.Content.Load<Texture2D>("Textures/ui"), StyleTextureRegion = new Microsoft.Xna.Framework.Rectangle(96, 96, 32, 32), StyleDrawingMode = TextureStyleDrawingMode.Stretch, TextColor = Microsoft.Xna.Framework.Color.Transparent, BackgroundColor = Microsoft.Xna.Framework.Color.White }),
        new KeyValuePair<ControlState, IStyle>(ControlState.Active, new TextureStyle { StyleTexture = this.Content.Load<Texture2D>("Textures/ui"), StyleTextureRegion = new Microsoft.Xna.Framework.Rectangle(96, 96, 32, 32), StyleDrawingMode = TextureStyleDrawingMode.Stretch, TextColor = Microsoft.Xna.Framework.Color.Transparent, BackgroundColor = Microsoft.Xna.Framework.Color.White }),
        new KeyValuePair<ControlState, IStyle>(ControlState.Disabled, new TextureStyle { StyleTexture = this.Content.Load<Texture2D>("Textures/ui"), StyleTextureRegion = new Microsoft.Xna.Framework.Rectangle(96, 96, 32, 32), StyleDrawingMode = TextureStyleDrawingMode.Stretch, TextColor = Microsoft.Xna.Framework.Color.Transparent, BackgroundColor = Microsoft.Xna.Framework.Color.White }));

      // The data folder must exist before the default profile file can be written into it.
      if (!Directory.Exists(DataFolder.Data.GetFullPath(true, this)))
        Directory.CreateDirectory(DataFolder.Data.GetFullPath(true, this));

      // The default profile is only created when no saved profile exists, so an existing profile
      // is never overwritten.
      if (!File.Exists(DataFolder.Data.GetFullPath("profile.sip", true, this)))
      {
        var profile = PlayerProfile.Default;

        // Replaces the equipment of the first character, which assumes the default profile
        // contains at least one character. That character starts with a wooden sword as weapon and
        // a crossbow as tool.
        profile.Characters[0].Equipment = new EquipmentSet
        {
          Weapon = new ItemInstance { Data = this.Content.Load<Item>("Data/wood_sword") },
          Tool = new ItemInstance { Data = this.Content.Load<Item>("Data/crossbow") }
        };

        profile.WriteToFile(DataFolder.Data.GetFullPath("profile.sip", true, this));
      }

      // The title screen is added last, after the styles it can use and the profile file are in
      // place.
      this.ScreenManager.AddScreen(new TitleScreen());
    }

    /// <summary>
    /// If a lobby is active, the game leaves it on shutdown before the base exit handling runs.
    /// </summary>
    protected override void OnExiting(object sender, EventArgs args)
    {
      if (this.CurrentLobby != null)
        this.CurrentLobby.LeaveLobby();

      base.OnExiting(sender, args);
    }
  }
}
