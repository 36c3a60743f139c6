using System;
using System.IO;
using Lust;
using Microsoft.Xna.Framework;
using SolnoLix.Core.Storage;
using Yggdrasil.Utilities;
using TimeSpan = System.TimeSpan;

namespace Yggdrasil.Core
{
    /// <summary>
    /// An abstract implementation of the game's state class.
    /// </summary>
    /// <typeparam name="TGameEngine">The type of the game engine.</typeparam>
    /// <typeparam name="TGameState">The type of the game's state object.</typeparam>
    public abstract class GameStateBase<TGameEngine, TGameState>
        where TGameEngine : GameEngineBase
        where TGameState : GameStateBase<TGameEngine, TGameState>, new()
    {
        /// <summary>
        /// Triggers when the game state (not scene) loads.
        /// </summary>
        public static event EventHandler GameStateLoaded;

        /// <summary>
        /// Triggers when the game state (not scene) unloads.
        /// </summary>
        public static event EventHandler GameStateUnloaded;

        /// <summary>
        /// The location.
        /// </summary>
        /// <value>The location.</value>
        public abstract string Location
        {
            get;
        }

        /// <summary>
        /// Gets or sets the game engine.
        /// </summary>
        /// <value>The game engine.</value>
        protected TGameEngine GameEngine
        { get; set; }

        /// <summary>
        /// Gets or sets the state values.
        /// </summary>
        /// <value>The state values.</value>
        protected NamedObjectCollection StateValues
        { get; set; }

        protected Random Random
        { get; private set; }

        /// <summary>
        /// Gets or sets the current game save description.
        /// </summary>
        /// <value>The current game save description.</value>
        protected GameSaveDescription CurrentGameSave
        { get; set; }

        /// <summary>
        /// Gets or sets the time played.
        /// </summary>
        /// <value>The time played.</value>
        protected double TimePlayed
        { get; set; }

        /// <summary>
        /// Gets or sets the game save extension.
        /// </summary>
        /// <value>The game save extension.</value>
        public static string GameSaveExtension
        { get; set; }

        /// <summary>
        /// Gets or sets the game save key.
        /// </summary>
        /// <value>The game save key.</value>
        public static string GameSaveKey
        { get; set; }

        /// <summary>
        /// Gets or sets the supported save versions.
        /// </summary>
        /// <value>The supported save versions.</value>
        public static FileVersion[] SupportedSaveVersion
        { get; set; }

        /// <summary>
        /// Gets or sets the current save version.
        /// </summary>
        /// <value>The current save version.</value>
        public static FileVersion CurrentSaveVersion
        { get; set; }

        /// <summary>
        /// Gets the singleton.
        /// </summary>
        /// <value>The singleton.</value>
        protected internal static TGameState Singleton
        {
            get
            {
                // Created lazily through the parameterless constructor, which leaves GameEngine
                // unset until OnNewGame or OnLoadGame assigns it.
                if (singleton == null)
                    singleton = new TGameState();
                return singleton;
            }
        }

        /// <summary>
        /// An instance of the <typeparamref name="TGameState"/> type to load the game state from a game save file.
        /// </summary>
        private static TGameState singleton = default(TGameState);

        /// <summary>
        /// Initializes a new instance of the <see cref="GameStateBase{TGameEngine, TGameState}"/> class.
        /// </summary>
        protected GameStateBase()
        {
            StateValues = new NamedObjectCollection();
            CurrentGameSave = new GameSaveDescription();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GameStateBase{TGameEngine, TGameState}"/> class.
        /// </summary>
        /// <param name="gameEngine">The game engine.</param>
        /// <param name="saveDescription">The save description.</param>
        protected GameStateBase(TGameEngine gameEngine, GameSaveDescription saveDescription)
        {
            GameEngine = gameEngine;
            StateValues = new NamedObjectCollection();
            // A null description is replaced with an empty one, so CurrentGameSave is never null
            // after this constructor.
            CurrentGameSave = saveDescription ?? new GameSaveDescription();
        }

        /// <summary>
        /// Reads the game state from a save file.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns>A overriden <see cref="GameSaveDescription"/> which contains the save file's version, name, and location.</returns>
        protected virtual GameSaveDescription ReadSaveState(BinaryReader reader)
        {
            // Skip the game save key.
            reader.ReadString();

            var saveDescription = new GameSaveDescription {
                Version = new FileVersion(reader.ReadString()),
                SaveName = reader.ReadString(),
                Location = reader.ReadString(),
                TimePlayed = new TimeSpan(reader.ReadInt64())
            };

            // Bootstrap the game settings.
            Settings.Load(reader);

            // Load the game engine with certain settings from this file save.
            GameEngine.ScreenOverlayColor = Color.FromNonPremultiplied(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());

            // Bootstrap the state values.
            StateValues = NamedObjectCollection.Deserialize(reader);

            return saveDescription;
        }

        /// <summary>
        /// Writes the game state to a game save file.
        /// </summary>
        /// <param name="writer"></param>
        protected virtual void WriteSaveState(BinaryWriter writer)
        {
            // The field order here must mirror ReadSaveState: key, version, name, location, ticks,
            // settings block, overlay RGBA bytes, then state values.
            writer.Write(GameSaveKey);
            writer.Write(CurrentSaveVersion.ToString());
            writer.Write(CurrentGameSave.SaveName);
            writer.Write(this.Location);
            // Seconds are stored as TimeSpan ticks, e.g. 90.5 s becomes 905000000. OnLoadGame
            // converts them back through TotalSeconds.
            writer.Write(TimeSpan.FromSeconds(TimePlayed).Ticks);

            Settings.Save(writer);
            writer.Write(GameEngine.ScreenOverlayColor.R);
            writer.Write(GameEngine.ScreenOverlayColor.G);
            writer.Write(GameEngine.ScreenOverlayColor.B);
            writer.Write(GameEngine.ScreenOverlayColor.A);

            NamedObjectCollection.Serialize(writer, StateValues);
        }


        /// <summary>
        /// Called when a new game state is created.
        /// </summary>
        /// <param name="gameEngine">The game engine.</param>
        protected virtual void OnNewGame(TGameEngine gameEngine)
        {
            this.GameEngine = gameEngine;
        }

        /// <summary>
        /// Called when a saved game state is loaded.
        /// </summary>
        /// <param name="gameEngine">The game engine.</param>
        /// <param name="saveDescription">The save description.</param>
        protected virtual void OnLoadGame(TGameEngine gameEngine, GameSaveDescription saveDescription)
        {
            // GameEngine must be set before ReadSaveState runs, because that method writes the
            // overlay color to it.
            this.GameEngine = gameEngine;
            this.CurrentGameSave = saveDescription;

            using (FileStream stream = new FileStream(saveDescription.FilePath, FileMode.Open))
            using (BinaryReader reader = new BinaryReader(stream))
                TimePlayed = ReadSaveState(reader).TimePlayed.TotalSeconds;
        }
        /// <summary>
        /// Called when the game state is saved.
        /// </summary>
        /// <param name="saveName">The save's name.  If <c>null</c>, uses the <see cref="CurrentGameSave"/>'s name.</param>
        /// <param name="filePath">The file path.  If <c>null</c>, uses the <see cref="CurrentGameSave"/>'s file path.</param>
        protected virtual void OnSaveGame(string saveName, string filePath)
        {
            // The new name and path are applied only when both are non-blank. Otherwise the
            // current save's name and path are reused.
            if (!string.IsNullOrWhiteSpace(saveName) && !string.IsNullOrWhiteSpace(filePath)) {
                this.CurrentGameSave.SaveName = saveName;
                this.CurrentGameSave.FilePath = filePath;
            }

            // Any existing file at the path is removed first, so the save replaces it entirely.
            if (File.Exists(this.CurrentGameSave.FilePath))
                File.Delete(this.CurrentGameSave.FilePath);

            using (FileStream stream = new FileStream(this.CurrentGameSave.FilePath, FileMode.Create))
            using (BinaryWriter writer = new BinaryWriter(stream))
                WriteSaveState(writer);
        }

        /// <summary>
        /// Called when the game state is unloaded (i.e., after the game ends).
        /// </summary>
        protected virtual void Unload()
        { }
    
        /// <summary>
        /// Updates the game state (not scene).
        /// </summary>
        protected void UpdateState(float delta)
        { }

        /// <summary>
        /// Called when the game state is loaded.
        /// </summary>
        protected void OnLoad()
        {
            // Static events exist once per closed generic type, so handlers only see states of
            // this TGameState. The sender is this instance.
            if (GameStateLoaded != null)
                GameStateLoaded(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the game state is unloaded.
        /// </summary>
        protected void OnUnload()
        {
            if (GameStateUnloaded != null)
                GameStateUnloaded(this, EventArgs.Empty);
        }
    }
}
