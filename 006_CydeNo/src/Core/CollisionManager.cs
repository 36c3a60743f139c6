/*
 * Resolves overlaps each update between entities, between entities and the tile map, and between
 * projectiles and avatar-bearing entities, pushing entities out along the axis of least overlap.
 * Process drives it all: for each clipping entity it runs the map pass, then tests that entity
 * against every other live one, choosing the projectile test or the push-apart test by which side
 * has a ProjectileComponent. Optional callbacks can observe or veto collisions, and FindCollision
 * is a separate query that moves nothing.
 */
using System;
using System.Collections.Generic;
using Yggdrasil.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Yggdrasil.Components;

namespace CydeNo.Core
{
    public sealed class CollisionManager
    {
        /// <summary>
        /// Used only to reach the current lobby, for the local client's Id and the per-entity dead
        /// checks.
        /// </summary>
        private GameEngine engine;

        /// <summary>
        /// Returning false from this skips the push-apart for that pair, while a false from the map
        /// callback ends that entity's map pass.
        /// </summary>
        public Func<Entity,Entity,bool> OnEntityCollision { get; set; }
        public Func<Entity,int,int,bool> OnMapCollision { get; set; }
        public Action<Entity, Entity> OnProjectileCollision { get; set; }
        /// <summary>
        /// Fired before clamping, whenever the box is not wholly inside the map's pixel bounds.
        /// </summary>
        public Action<Entity,Rectangle> OnBoundsCollision { get; set; }
        public CollisionManager(GameEngine engine)
        {
            this.engine = engine;
        }

        /// <summary>
        /// The target box comes from the avatar, not from a collision component: the position minus
        /// the avatar offset, sized a quarter of the base texture, so a 128x192 texture gives
        /// 32x48. Targets without an avatar are never hit, and nothing moves here.
        /// </summary>
        private void ProcessEntityProjectileCollision(Entity entity, Entity projectile,
            Components.CollisionComponent projectileCollisionComponent)
        {
            var entAvatar = entity.GetComponent<Components.AvatarComponent>();

            if (entAvatar == null)
                return;

            var entBox = new Rectangle((int)entity.X - (int)entAvatar.Offset.X,
                (int)entity.Y - (int)entAvatar.Offset.Y,
                entAvatar.BaseTexture.Width / 4,
                entAvatar.BaseTexture.Height / 4);
            var projBox = projectileCollisionComponent.TranslatedCollisionBox;
            var collision = Rectangle.Intersect(entBox, projBox);
            
            if(!collision.IsEmpty) // There was a collision.
            {
                if (OnProjectileCollision != null)
                    OnProjectileCollision(projectile, entity);
            }
        }

        /// <summary>
        /// Only entityA moves, and Process visits each pair in both orders, so B gets its own turn.
        /// Deflection signs come from the box positions before resolution, so equal coordinates
        /// give no push on that axis. A is left in place when B's Id is the local client's.
        /// </summary>
        private void ProcessEntityEntityCollision(Entity entityA, Components.CollisionComponent collisionComponentA,
            Entity entityB, Components.CollisionComponent collisionComponentB)
        {
            var boxA = collisionComponentA.TranslatedCollisionBox;
            var boxB = collisionComponentB.TranslatedCollisionBox;
            var collision = Rectangle.Intersect(boxA, boxB);
            int xDeflect = Math.Sign(boxA.X - boxB.X);
            int yDeflect = Math.Sign(boxA.Y - boxB.Y);

            if (!collision.IsEmpty)
            {
                if (OnEntityCollision != null)
                {
                    if (!OnEntityCollision(entityA, entityB))
                        return; // Short circuit.
                }

                // Don't allow to re-position if the entity is the local player.
                if (entityB.Id == engine.CurrentLobby.LocalClient.Id)
                    return;

                // Resolve.
                if (collision.Height > collision.Width)
                {
                    // Taller than wide, so push horizontally first. A at (10,0,16,16) against B at
                    // (20,0,16,16) overlaps 6x16 with xDeflect -1, so A.X drops by 6, the edges
                    // just meet, and no vertical step follows.
                    entityA.X += collision.Width * xDeflect;
                    // The box is re-read because it is computed from the parent's current
                    // position.
                    boxA = collisionComponentA.TranslatedCollisionBox;
                    if (!(collision = Rectangle.Intersect(boxA, boxB)).IsEmpty)
                    {
                        entityA.Y += collision.Height * yDeflect;
                    }
                }
                else
                {
                    // When the width is at least the height, squares included, push vertically
                    // first.
                    entityA.Y += collision.Height * yDeflect;
                    boxA = collisionComponentA.TranslatedCollisionBox;
                    if (!(collision = Rectangle.Intersect(boxA, boxB)).IsEmpty)
                    {
                        entityA.X += collision.Width * xDeflect;
                    }
                }
            }
        }

