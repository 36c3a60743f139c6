/*
 * Keeps an ordered stack of screens, with the last one topmost, and drives their content loading,
 * input, updating and drawing. LoadContent marks the manager as initialized. After that, newly
 * added screens load at once and removed ones unload. Update walks the visible screens from the
 * top down, so only the topmost receives input and the lower ones learn whether they are covered.
 */
using System.Collections.Generic;
using System.Linq;

namespace Yggdrasil.Core
{
	public sealed class GameScreenManager
	{
		private bool isInitialized = false;

		/// <summary>
		/// screensToUpdate is a per-frame working copy, so screens can be added or removed during
		/// an update; RemoveScreen also drops a screen from it, so a removed screen is not updated
		/// later in that frame.
		/// </summary>
		private List<GameScreenBase> screens = null, screensToUpdate = null;

		public GameEngineBase GameEngine
		{
			get; private set;
		}

		public int Count
		{
			get
			{
				return screens.Count;
			}
		}

		public GameScreenManager(GameEngineBase gameEngine)
		{
			GameEngine = gameEngine;
			screens = new List<GameScreenBase>();
			screensToUpdate = new List<GameScreenBase>();
		}

		public void LoadContent()
		{
			foreach (var screen in screens)
			{
				screen.Initialize(GameEngine);
				screen.LoadContent();
			}

			isInitialized = true;
		}

		public void UnloadContent()
		{
			foreach (var screen in screens)
				screen.UnloadContent();

			isInitialized = false;
		}

		public void AddScreen(GameScreenBase screen)
		{
			screens.Add(screen);
			screen.Initialize(GameEngine);

			if (isInitialized)
				screen.LoadContent();
		}

		public void RemoveScreen(GameScreenBase screen)
		{
			if (isInitialized)
				screen.UnloadContent();

			screens.Remove(screen);
			screensToUpdate.Remove(screen);
		}

		public void Clear()
		{
			if (isInitialized)
			{
				foreach (var screen in screens)
					screen.UnloadContent();
			}

			screens.Clear();
			screensToUpdate.Clear();
		}

		/// <summary>
		/// Only the topmost initialized screen gets input, because the loop stops after the first
		/// one it finds.
		/// </summary>
		public void HandleInput(float delta)
		{
			for (var i = screens.Count - 1; i >= 0; i--)
			{
				var screen = screens[i];

				if (screen == null || !screen.IsInitialized)
					continue;

				screen.HandleInput(delta);

				break;
			}
		}

		public void Update(float delta)
		{
			screensToUpdate.Clear();

			foreach (var screen in screens)
			{
				if (!screen.IsVisible)
					continue;

				screensToUpdate.Add(screen);
			}

			var isWindowActive = GameEngine.IsActive;
			var isCoveredByPopup = false;

			while (screensToUpdate.Count > 0)
			{
				var screen = screensToUpdate.Last();

				screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

				if (screen.IsInitialized)
					screen.Update(delta, isCoveredByPopup);

				if (isWindowActive)
				{
					if (screen.IsInitialized)
						screen.HandleInput(delta);

					isWindowActive = false;
				}

				// Once any non-popup screen has been updated, every screen beneath it is told it
				// is covered; a popup leaves the flag unchanged.
				if (!screen.IsPopup)
					isCoveredByPopup = true;
			}
		}

		public void Draw()
		{
			// Iterates over a copy, so a screen's Draw may change the list.
			foreach (var screen in screens.ToArray())
			{
				if (!screen.IsVisible || !screen.IsInitialized)
					continue;

				screen.Draw();
			}
		}
	}
}
