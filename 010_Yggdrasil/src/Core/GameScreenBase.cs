/*
 * Base class for screens driven through a lifecycle: the constructor makes the screen visible,
 * Initialize stores the engine, LoadContent marks it initialized, and HandleInput, Update, Draw
 * and UnloadContent are empty hooks for subclasses. The Content, Renderer, AudioManager,
 * ScreenManager, TaskManager and ScriptVM properties read straight through GameEngine, so they can
 * only be used after Initialize has run.
 */
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Pride;
using Scribe;

using SolnoLix.Core.Extensions;
using SolnoLix.Core.Utilities;

namespace Yggdrasil.Core
{
	public abstract class GameScreenBase
	{
		internal bool IsInitialized
		{
			get;
			set;
		}

		public virtual GameEngineBase GameEngine
		{
			get;
			protected set;
		}

		public ContentManager Content
		{
			get
			{
				return GameEngine.Content;
			}
		}

		public Renderer Renderer
		{
			get
			{
				return GameEngine.Renderer;
			}
		}

		public AudioManager AudioManager
		{
			get
			{
				return GameEngine.AudioManager;
			}
		}

		public GameScreenManager ScreenManager
		{
			get
			{
				return GameEngine.ScreenManager;
			}
		}

		public TaskManager TaskManager
		{
			get
			{
				return GameEngine.TaskManager;
			}
		}

		public VirtualMachine ScriptVM
		{
			get
			{
				return GameEngine.ScriptVM;
			}
		}

		public virtual bool IsPopup
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsVisible
		{
			get;
			set;
		}

		protected GameScreenBase()
		{
			IsVisible = true;
		}

		public virtual void Initialize(GameEngineBase gameEngine)
		{
			GameEngine = gameEngine;
		}

		/// <summary>
		/// Overrides must call this base method, or IsInitialized stays false.
		/// </summary>
		public virtual void LoadContent()
		{
			IsInitialized = true;
		}

		public virtual void HandleInput(float delta) { }

		public virtual void Update(float delta, bool isCovered) { }

		public virtual void Draw() { }

		public virtual void UnloadContent() { }
	}
}