        /// <summary>
        /// Clamps the box into the map's pixel bounds, then pushes it out of blocking tiles in the
        /// collision layer.
        /// </summary>
        private void ProcessEntityMapCollision(GameMap map, Entity entity, 
            Components.CollisionComponent collisionComponent)
        {
            var entityBox = collisionComponent.TranslatedCollisionBox;

            if (!map.Tiles.Bounds.IsEmpty) // bounds
            {
                var mapBounds = new Rectangle(map.Tiles.Bounds.X * 32,
                    map.Tiles.Bounds.Y * 32, map.Tiles.Bounds.Width * 32,
                    map.Tiles.Bounds.Height * 32);

                if (OnBoundsCollision != null && !mapBounds.Contains(collisionComponent.TranslatedCollisionBox))
                {
                    OnBoundsCollision(entity, mapBounds);
                }
                
                // The box from before clamping decides each axis. With bounds 0..640, box offset
                // 4, width 24 and X 630, the box spans 634..658, so X becomes 640 - 24 - 4 = 612
                // and the box ends at 640.
                if (entityBox.Left < mapBounds.Left)
                {
                    entity.X = mapBounds.Left - collisionComponent.CollisionBox.X;
                }
                else if (entityBox.Right >= mapBounds.Right)
                {
                    entity.X = (mapBounds.Right - collisionComponent.CollisionBox.Width -
                        collisionComponent.CollisionBox.X);
                }

                if (entityBox.Top < mapBounds.Top)
                {
                    entity.Y = mapBounds.Top - collisionComponent.CollisionBox.Y;
                }
                else if (entityBox.Bottom >= mapBounds.Bottom)
                {
                    entity.Y = (mapBounds.Bottom - collisionComponent.CollisionBox.Height -
                        collisionComponent.CollisionBox.Y);
                }
            }

            // Only check for things near us.
            var startingTileX = (int)((entity.X + collisionComponent.CollisionBox.X) / map.TileWidth);
            var startingTileY = (int)((entity.Y + collisionComponent.CollisionBox.Y) / map.TileHeight);
            // The span is at least one tile, and the loops include start plus span, so a 24-wide
            // box on 32-pixel tiles scans 2 columns and a 64-wide box scans 3.
            var colTileW = Math.Max(1,collisionComponent.CollisionBox.Width / map.TileWidth);
            var colTileH = Math.Max(1, collisionComponent.CollisionBox.Height / map.TileHeight);

            for (int y = startingTileY; y <= startingTileY + colTileH; ++y)
            {
                // Rows past the end of the layer break the loop, since later rows only grow.
                if (y < 0)
                    continue; // OOB.
                
                if (y >= map.CollisionLayer.Height)
                    break;

                for(int x = startingTileX; x <= startingTileX + colTileW; ++x)
                {
                    if(x < 0)
                        continue; // OOB.
                    
                    if(x >= map.CollisionLayer.Width)
                        break;
                    
                    var collisionNode = map.CollisionLayer[x,y] as MapNode;

                    if(collisionNode == null)
                        continue;

                    // Passability flags let projectiles through Projectiles tiles and
                    // four-way-input entities through Walking tiles; an entity with neither
                    // component collides with any MapNode cell.
                    if(entity.HasComponent<Components.ProjectileComponent>() &&
                        collisionNode.Passability.HasFlag(Passability.Projectiles))
                        continue; // Ignore.

                    if(entity.HasComponent<Yggdrasil.Components.FourWayInputComponent>() &&
                        collisionNode.Passability.HasFlag(Passability.Walking))
                        continue;

                    // Tiles are 32x32 pixels here, and the box is re-read so that earlier pushes
                    // count.
                    var tileBox = new Rectangle(x * 32, y * 32, 32, 32);
                    entityBox = collisionComponent.TranslatedCollisionBox;
                    var collision = Rectangle.Intersect(tileBox, entityBox);
                    int xDeflect = Math.Sign(entityBox.X - tileBox.X);
                    int yDeflect = Math.Sign(entityBox.Y - tileBox.Y);

                    if (!collision.IsEmpty) // there's a collision.
                    {
                        // A false returns from the whole method and skips the remaining tiles.
                        if (OnMapCollision != null && !OnMapCollision(entity,x,y))
                            return; // short circuit.
                        
                        if (collision.Height > collision.Width)
                        {
                            entity.X += collision.Width * xDeflect;
                            entityBox = collisionComponent.TranslatedCollisionBox;
                            if (!(collision = Rectangle.Intersect(tileBox, entityBox)).IsEmpty)
                            {
                                entity.Y += collision.Height * yDeflect;
                            }
                        }
                        else
                        {
                            entity.Y += collision.Height * yDeflect;
                            entityBox = collisionComponent.TranslatedCollisionBox;
                            if (!(collision = Rectangle.Intersect(tileBox, entityBox)).IsEmpty)
                            {
                                entity.X += collision.Width * xDeflect;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Entities are moved in place in list order, so later ones see earlier moves. Dead clients
        /// still get the map pass but no pair tests. A projectile against a non-projectile runs the
        /// hit test, two non-projectiles push apart, and the other pairings do nothing.
        /// </summary>
        public void Process(GameMap map, List<Entity> entities)
        {
            for (int i = 0; i < entities.Count; ++i)
            {
                var entity = entities[i];
                if (entity == null || entity.NeedsToBeDeleted) continue;
                
                var collisionComponent =
                    entity.GetComponent<Components.CollisionComponent>();
                if (collisionComponent == null || !collisionComponent.IsClippingEnabled)
                    continue;

                ProcessEntityMapCollision(map, entity, collisionComponent);

                var entClient = engine.CurrentLobby.GetClientById(entity.Id);
                if (entClient != null && entClient.IsDead)
                    continue;
                    
                var projComponent =
                    entity.GetComponent<Components.ProjectileComponent>();

                for (int j = 0; j < entities.Count; ++j)
                {
                    var otherEnt = entities[j];

                    if (otherEnt == null || otherEnt.NeedsToBeDeleted || entity.Id == otherEnt.Id)
                        continue;

                    var otherEntClient = engine.CurrentLobby.GetClientById(otherEnt.Id);
                    if (otherEntClient != null && otherEntClient.IsDead)
                        continue;

                    var otherProjComponent =
                        otherEnt.GetComponent<Components.ProjectileComponent>();
                    
                    if (projComponent != null && otherProjComponent == null)
                    {
                        ProcessEntityProjectileCollision(otherEnt, entity, collisionComponent);
                        // Stop once this projectile reports itself dead.
                        if (projComponent.IsDead)
                            break;
                    }
                    else if (otherProjComponent == null)
                    {
                        var otherCollComponent =
                            otherEnt.GetComponent<Components.CollisionComponent>();

                        if (otherCollComponent == null || !otherCollComponent.IsClippingEnabled)
                            continue;

                        ProcessEntityEntityCollision(entity, collisionComponent,
                            otherEnt, otherCollComponent);
                    }

                    // Stop once this entity is marked for deletion partway through the pass.
                    if (entity.NeedsToBeDeleted)
                        break;
                }
            }
        }

        /// <summary>
        /// Shifts the source box by offset, truncated to whole pixels, and returns the first entity
        /// in list order whose box it intersects, or null. Clipping, deletion and dead flags are
        /// not checked, and a source without a collision component yields null.
        /// </summary>
        public Entity FindCollision(Entity sourceEntity, Vector3 offset, List<Entity> entities)
        {
            // Source entity must have a collision component.
            var sourceCollComponent = sourceEntity.GetComponent<Components.CollisionComponent>();
            if(sourceCollComponent == null)
                return null;

            var entityBox = sourceCollComponent.TranslatedCollisionBox;
            entityBox.Offset((int)offset.X, (int)offset.Y);

            for (int i = 0; i < entities.Count; ++i)
            {
                var entity = entities[i];
                if (entity == null)
                    continue;

                if (sourceEntity.Id == entity.Id)
                    continue;

                var collisionComponent =
                    entity.GetComponent<Components.CollisionComponent>();
                if (collisionComponent == null)
                    continue;

                var box = collisionComponent.TranslatedCollisionBox;
                if (entityBox.Intersects(box))
                    return entity;
            }
            
            return null;
        }
    }
    /// <summary>
    /// IsFinished turns true once the summed Update deltas reach 0.5, for example after three
    /// updates of 0.2.
    /// </summary>
    public sealed class CharacterAction
    {
        private float timeElapsed = 0.0f;

        public CharacterActionType ActionType { get; set; }

        /// <summary>
        /// Gets whether or not this CharacterAction is finished.
        /// </summary>
        public bool IsFinished
        {
            get { return timeElapsed >= 0.5f; }
        }
        public CharacterAction()
        {
        }

        /// <summary>
        /// Updates the CharacterAction's elapsed time.
        /// </summary>
        public void Update(float delta)
        {
            timeElapsed += delta;
        }
    }
}
