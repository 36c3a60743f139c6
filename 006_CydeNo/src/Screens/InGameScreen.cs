/*
 * Runs a match on the current lobby's map. Each frame the host checks win conditions, then the
 * lobby and every entity are advanced and collisions are resolved through callbacks. Those
 * callbacks run trigger scripts, remove projectiles and deal damage, and the camera then follows
 * the local player without leaving the map. Input drives key-press activation, melee and tool
 * attacks, and the stats, menu, console and help screens. Drawing layers lower tiles, Y-sorted
 * entities and the top tile layer, then the HUD and respawn timer in screen space and player names
 * in world space. LoadContent must run before Update, because Update uses the collision manager it
 * creates.
 */
using System.Collections.Generic;
using System.Linq;
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CydeNo.Components;
using CydeNo.Core;
using CydeNo.UI;
using Yggdrasil.Components;
using Yggdrasil.Core;
using Yggdrasil.Mapping;
using Yggdrasil.Utilities;
using Yggdrasil.UI;

namespace CydeNo.Screens
{
    public sealed class InGameScreen : MapScreen<GameEngine>
    {
        /// <summary>
        /// Font for the player names drawn above each spawned avatar in Draw.
        /// </summary>
        private BitmapFont uiFont;

        
        /// <summary>
        /// Receives every notification that the engine callback installed in LoadContent lets
        /// through.
        /// </summary>
        private NotificationHudControl notificationHudControl;
        /// <summary>
        /// Created in LoadContent with four callbacks that carry the game rules for touches, walls,
        /// map edges and projectile hits.
        /// </summary>
        private CollisionManager collisionManager;
        /// <summary>
        /// Large font for the respawn countdown drawn while the local client waits to spawn.
        /// </summary>
        private BitmapFont respawnTimerFont;
        private BitmapFont messageFont;

        private Effect dayNightEffect;
        /// <summary>
        /// Draw picks basicEffect normally and ghostEffect while the local client is waiting to
        /// spawn.
        /// </summary>
        private Effect basicEffect;
        private Effect ghostEffect;

        /// <summary>
        /// Gets or sets the panel.
        /// </summary>
        public Panel Panel { get; private set; }

        /// <summary>
        /// Gets the camera being used with this screen.
        /// </summary>
        public override ICamera Camera
        {
            // The camera belongs to the engine, so Update moves the same object the engine uses.
            get { return Engine.Camera; }
        }

        public override bool FreeMove
        {
            get { return false; }
        }
        /// <summary>
        /// These map properties read from Engine.CurrentLobby.Map on every access, so they always
        /// reflect the lobby's current map.
        /// </summary>
        public override Map SelectedMap
        {
            get { return Engine.CurrentLobby.Map.Tiles; }
        }
        public override TileSet SelectedTileSet
        {
            get { return Engine.CurrentLobby.Map.TileSet; }
        }
        public override int TileWidth
        {
            get { return Engine.CurrentLobby.Map.TileWidth; }
        }
        public override int TileHeight
        {
            get { return Engine.CurrentLobby.Map.TileHeight; }
        }

        public InGameScreen() : base()
        {
            // The panel is built here so it exists before LoadContent sets its bounds and adds the
            // HUD controls.
            Panel = new Panel();
        }

