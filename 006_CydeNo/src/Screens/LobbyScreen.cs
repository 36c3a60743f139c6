/*
 * Runs the in-match map screen for the local player. Each frame it updates the lobby, every entity
 * and collision handling, then centres the camera on the local player's entity and clamps it to
 * the map edges. LoadContent must run before Update or Draw. It loads the shaders and fonts,
 * builds the collision manager, sets up the HUD panel and installs the notification handler. The
 * collision callbacks run trigger scripts, remove projectiles and apply damage. Input opens menus,
 * stats, console and help popups, activates nearby triggers and starts melee or tool attacks
 * through the engine's script proxy. Drawing splits the map into a lower tile pass, a Y-sorted
 * entity pass and a top tile pass, then overlays the HUD and player names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Pride;
using Scribe;
using CydeNo.Components;
using CydeNo.Core;
using CydeNo.UI;
using CydeNo.Utilities;
using Wrath;
using Yggdrasil;
using Yggdrasil.Components;
using Yggdrasil.Core;
using Yggdrasil.Mapping;
using Yggdrasil.UI;
using Yggdrasil.Utilities;

namespace CydeNo.Screens
{
	public sealed class LobbyScreen : MapScreen<GameEngine>
	{
		#region Variables

		// Systems:
		private BitmapFont uiFont = null;
		/// <summary>
		/// Kept as a field so the notification handler set in LoadContent can append messages to
		/// it.
		/// </summary>
		private NotificationHudControl notificationHudControl = null;
		/// <summary>
		/// Created in LoadContent; Update calls Process on it, so it stays null until LoadContent
		/// has run.
		/// </summary>
		private CollisionManager collisionManager = null;
		/// <summary>
		/// Used in Draw for the respawn countdown text.
		/// </summary>
		private BitmapFont respawnTimerFont = null;
		private BitmapFont messageFont = null;

		// Shader effects:
		private Effect dayNightEffect = null;
		private Effect basicEffect = null;
		/// <summary>
		/// Chosen in Draw in place of basicEffect while the local client is waiting to spawn.
		/// </summary>
		private Effect ghostEffect = null;
		#endregion

		#region Properties

		/// <summary>
		/// Root container for the HUD. It is created in the constructor so it already exists when
		/// LoadContent sets its bounds to the inner safe area.
		/// </summary>
		public Panel Panel { get; private set; }

		public override ICamera Camera { get { return Engine.Camera; } }

		public override bool FreeMove { get { return false; } }
		/// <summary>
		/// Map data is read from the current lobby's map on every access, so these properties
		/// follow whatever map the lobby holds at that moment.
		/// </summary>
		public override Map SelectedMap { get { return Engine.CurrentLobby.Map.Tiles; } }

		public override TileSet SelectedTileSet { get { return Engine.CurrentLobby.Map.TileSet; } }

		public override int TileWidth { get { return Engine.CurrentLobby.Map.TileWidth; } }

		public override int TileHeight { get { return Engine.CurrentLobby.Map.TileHeight; } }
		#endregion

		#region Constructors

		public LobbyScreen()
		{
			Panel = new Panel();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Runs the key-press script of the first entity, in list order, that is within 32 units of
		/// the player's entity and in the direction the avatar faces. At most one script runs per
		/// call, so overlapping triggers are settled by list order, not by distance.
		/// </summary>
		private void ActivateNearestEntity(LobbyClient client)
		{
			Entity playerEntity = client.ControlledEntity;
			AvatarComponent playerAvatar = playerEntity.GetComponent<AvatarComponent>();

			for (int i = 0; i < Engine.CurrentLobby.Map.Entities.Count; i++)
			{
				Entity entity = Engine.CurrentLobby.Map.Entities[i];

				// Null slots are skipped, as is the player's own entity, which would otherwise
				// always be within range.
				if (entity == null || entity.Id == playerEntity.Id) continue;
				if ((entity.Position - playerEntity.Position).Length() > 32f) continue;
				if (!playerAvatar.IsFacing(entity.Position)) continue;

				TriggerableComponent triggerable = entity.Components.GetComponent<TriggerableComponent>();

				// Only KeyPress triggers with a non-blank script qualify; an entity that fails
				// this check does not stop the search.
				if (triggerable != null && triggerable.ActivationType == ActivationType.KeyPress &&
					!String.IsNullOrWhiteSpace(triggerable.ActivationScript))
				{
					ScriptThread scriptThread = Engine.ScriptVM.LoadChunk(triggerable.ActivationScript);
					// The script reaches the triggered entity and the activating player through
					// these two literals.
					scriptThread.SetLiteral("THIS_ENTITY", entity);
					scriptThread.SetLiteral("ACTIVATOR", playerEntity);
					Engine.ScriptVM.Run(scriptThread);
					// Returning here ends the search after the first matching entity.
					return;
				}
			}
		}
		public override void LoadContent()
		{
			base.LoadContent();

			// Load shader effects:
			dayNightEffect = Content.Load<Effect>("Effects/DayNightEffect");
			basicEffect = Content.Load<Effect>("Effects/BasicEffect");
			ghostEffect = Content.Load<Effect>("Effects/GhostEffect");

			// Configure physics system:
			collisionManager = new CollisionManager(Engine);
			// On any entity collision, a HeroTouch script on the touched entity runs, with the
			// colliding entity passed as ACTIVATOR.
			collisionManager.OnEntityCollision = (collider, collidedWith) =>
			{
				TriggerableComponent triggerable = collidedWith.Components.GetComponent<TriggerableComponent>();

				if (triggerable != null && triggerable.ActivationType == ActivationType.HeroTouch &&
					!String.IsNullOrWhiteSpace(triggerable.ActivationScript))
				{
					ScriptThread scriptThread = Engine.ScriptVM.LoadChunk(triggerable.ActivationScript);
					scriptThread.SetLiteral("THIS_ENTITY", collidedWith);
					scriptThread.SetLiteral("ACTIVATOR", collider);
					Engine.ScriptVM.Run(scriptThread);
				}

						// The callback returns true for every entity collision, whether or not a
						// script ran.
						return true;
					};
			// A projectile is marked dead and queued for deletion only on a cell whose passability
			// lacks the Projectiles flag. The callback returns false for any projectile and true
			// for every other entity.
			collisionManager.OnMapCollision = (collider, column, row) =>
			{
				ProjectileComponent projectile = collider.GetComponent<ProjectileComponent>();

				if (projectile != null)
				{
					if (!((MapNode)Engine.CurrentLobby.Map.CollisionLayer[column, row]).Passability.HasFlag(Passability.Projectiles))
					{
						projectile.IsDead = true;
						collider.NeedsToBeDeleted = true;
					}
					return false;
				}
				return true;
			};
			// Any projectile that reaches the map bounds is marked dead and queued for deletion;
			// other entities are left untouched here.
			collisionManager.OnBoundsCollision = (collider, bounds) =>
			{
				ProjectileComponent projectile = collider.GetComponent<ProjectileComponent>();

				if (projectile != null)
				{
					projectile.IsDead = true;
					collider.NeedsToBeDeleted = true;
				}
			};
			collisionManager.OnProjectileCollision = (projectile, collidedWith) =>
			{
				ProjectileComponent projectileComponent = projectile.Components.GetComponent<ProjectileComponent>();
				// The IsDead check keeps a projectile from hitting twice, and the shooter id check
				// stops it from hitting its own shooter.
				if (projectileComponent != null && !projectileComponent.IsDead && projectileComponent.Shooter.Id != collidedWith.Id)
				{
					projectileComponent.IsDead = true;
					projectile.NeedsToBeDeleted = true;
					// Between teammates, damage is skipped only when a friendlyfire setting exists
					// and is false. The projectile is destroyed either way, and with no such
					// setting teammates take damage.
					if (Engine.CurrentLobby.AreTeamMembers(projectileComponent.Shooter.Id, collidedWith.Id))
					{
						GameTypeSetting setting = Engine.CurrentLobby.GameType.GetSettingByKey("friendlyfire");

						if (setting != null && !(bool)setting.CurrentValue)
							return;
					}

					Engine.CurrentLobby.DealDamage(projectileComponent.Shooter.Id, collidedWith.Id,
						projectileComponent.Damage);
				}
			};

			// Configure HUD controls:
			uiFont = Content.Load<BitmapFont>("Fonts/PortLligatSlab_Small");

			// The player HUD shows the local client and is placed at the bottom-left of the panel.
			PlayerHudControl playerHud = new PlayerHudControl(Engine.CurrentLobby.LocalClient)
			{
				Name = "playerOneHud",
				Size = new Point(147, 71),
				Font = Content.Load<BitmapFont>("Fonts/kenpixel_small"),
			};
			FlatStyle.ApplyStyles(playerHud, new TextureStyle()
				{
					StyleTexture = Content.Load<Texture2D>("Textures/player_hud"),
					BackgroundColor = Color.White,
					TextColor = Color.White,
					StyleDrawingMode = TextureStyleDrawingMode.Stretch
				});
			Panel.Bounds = Engine.InnerSafeArea;
			Panel.Controls.Add(playerHud);

			playerHud.BottomAlign();
			playerHud.LeftAlign();
			respawnTimerFont = Content.Load<BitmapFont>("Fonts/PortLligatSlab_ExtraLarge");
			messageFont = Content.Load<BitmapFont>("Fonts/SquadaOne");

			notificationHudControl = new NotificationHudControl();
			// Takes its size from Panel after Bounds was set to the safe area above, so it covers
			// the whole panel.
			notificationHudControl.Size = Panel.Size;
			notificationHudControl.Font = Content.Load<BitmapFont>("Fonts/PortLligatSlab_Small");
			notificationHudControl.TextFormatFlags = TextFormatFlags.Default;
			Panel.Controls.Add(notificationHudControl);

			// Configure input event handlers:
			Engine.NotificationManager.NotificationReceived = (notification) =>
			{
				// Notifications whose source is the local client are dropped. A blank source, or
				// an id with no matching client, gives an empty source name.
				LobbyClient sourceClient = null;

				if (!String.IsNullOrWhiteSpace(notification.Source))
				{
					sourceClient = Engine.CurrentLobby.GetClientById(notification.Source);

					// Filter notifications from self:
					if (sourceClient != null && sourceClient.Id == Engine.CurrentLobby.LocalClient.Id)
						return;
				}
				notificationHudControl.AddNotification(new GameNotification()
				{
					Source = (sourceClient != null ? sourceClient.Name : ""),
					Message = notification.Message
				});
			};
		}

		/// <summary>
		/// Nothing moves forward while the engine is waiting for information. Collision processing
		/// runs after every entity has updated, so it sees this frame's positions; the camera is
		/// placed last.
		/// </summary>
		public override void Update(float delta, bool isCovered)
		{
			if (Engine.WaitingForInformation)
				return;

			// Movement is unlocked whenever this screen is not covered, which undoes the lock set
			// when the stats screen opens.
			if (!isCovered)
				Engine.CurrentLobby.LocalClient.ControlledEntity.GetComponent<FourWayInputComponent>().IsLocked = false;

			Engine.CurrentLobby.Update(delta);
			base.Update(delta, isCovered);

			Panel.Update(delta);

			// The overlay is reset to fully transparent black every frame.
			Engine.ScreenOverlayColor = Color.FromNonPremultiplied(0, 0, 0, 0);


			// An indexed loop with a null check, because the entity list can hold null slots.
			for (int i = 0; i < Engine.CurrentLobby.Map.Entities.Count; i++)
			{
				Entity entity = Engine.CurrentLobby.Map.Entities[i];
				if (entity != null)
					entity.Update(delta);
			}

			collisionManager.Process(Engine.CurrentLobby.Map, Engine.CurrentLobby.Map.Entities);

			// Compute map pixel width & height
			int mapWidth = Engine.CurrentLobby.Map.Tiles.Width * TileWidth;
			int mapHeight = Engine.CurrentLobby.Map.Tiles.Height * TileHeight;

			// Update camera:
			List<Entity> players = new List<Entity>();
			players.Add(Engine.CurrentLobby.LocalClient.ControlledEntity);

			// With only the local player's entity in the list, the computed centre follows that
			// player.
			Vector2 centerPoint = Yggdrasil.Utilities.Helper.CalculateCameraPositionFromPlayers(CydeNo.Utilities.Helper.GetEntityRectangle,
					players.ToArray());
			// Camera X and Y are the top-left corner, so half the screen size is subtracted. A
			// centre of (1000, 600) on an 800x480 screen gives (600, 360).
			Camera.X = centerPoint.X - Engine.ScreenWidth / 2;
			Camera.Y = centerPoint.Y - Engine.ScreenHeight / 2;

			// Lock camera into the map:
			if (Camera.X > mapWidth - Engine.ScreenWidth)
				Camera.X = mapWidth - Engine.ScreenWidth;
			// The lower bound is applied after the upper one, so on a map narrower than the screen
			// the camera ends at 0. For example, a 640-pixel map on an 800-pixel screen first
			// gives -160, then 0.
			if (Camera.X < 0)
				Camera.X = 0;
			if (Camera.Y > mapHeight - Engine.ScreenHeight)
				Camera.Y = mapHeight - Engine.ScreenHeight;
			if (Camera.Y < 0)
				Camera.Y = 0;
		}

		/// <summary>
		/// The panel receives input even while waiting for information; all gameplay keys are
		/// ignored until that wait ends.
		/// </summary>
		public override void HandleInput(float delta)
		{
			Panel.HandleInput(delta);

			if (Engine.WaitingForInformation)
				return;

			if (Engine.Keybindings.IsActionReleased(PlayerAction.Accept, PlayerIndex.One, true))
				ActivateNearestEntity(Engine.CurrentLobby.LocalClient);

			if (Engine.Keybindings.IsActionReleased(PlayerAction.Stats, PlayerIndex.One, true))
			{
				// Locks movement while the stats screen is open; Update unlocks it once this
				// screen is no longer covered.
				Engine.CurrentLobby.LocalClient.ControlledEntity.GetComponent<FourWayInputComponent>().IsLocked = true;
				ScreenManager.AddScreen(new MenuLobbyScreen());
			}

			if (Engine.Keybindings.IsActionReleased(PlayerAction.Menu, PlayerIndex.One, true))
			{
				// A false argument to the callback quits: it leaves the lobby, clears every screen
				// and returns to the title screen.
				ScreenManager.AddScreen(new PopupScreen("What would you like to do?", new[] { "Continue", "Quit" },
					(arg) =>
					{
						// Quit:
						if (!arg)
						{
							Engine.CurrentLobby.LeaveLobby();
							Engine.ScreenManager.Clear();
							Engine.ScreenManager.AddScreen(new TitleScreen());
						}
					}));
			}

					// An attack starts only when the avatar has no action or its current action
					// has finished. Melee takes priority when both keys are released in the same
					// frame.
					AvatarComponent avatar = Engine.CurrentLobby.LocalClient.ControlledEntity.GetComponent<AvatarComponent>();
					if (avatar.CurrentAction == null || (avatar.CurrentAction != null && avatar.CurrentAction.IsFinished))
					{
						if (Engine.Keybindings.IsActionReleased(PlayerAction.Attack, PlayerIndex.One, true))
						{
							avatar.OnAttack(false);
							Engine.ScriptProxy.PerformMeleeAttack(Engine.CurrentLobby.LocalClient.Id);
						}
						else if (Engine.Keybindings.IsActionReleased(PlayerAction.Tool, PlayerIndex.One, true))
						{
							// The tool fires only if the Tool slot holds an item, and that item's
							// weapon damage is passed on to the projectile.
							EquipmentComponent equipment = Engine.CurrentLobby.LocalClient.ControlledEntity.GetComponent<EquipmentComponent>();
							ItemInstance tool = equipment[EquipmentSlot.Tool];

							if (tool != null)
							{
								avatar.OnAttack(true);
								Engine.ScriptProxy.SpawnProjectileFromEntity(1,
									Engine.CurrentLobby.LocalClient.Id,
									Guid.NewGuid().ToString(), 768f, 768f, tool.Data.WeaponDamage);
							}
						}
					}

					// F1 help is checked only when the console key was not released. Closing the
					// first help page opens the second.
					if (Engine.Keybindings.IsActionReleased(PlayerAction.Console, PlayerIndex.One, true))
						ScreenManager.AddScreen(new ConsoleScreen());
			else if (InputManager.Keyboard.IsKeyReleased(Keys.F1, true))
				ScreenManager.AddScreen(new PopupScreen("[Help Page 1]\nF1 - This help screen\nWASD/Arrow Keys - Move player\nLeft Control - Attack (Melee)\nRight Control - Tool (Crossbow)",
					new[] { "OK" }, (arg) => { ScreenManager.AddScreen(new PopupScreen("[Help Page 2]\nTab (Hold) - Stats Screen\nDel - Console/Chat", new[] { "OK" }, null)); }));
			base.HandleInput(delta);
		}

		/// <summary>
		/// The shader depends on the local client's spawn state. The world is drawn only when not
		/// waiting for information. The HUD is drawn in screen space and player names in camera
		/// space.
		/// </summary>
		public override void Draw()
		{
			if (Engine.CurrentLobby.LocalClient.WaitingToSpawn)
				Renderer.Effect = ghostEffect;
			else
				Renderer.Effect = basicEffect;

			if (!Engine.WaitingForInformation)
				base.Draw();


			// Draw HUD and other UI elements
			Renderer.Begin();

			Panel.Draw(Renderer);

			// The countdown shows only while above -99 seconds, and the format rounds it to whole
			// seconds.
			if (Engine.CurrentLobby.LocalClient.WaitingToSpawn && Engine.CurrentLobby.LocalClient.SecondsToSpawn > -99f)
			{
				respawnTimerFont.DrawString(Renderer, string.Format("{0:0} seconds until respawn", Engine.CurrentLobby.LocalClient.SecondsToSpawn),
					Engine.InnerSafeArea, Color.White, TextFormatFlags.HorizontalCenter);
			}

			Renderer.End();

			// This second batch is offset by the camera so the names line up with world positions.
			Renderer.Begin(Camera.X, Camera.Y);
			List<LobbyClient> players = new List<LobbyClient>();
			// The host is drawn along with the clients. Null players, players waiting to spawn and
			// players with no entity are skipped.
			players.Add(Engine.CurrentLobby.Host);
			players.AddRange(Engine.CurrentLobby.Clients);

			foreach (LobbyClient player in players)
			{
				if (player == null || player.WaitingToSpawn)
					continue;
				if (player.ControlledEntity == null)
					continue;

				Rectangle entityRect = CydeNo.Utilities.Helper.GetEntityRectangle(player.ControlledEntity);
				Rectangle nameRect = entityRect;
				// The name box is widened by 300 pixels on each side so long names have room to
				// centre. It is then moved up one line height to sit above the entity.
				nameRect.Inflate(300, 0);
				nameRect.Offset(0, -uiFont.CharacterSet.LineHeight);

				uiFont.DrawString(Renderer, player.Name, nameRect, 
					TeamHelper.GetTeamColor(player.Team), TextFormatFlags.HorizontalCenter);
			}
			Renderer.End();
		}

		/// <summary>
		/// With a depth above 1, draws layers 0 through Depth-2 and leaves the last layer for the
		/// third pass, which draws it over the entities. At depth 4 this pass draws layers 0 to 2.
		/// A depth of 1 or less uses the base pass.
		/// </summary>
		protected override void DrawFirstPass()
		{
			if (SelectedMap.Depth <= 1)
			{
				base.DrawFirstPass();
				return;
			}

			Rectangle coordinates = GetCoordinates();

			SelectedMap.Draw(Renderer,
				SelectedTileSet,
				Engine.CurrentLobby.Map.TileWidth, // Tile width
				Engine.CurrentLobby.Map.TileHeight, // Tile height
				coordinates.Left, // Left
				coordinates.Top,  // Top
				coordinates.Right,  // Right
				coordinates.Bottom,  // Bottom
				0, // From
				SelectedMap.Depth - 2 //To
				);
		}

		protected override void DrawSecondPass()
		{
			if (Engine.WaitingForInformation)
				return;

			// Nulls are filtered out before sorting so the comparer never receives a null entity.
			List<Entity> entities = Engine.CurrentLobby.Map.Entities.Where(e => e != null).ToList();

			// Sorting by Y draws entities lower on the map later, so they overlap those above
			// them. Entities queued for deletion are skipped below.
			entities.Sort((entityA, entityB) =>
			{
				return entityA.Y.CompareTo(entityB.Y);
			});

			foreach (Entity entity in entities)
			{
				if (entity == null || entity.NeedsToBeDeleted)
					continue;

				entity.Draw(Renderer);
			}

			Renderer.Flush();
		}
		/// <summary>
		/// Draws only the top layer, Depth-1, over the entities. At depth 3 this is layer 2, after
		/// the first pass drew layers 0 and 1. A depth of 2 or less uses the base pass.
		/// </summary>
		protected override void DrawThirdPass()
		{
			if (SelectedMap.Depth <= 2)
			{
				base.DrawThirdPass();
				return;
			}

			Rectangle coordinates = GetCoordinates();

			SelectedMap.Draw(Renderer,
				SelectedTileSet,
				Engine.CurrentLobby.Map.TileWidth, // Tile width
				Engine.CurrentLobby.Map.TileHeight, // Tile height
				coordinates.Left, // Left
				coordinates.Top,  // Top
				coordinates.Right,  // Right
				coordinates.Bottom,  // Bottom
				SelectedMap.Depth - 1, // From
				SelectedMap.Depth - 1 //To
				);
		}
		#endregion
	}
}