        /// <summary>
        /// Scans the map's entity list in list order, not by distance, for another entity within
        /// one TileWidth that the client's avatar faces. The entity must also have a KeyPress
        /// trigger with a non-blank script. The first match runs its script and ends the scan.
        /// Example: with TileWidth 32 and the player at (0,0), an entity at (20,20) is about 28.3
        /// away and qualifies, while one at (30,30) is about 42.4 away and does not.
        /// </summary>
        private void ActivateNearestEntity(LobbyClient client)
        {
            var entity = client.ControlledEntity;
            // Requires the client to have a controlled entity that carries an AvatarComponent.
            var avatar = client.ControlledEntity.GetComponent<AvatarComponent>(); ;
            for (var i = 0; i < Engine.CurrentLobby.Map.Entities.Count; i++)
            {
                var otherEntity = Engine.CurrentLobby.Map.Entities[i];
                // The entity list can hold null slots, so each index is checked.
                if (otherEntity != null)
                {
                    // Comparing by Id keeps the player from activating itself.
                    if (otherEntity.Id != entity.Id)
                    {
                        if ((otherEntity.Position - entity.Position).Length() <= TileWidth)
                        {
                            if (avatar.IsFacing(otherEntity.Position))
                            {
                                var triggerable = otherEntity.Components.GetComponent<TriggerableComponent>();
                                if(triggerable != null)
                                {
                                    if(triggerable.ActivationType == ActivationType.KeyPress)
                                    {
                                        var hasScript = !string.IsNullOrWhiteSpace(triggerable.ActivationScript);
                                        if (hasScript)
                                        {
                                            var thread = Engine.ScriptVM.LoadChunk(triggerable.ActivationScript);
                                            // The script sees the triggered entity as THIS_ENTITY
                                            // and the player as ACTIVATOR.
                                            thread.SetLiteral("THIS_ENTITY", otherEntity);
                                            thread.SetLiteral("ACTIVATOR", entity);
                                            Engine.ScriptVM.Run(thread);
                                            // The break sits inside the script branch, so entities
                                            // with no trigger, another trigger type or a blank
                                            // script do not stop the scan.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        

        /// <summary>
        /// Loads the game screen's content.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            dayNightEffect = Content.Load<Effect>("Effects/DayNightEffect");
            
            basicEffect = Content.Load<Effect>("Effects/BasicEffect");
            
            ghostEffect = Content.Load<Effect>("Effects/GhostEffect");

            // The manager reads the map through the engine, and Update calls Process on it each
            // frame.
            collisionManager = new CollisionManager(Engine);
            // Runs HeroTouch scripts on the entity that was touched, with the mover as ACTIVATOR.
            // The callback returns true whether or not a script ran.
            collisionManager.OnEntityCollision = (collider, collidedWith) =>
            {
                var triggerable = collidedWith.Components.GetComponent<TriggerableComponent>();
                if (triggerable != null)
                {
                    if(triggerable.ActivationType == ActivationType.HeroTouch)
                    {
                        var hasScript = !string.IsNullOrWhiteSpace(triggerable.ActivationScript);
                        if (hasScript)
                        {
                            var thread = Engine.ScriptVM.LoadChunk(triggerable.ActivationScript);
                            thread.SetLiteral("THIS_ENTITY", collidedWith);
                            thread.SetLiteral("ACTIVATOR", collider);
                            Engine.ScriptVM.Run(thread);
                        }
                    }
                }
                return true;
            };
            // Only projectiles are affected here. A tile whose Passability lacks the Projectiles
            // flag kills and deletes the projectile. Every projectile returns false, while any
            // other collider returns true.
            collisionManager.OnMapCollision = (collider, column, row) =>
            {
                var projectile = collider.GetComponent<ProjectileComponent>();
                if (projectile != null)
                {
                    // The collision layer cell is cast to MapNode, so every cell of that layer
                    // must be a MapNode.
                    if (!((MapNode)Engine.CurrentLobby.Map.CollisionLayer[column, row]).Passability.HasFlag(Passability.Projectiles))
                    {
                        projectile.IsDead = true;
                        collider.NeedsToBeDeleted = true;
                    }
                    return false;
                }
                
                return true;
            };
            // A projectile that reaches the map bounds is killed and deleted, while other entities
            // are left to the manager.
            collisionManager.OnBoundsCollision = (collider, bounds) =>
            {
                var projectile = collider.GetComponent<ProjectileComponent>();
                if (projectile != null)
                {
                    projectile.IsDead = true;
                    collider.NeedsToBeDeleted = true;
                }
            };
            // Ignores projectiles that are already dead and hits on the projectile's own shooter.
            // Otherwise the projectile is consumed before the friendly-fire check, so a blocked
            // friendly shot is still removed.
            collisionManager.OnProjectileCollision = (projectile, collidedWith) =>
            {
                var projectileComponent = projectile.Components.GetComponent<ProjectileComponent>();
                if (projectileComponent != null)
                {
                    if (!projectileComponent.IsDead)
                    {
                        if (projectileComponent.Shooter.Id != collidedWith.Id)
                        {
                            projectileComponent.IsDead = true;
                            projectile.NeedsToBeDeleted = true;

                            // Damage between teammates is cancelled only when the "friendlyfire"
                            // setting exists and is false. If the setting is missing, teammates
                            // take damage.
                            if (Engine.CurrentLobby.AreTeamMembers(projectileComponent.Shooter.Id, collidedWith.Id))
                            {
                                var setting = Engine.CurrentLobby.GameType.GetSettingByKey("friendlyfire");
                                if (setting != null)
                                {
                                    // CurrentValue is unboxed as bool, so this setting must store
                                    // a bool.
                                    if ((bool)setting.CurrentValue == false)
                                    {
                                        return;
                                    }
                                }
                            }

                            Engine.CurrentLobby.DealDamage(
                                projectileComponent.Shooter.Id,
                                collidedWith.Id,
                                projectileComponent.Damage);
                        }
                    }
                }
            };

            uiFont = Content.Load<BitmapFont>("Fonts/PortLligatSlab_Small");

            // create hud
            var hudStyle = new TextureStyle
            {
                StyleTexture = Content.Load<Texture2D>("Textures/player_hud"),
                BackgroundColor = Color.White,
                TextColor = Color.White,
                StyleDrawingMode = TextureStyleDrawingMode.Stretch
            };

            // The panel covers the engine's inner safe area, and the HUD alignment and
            // notification size below depend on it.
            Panel.Bounds = Engine.InnerSafeArea;

            // The HUD shows the local client's data at a fixed 147x71 size. It is aligned after
            // being added to the panel and styled.
            var hud = new PlayerHudControl(Engine.CurrentLobby.LocalClient);
            hud.Name = "playerOneHud";
            hud.Size = new Point(147, 71);
            hud.Font = Content.Load<BitmapFont>("Fonts/kenpixel_small");
            FlatStyle.ApplyStyles(hud, hudStyle);
            Panel.Controls.Add(hud);
            hud.BottomAlign();
            hud.LeftAlign();

            respawnTimerFont = Content.Load<BitmapFont>("Fonts/PortLligatSlab_ExtraLarge");
            
            messageFont = Content.Load<BitmapFont>("Fonts/SquadaOne");

            notificationHudControl = new NotificationHudControl();
            // The notification control spans the whole panel, taking its size when it is created.
            notificationHudControl.Size = Panel.Size;
            notificationHudControl.Font = Content.Load<BitmapFont>("Fonts/PortLligatSlab_Small");
            notificationHudControl.TextFormatFlags = TextFormatFlags.Default;
            Panel.Controls.Add(notificationHudControl);


            // Assigning the handler replaces any earlier one. Notifications whose source is the
            // local client are dropped here. A blank or unknown source produces a notification
            // with an empty source name.
            Engine.NotificationManager.NotificationReceived = notification =>
            {
                LobbyClient source = null;
                if (!string.IsNullOrWhiteSpace(notification.Source))
                {
                    source = Engine.CurrentLobby.GetClientById(notification.Source);

                    // we create our own formatting with the local player
                    if (source != null && source.Id == Engine.CurrentLobby.LocalClient.Id)
                    {
                        return;
                    }
                }

                var notify = new GameNotification
                {
                    Source = source != null ? source.Name : "",
                    Message = notification.Message
                };
                notificationHudControl.AddNotification(notify);
            };
        }

        /// <summary>
        /// Updates the game screen.
        /// </summary>
        /// <param name="delta">The time since the last call to Update in seconds.</param>
        /// <param name="isCovered">Whether another game screen has focus.</param>
        public override void Update(float delta, bool isCovered)
        {
            // Nothing advances while another screen covers this one, while the engine waits for
            // data, or before the game starts.
            if (isCovered || Engine.WaitingForInformation || Engine.CurrentLobby.GameHasStarted == false)
            {
                return;
            }

            // Only the host checks win conditions. The first win setting with Data that any player
            // passes ends the game and opens the stats screen with the finished game's statistics.
            // The early return then skips the rest of the frame.
            if(Engine.CurrentLobby.IsHost)
            {
                var allClients = new List<LobbyClient>();
                // Host is listed with the clients, and the null check below covers a missing host
                // or client entry.
                allClients.Add(Engine.CurrentLobby.Host);
                allClients.AddRange(Engine.CurrentLobby.Clients);
                var winSettings = Engine.CurrentLobby.GameType.Settings.Where(setting => setting.IsWinCondition == true);
                foreach (var setting in winSettings)
                {
                    if(setting.Data != null)
                    {
                        foreach (var client in allClients)
                        {
                            if (client != null)
                            {
                                if (setting.Data.IsPassing(Engine, client.Id, setting))
                                {
                                    Engine.CurrentLobby.OnGameEnd();

                                    Engine.ScreenManager.AddScreen(new GameStatsScreen(Engine.CurrentLobby.PreviousGameStats, true));
                                    return;
                                }
                            }
                        }
                    }
                }
            }

            // The lobby is updated first, then the base screen and the panel, then the entities,
            // and collisions run last so they see the moved positions.
            Engine.CurrentLobby.Update(delta);

            // Update the super of the game screen.
            base.Update(delta, isCovered);

            Panel.Update(delta);
            
            // Clears any overlay tint to fully transparent black every frame.
            Engine.ScreenOverlayColor = Color.FromNonPremultiplied(0, 0, 0, 0);
            
            if (Engine.CurrentLobby.Map != null)
            {   
                // The loop is index-based with a null check, because entity slots can be empty.
                for (var i = 0; i < Engine.CurrentLobby.Map.Entities.Count; i++)
                {
                    var entity = Engine.CurrentLobby.Map.Entities[i];
                    if (entity != null)
                        entity.Update(delta);
                }

                collisionManager.Process(Engine.CurrentLobby.Map, Engine.CurrentLobby.Map.Entities);

                // Map size in pixels, for example 40 tiles times 32 gives 1280.
                var widthInPixels = Engine.CurrentLobby.Map.Tiles.Width * TileWidth;
                var heightInPixels = Engine.CurrentLobby.Map.Tiles.Height * TileHeight;

                // keep the camera centered on the player
                List<Entity> entities = new List<Entity>();
                entities.Add(Engine.CurrentLobby.LocalClient.ControlledEntity);
                // Centres on the local player's rectangle, then subtracts half the screen.
                // Example: a centre of (640,400) on a 1280x720 screen gives a camera at (0,40).
                Vector2 cameraPosition = Yggdrasil.Utilities.Helper.CalculateCameraPositionFromPlayers(CydeNo.Utilities.Helper.GetEntityRectangle, entities.ToArray());
                Camera.X = cameraPosition.X - Engine.ScreenWidth / 2;
                Camera.Y = cameraPosition.Y - Engine.ScreenHeight / 2;

                // keep the camera from showing off the edges of the map
                if (Camera.X > widthInPixels - Engine.ScreenWidth)
                {
                    Camera.X = widthInPixels - Engine.ScreenWidth;
                }
                if (Camera.X < 0)
                {
                    Camera.X = 0;
                }
                if (Camera.Y > heightInPixels - Engine.ScreenHeight)
                {
                    Camera.Y = heightInPixels - Engine.ScreenHeight;
                }
                if (Camera.Y < 0)
                {
                    Camera.Y = 0;
                }
            }
        }

        /// <summary>
        /// Handles user input.
        /// </summary>
        /// <param name="delta">The time since the last call to HandleInput in seconds.</param>
        public override void HandleInput(float delta)
        {
            // Input is ignored until the game starts and while the engine waits for data. The
            // panel gets input first.
            if (Engine.CurrentLobby.GameHasStarted == false || Engine.WaitingForInformation)
            {
                return;
            }

            Panel.HandleInput(delta);

            // Activation fires on release of Accept, while the stats screen below opens on press.
            if (Engine.Keybindings.IsActionReleased(PlayerAction.Accept))
            {
                ActivateNearestEntity(Engine.CurrentLobby.LocalClient);
            }

            if (Engine.Keybindings.IsActionPressed(PlayerAction.Stats))
            {
                ScreenManager.AddScreen(new GameStatsScreen(Engine.CurrentLobby.Stats));
            }
            if (Engine.Keybindings.IsActionReleased(PlayerAction.Menu))
            {
                
                // Choosing the first button does nothing. A false result leaves the lobby, clears
                // every screen and returns to the title screen.
                PopupScreen.Prompt(Engine, "What would you like to do?", (arg) =>
                                  {
                                      if (arg == false)
                                      {
                                          Engine.CurrentLobby.LeaveLobby();
                                          
                                          Engine.ScreenManager.Clear();
                                          Engine.ScreenManager.AddScreen(new TitleScreen());
                                      }
                                  }, "Continue", "Quit");
               
            }

            var avatar = Engine.CurrentLobby.LocalClient.ControlledEntity.GetComponent<AvatarComponent>();
            // A new attack can start only when the avatar has no action or its current one has
            // finished, and only while the local client is alive.
            if (avatar.CurrentAction == null || (avatar.CurrentAction != null && avatar.CurrentAction.IsFinished))
            {
                if (Engine.CurrentLobby.LocalClient.IsDead == false)
                {
                    // preform melee attack
                    if (Engine.Keybindings.IsActionReleased(PlayerAction.Attack))
                    {
                        avatar.OnAttack(false);
                        Engine.ScriptProxy.PerformMeleeAttack(Engine.CurrentLobby.LocalClient.Id);
                    }
                    else if (Engine.Keybindings.IsActionReleased(PlayerAction.Tool))
                    {
                        var equip = Engine.CurrentLobby.LocalClient.ControlledEntity.GetComponent<EquipmentComponent>();
                        // Shooting needs an item in the Tool slot. With none, the key does
                        // nothing.
                        var heldItem = equip[EquipmentSlot.Tool];
                        if (heldItem != null)
                        {
                            avatar.OnAttack(true);
                            // Each projectile gets a fresh GUID string as its id. Its damage comes
                            // from the held item's WeaponDamage.
                            Engine.ScriptProxy.SpawnProjectileFromEntity(1, Engine.CurrentLobby.LocalClient.Id, System.Guid.NewGuid().ToString(), 768, 768, heldItem.Data.WeaponDamage); ;
                        }
                    }
                }
            }

            // The console key takes precedence over F1 in the same frame. F1 shows page one, and
            // closing it opens page two.
            if (Engine.Keybindings.IsActionReleased(PlayerAction.Console))
            {
                ScreenManager.AddScreen(new ConsoleScreen());
            }
            else if (Wrath.InputManager.Keyboard.IsKeyReleased(Keys.F1))
            {
                ScreenManager.AddScreen(new PopupScreen("[Help Page 1]\nF1 - This help screen\nWASD/Arrow Keys - Move player\nLeft Control - Attack (Melee)\nRight Control - Tool (Crossbow)",
                   new string[] { "OK" }, (arg) => { ScreenManager.AddScreen(new PopupScreen("[Help Page 2]\nTab (Hold) - Stats Screen\nDel - Console/Chat",
                       new string[] { "OK" }, null)); }));
            }

            // The base screen's input runs after this screen's own handling.
            base.HandleInput(delta);
        }

        public override void Draw()
        {
            if (Engine.CurrentLobby.GameHasStarted == false || Engine.WaitingForInformation)
            {
                return;
            }

            // The effect is chosen before base.Draw, so the map and entity passes render with it.
            if (Engine.CurrentLobby.LocalClient != null && Engine.CurrentLobby.LocalClient.WaitingToSpawn)
            {
                Renderer.Effect = ghostEffect;
            }
            else
            {
                Renderer.Effect = basicEffect;
            }
            base.Draw();

            // Screen-space batch at (0,0) for the panel and respawn timer.
            Renderer.Begin(0, 0);
            Panel.Draw(Renderer);

            if (Engine.CurrentLobby.LocalClient != null)
            {
                if (Engine.CurrentLobby.LocalClient.WaitingToSpawn)
                {
                    if (Engine.CurrentLobby.LocalClient.SecondsToSpawn > -99.0f)
                    {
                        // The "0" format rounds to whole seconds, so 4.6 is shown as "5 seconds
                        // until respawn".
                        string timeLeftInSeconds = string.Format("{0:0} seconds until respawn", Engine.CurrentLobby.LocalClient.SecondsToSpawn);
                        respawnTimerFont.DrawString(Renderer, timeLeftInSeconds, Engine.InnerSafeArea, Color.White, TextFormatFlags.HorizontalCenter);
                    }
                }
            }
            Renderer.End();

            // World-space batch offset by the camera, so names follow their avatars.
            Renderer.Begin(Camera.X, Camera.Y);

            var allPlayers = new List<LobbyClient>();
            allPlayers.Add(Engine.CurrentLobby.Host);
            allPlayers.AddRange(Engine.CurrentLobby.Clients);
            foreach (var client in allPlayers)
            {
                if (client != null)
                {
                    if(client == null || client.WaitingToSpawn == false)
                    {
                        if (client.ControlledEntity != null)
                        {
                            // The name rectangle is widened by 300 pixels on each side, so long
                            // names stay centred on the avatar. It is then raised one line height
                            // so the text sits above the sprite.
                            var rect = Utilities.Helper.GetEntityRectangle(client.ControlledEntity);
                            var topRect = rect;
                            topRect.Inflate(300, 0);
                            topRect.Offset(0, -(int)uiFont.CharacterSet.LineHeight);
                            uiFont.DrawString(Renderer, client.Name, topRect, TeamHelper.GetTeamColor(client.Team), TextFormatFlags.HorizontalCenter);
                        }
                    }
                }
            }
            Renderer.End();
        }

        /// <summary>
        /// With at least two tile layers, draws layers 0 to Depth-2 under the entities. For
        /// example, with depth 3 this pass draws layers 0 and 1.
        /// </summary>
        protected override void DrawFirstPass()
        {
            if (SelectedMap.Depth >= 2)
            {
                var bounds = GetCoordinates();
                SelectedMap.Draw(Renderer, SelectedTileSet, Engine.CurrentLobby.Map.TileWidth, Engine.CurrentLobby.Map.TileHeight,
                    bounds.Left, bounds.Top, bounds.Right, bounds.Bottom, 0, SelectedMap.Depth - 2);
            }
            else
            {
                base.DrawFirstPass();
            }
        }

        protected override void DrawSecondPass()
        {
            // Sorts a filtered copy, not the map's own list, by ascending Y. Entities lower on
            // screen are drawn later and overlap those above them. Entities waiting for deletion
            // are not drawn.
            List<Entity> entities = Engine.CurrentLobby.Map.Entities.Where(e => e != null).ToList();
            
            entities.Sort((entityA, entityB) => { return entityA.Y.CompareTo(entityB.Y); });

            for (var i = 0; i < entities.Count; i++)
            {
                var entity = entities[i];
                if (entity.NeedsToBeDeleted == false)
                {
                    entity.Draw(Renderer);
                }
            }

            // Flush sends the entity sprites before the third pass draws the top tile layer over
            // them.
            Renderer.Flush();
        }

        /// <summary>
        /// With at least three layers, draws only the last layer, index Depth-1, above the
        /// entities. With fewer layers the base pass is used.
        /// </summary>
        protected override void DrawThirdPass()
        {
            if (SelectedMap.Depth >= 3)
            {
                var bounds = GetCoordinates();
                SelectedMap.Draw(Renderer, SelectedTileSet, Engine.CurrentLobby.Map.TileWidth, Engine.CurrentLobby.Map.TileHeight,
                    bounds.Left, bounds.Top, bounds.Right, bounds.Bottom, SelectedMap.Depth - 1, SelectedMap.Depth - 1);
            }
            else
            {
                base.DrawThirdPass();
            }
        }
    }
}
