namespace Yggdrasil.Mechanics.Collision
{
    using System;

    using SolnoLix.Core.Math;

    using Microsoft.Xna.Framework;

    using Yggdrasil.Components;
    using Yggdrasil.Mapping;

    /// <summary>
    /// Provides collision testing and resolution methods for entities.
    /// </summary>
    public static class CollisionTest
    {
        #region Test Collision Methods

        /// <summary>
        /// Resolves collisions between the two specified collision boxes.
        /// </summary>
        /// <param name="entity">
        /// The entity corresponding to collision box A.
        /// </param>
        /// <param name="collisionComponent">
        /// The collision component corresponding to collision box A.
        /// </param>
        /// <param name="collisionBoxA">
        /// The first collision box involved in collision resolution.
        /// </param>
        /// <param name="collisionBoxB">
        /// The second collision box involved in collision resolution.
        /// </param>
        /// <param name="collisionCallback">
        /// A callback fired when collision occurs. Entity A returned; entity B captured. Return true
        /// to move the entity; return false to stop movement.
        /// </param>
        private static void HandleCollision(Entity entity, CollisionComponent collisionComponent, Rectangle collisionBoxA, Rectangle collisionBoxB, Func<bool> collisionCallback)
        {
            // A is pushed away from B: the direction is the sign of A minus B on each axis. Equal
            // coordinates give 0, so there is no push on that axis.
            Rectangle intersection = Rectangle.Intersect(collisionBoxA, collisionBoxB);
            int directionX = Math.Sign(collisionBoxA.X - collisionBoxB.X);
            int directionY = Math.Sign(collisionBoxA.Y - collisionBoxB.Y);
            if (!intersection.IsEmpty)
            {
                // The callback runs only when the boxes overlap. A null callback means always
                // resolve.
                if (collisionCallback == null || collisionCallback.Invoke())
                {
                    // Base this off of which intersections are greater to determine movement; looks better.
                    if (intersection.Height > intersection.Width)
                    {
                        entity.X += intersection.Width * directionX;

                        // The box passed in is a copy taken before the move, so it is fetched
                        // again. The second axis is corrected only if an overlap remains.
                        collisionBoxA = collisionComponent.TranslatedCollisionBox;
                        if (!(intersection = Rectangle.Intersect(collisionBoxA, collisionBoxB)).IsEmpty)
                            entity.Y += intersection.Height * directionY;
                    }
                    else
                    {
                        entity.Y += intersection.Height * directionY;

                        collisionBoxA = collisionComponent.TranslatedCollisionBox;
                        if (!(intersection = Rectangle.Intersect(collisionBoxA, collisionBoxB)).IsEmpty)
                            entity.X += intersection.Width * directionX;
                    }
                }
            }
        }

        /// <summary>
        /// Performs collision testing against two entities to determine if those entities are
        /// deemed as having collided based on the composition of their collision components.
        /// </summary>
        /// <param name="entityA">
        /// The first entity involved in the collision test.
        /// </param>
        /// <param name="collisionComponentA">
        /// The collision component corresponding to entity A.
        /// </param>
        /// <param name="entityB">
        /// The second entity involved in the collision test.
        /// </param>
        /// <param name="collisionComponentB">
        /// The collision component corresponding to entity B.
        /// </param>
        /// <returns>
        /// True if the entities are colliding; otherwise, false.
        /// </returns>
        public static Boolean EntitiesAreColliding(Entity entityA, CollisionComponent collisionComponentA, Entity entityB, CollisionComponent collisionComponentB, int horizontalPadding = 0, int verticalPadding = 0)
        {
            // An entity never collides with itself.
            if (entityA.Id == entityB.Id)
                return false;

            collisionComponentA = collisionComponentA ?? entityA.GetComponent<CollisionComponent>();
            collisionComponentB = collisionComponentB ?? entityB.GetComponent<CollisionComponent>();
            if (collisionComponentA == null || collisionComponentB == null || !collisionComponentA.IsClippingEnabled || !collisionComponentB.IsClippingEnabled)
                return false;

            Rectangle collisionBoxA = collisionComponentA.TranslatedCollisionBox;
            Rectangle collisionBoxB = collisionComponentB.TranslatedCollisionBox;
            // Only B is inflated, by the padding on every side, so its width grows by twice the
            // horizontal padding. Negative padding shrinks it.
            collisionBoxB.Inflate(horizontalPadding, verticalPadding);

            Boolean output = false;
            // The callback records the overlap and returns false, so HandleCollision never moves
            // anything here; this is a pure test.
            HandleCollision(entityA, collisionComponentA, collisionBoxA, collisionBoxB, () => { output = true; return false; });
            return output;
        }

        /// <summary>
        /// Performs collision testing against two entities to determine if those entities are
        /// deemed as 'intersecting' (as opposed to the more strict EntitiesAreColliding criteria)
        /// </summary>
        /// <param name="entityA">
        /// The first entity involved in the collision test.
        /// </param>
        /// <param name="collisionComponentA">
        /// The collision component corresponding to entity A.
        /// </param>
        /// <param name="entityB">
        /// The second entity involved in the collision test.
        /// </param>
        /// <param name="collisionComponentB">
        /// The collision component corresponding to entity B.
        /// </param>
        /// <returns>
        /// True if the entities are intersecting; otherwise, false.
        /// </returns>
        public static Boolean EntitiesAreIntersecting(Entity entityA, CollisionComponent collisionComponentA, Entity entityB, CollisionComponent collisionComponentB, int horizontalPadding = 0, int verticalPadding = 0)
        {
            if (entityA.Id == entityB.Id)
                return false;

            collisionComponentA = collisionComponentA ?? entityA.GetComponent<CollisionComponent>();
            collisionComponentB = collisionComponentB ?? entityB.GetComponent<CollisionComponent>();
            // Unlike EntitiesAreColliding, IsClippingEnabled is not checked, so non-clipping
            // entities can still intersect.
            if (collisionComponentA == null || collisionComponentB == null)
                return false;

            Rectangle collisionBoxA = collisionComponentA.TranslatedCollisionBox;
            Rectangle collisionBoxB = collisionComponentB.TranslatedCollisionBox;
            collisionBoxB.Inflate(horizontalPadding, verticalPadding);

            Boolean output = false;
            HandleCollision(entityA, collisionComponentA, collisionBoxA, collisionBoxB, () => { output = true; return false; });
            return output;
        }

        /// <summary>
        /// Performs collision testing against two entities and their collision components.
        /// </summary>
        /// <param name="entityA">
        /// The first entity involved in the collision test.
        /// </param>
        /// <param name="collisionComponentA">
        /// The collision component corresponding to entity A.
        /// </param>
        /// <param name="entityB">
        /// The second entity involved in the collision test.
        /// </param>
        /// <param name="collisionComponentB">
        /// The collision component corresponding to entity B.
        /// </param>
        /// <param name="entitiesCollided">
        /// A callback executed when two entities have been determine to have collided. If the
        /// callback returns true, collision resolution occurs; otherwise, collision resolution
        /// will not occur.
        /// </param>
        public static void EntityEntityTest(Entity entityA, CollisionComponent collisionComponentA, Entity entityB, CollisionComponent collisionComponentB, Func<Entity, Entity, Boolean> entitiesCollided)
        {
            if (entityA.Id == entityB.Id)
                return;

            collisionComponentA = collisionComponentA ?? entityA.GetComponent<CollisionComponent>();
            collisionComponentB = collisionComponentB ?? entityB.GetComponent<CollisionComponent>();
            if (collisionComponentA == null || collisionComponentB == null || !collisionComponentA.IsClippingEnabled || !collisionComponentB.IsClippingEnabled)
                return;

            Rectangle collisionBoxA = collisionComponentA.TranslatedCollisionBox;
            Rectangle collisionBoxB = collisionComponentB.TranslatedCollisionBox;
            // Only entity A is ever moved. The callback receives A then B.
            HandleCollision(entityA, collisionComponentA, collisionBoxA, collisionBoxB, entitiesCollided != null ? new Func<bool>(() => entitiesCollided(entityA, entityB)) : null);
        }

        /// <summary>
        /// Performs collision testing against an entity and a rectangle, most commonly used to
        /// represent the bounds of a scene or viewport.
        /// </summary>
        /// <param name="bounds">
        /// The bounds used to perform collision testing against the entity.
        /// </param>
        /// <param name="entity">
        /// The entity involved in the collision test.
        /// </param>
        /// <param name="collisionComponent">
        /// The collision component corresponding to the specified entity.
        /// </param>
        /// <param name="boundsCollision">
        /// A direction from the enum indicating the bounds direction testing failed. Return true to
        /// move the entity.
        /// </param>
        public static void EntityBoundsTest(Rectangle bounds, Entity entity, CollisionComponent collisionComponent, Func<Entity, Direction, Boolean> boundsCollision)
        {
            collisionComponent = collisionComponent ?? entity.GetComponent<CollisionComponent>();
            // Entities without a collision component or with clipping off are never constrained.
            if (collisionComponent == null || !collisionComponent.IsClippingEnabled)
                return;

            Rectangle collisionBox = collisionComponent.TranslatedCollisionBox;
            // Each axis checks its near edge first, so a box wider than the bounds is snapped only
            // to the left edge. The far edges use >=, so merely touching them counts.
            if (collisionBox.X < bounds.X)
            {
                if (boundsCollision == null || boundsCollision != null && boundsCollision.Invoke(entity, Direction.West))
                    entity.X = bounds.X - collisionComponent.CollisionBox.X * entity.ScaleX;
            }
            else if (collisionBox.Right >= bounds.Right)
            {
                if (boundsCollision == null || boundsCollision != null && boundsCollision.Invoke(entity, Direction.East))
                    entity.X = bounds.Right - collisionBox.Width - collisionComponent.CollisionBox.X * entity.ScaleX;
            }

            if (collisionBox.Y < bounds.Y)
            {
                if (boundsCollision == null || boundsCollision != null && boundsCollision.Invoke(entity, Direction.North))
                    entity.Y = bounds.Y - collisionComponent.CollisionBox.Y * entity.ScaleY;
            }
            else if (collisionBox.Bottom >= bounds.Bottom)
            {
                if (boundsCollision == null || boundsCollision != null && boundsCollision.Invoke(entity, Direction.South))
                    entity.Y = bounds.Bottom - collisionBox.Height - collisionComponent.CollisionBox.Y * entity.ScaleY;
            }
        }

        /// <summary>
        /// Performs collision testing against an entity and a tile map, most commonly used to
        /// perform tile collision. This uses a simple three-step algorithm: <para> Step 1: Perform
        /// calculations on the entity to determine: the columns and rows spanning it, as well as
        /// information on its collision box represented in terms of tile coordinates. </para>
        /// <para> Step 2: Start from the top-lefthand corner of the resulting bounds moving right
        /// and down, performing collision tests against the tiles from the tile map within the
        /// bounds. </para> <para> Step 3: Perform collision resolution as required based on the
        /// tile sizing of the collision map. </para> </summary>
        /// <param name="collisionLayer">
        /// The layer of the map used for collision testing.
        /// </param>
        /// <param name="tileWidth">
        /// The width, in pixels, of a single tile in the map.
        /// </param>
        /// <param name="tileHeight">
        /// The height, in pixels, of a single tile in the map.
        /// </param>
        /// <param name="entity">
        /// The entity involved in the collision test.
        /// </param>
        /// <param name="collisionComponent">
        /// The collision component corresponding to the specified entity.
        /// </param>
        /// <param name="nodeTestCallback">
        /// A callback executed before collision testing is performed on a tile. If the callback
        /// returns true, the specified tile will be tested for collision; if it returns false, the
        /// tile will be ignored, and movement will proceed in an uninterrupted manner.
        /// </param>
        /// <param name="nodeCollision">
        /// A callback executed when a tile of the map has been determined to collide with the
        /// entity. If the callback has been set, movement will not occur unless it returns true.
        /// </param>
        public static void EntityTileMapTest(MapLayer collisionLayer, Int32 tileWidth, Int32 tileHeight, Entity entity, CollisionComponent collisionComponent, Func<MapNodeBase, Int32, Int32, Boolean> nodeTestCallback, Func<Entity, Int32, Int32, Boolean> nodeCollision)
        {
            // Note:Currently, this only tests the entity against a single collision map. I don't
            // know of a use case in which multiple collision maps would be needed for the same
            // entity.
            collisionComponent = collisionComponent ?? entity.GetComponent<CollisionComponent>();
            // Entities without a component or with clipping off skip tile testing entirely.
            if (collisionComponent == null || !collisionComponent.IsClippingEnabled)
                return;

            Rectangle collisionBox = collisionComponent.TranslatedCollisionBox;
            // Integer division truncates toward zero, so a box starting between -tileWidth and 0
            // still maps to column 0.
            Int32 startColumn = collisionBox.Left / tileWidth;
            Int32 startRow = collisionBox.Top / tileHeight;
            // The loops use <=, so columns+1 tiles are tested, covering boxes that are not
            // grid-aligned. Example: left 20, width 32, tile 16 tests columns 1 to 3, and the box
            // spans 20–51.
            Int32 columns = Math.Max(1, collisionBox.Width / tileWidth);
            Int32 rows = Math.Max(1, collisionBox.Height / tileHeight);

            // Step 2: Iterate over the tiles within the bounds of the entity to later compare with
            // the map.
            for (Int32 row = startRow; row <= startRow + rows; row++)
            {
                // We are outside the bounds of the mao, proceed to the next row down.
                if (row < 0)
                    continue;

                // We are outside the bounds of the map, we can no longer proceed.
                if (row >= collisionLayer.Height)
                    return;

                // The resolver is built once per row and reused. for-loop variables are shared
                // across iterations, so it still reports the current column and row.
                Func<Boolean> nodeCollisionResolver = null;
                for (Int32 column = startColumn; column <= startColumn + columns; column++)
                {
                    // We are outside the bounds of the mao, proceed to the next column.
                    if (column < 0)
                        continue;

                    // We are outside the bounds of the mao, proceed to the next row.
                    if (column >= collisionLayer.Width)
                        break;

                    // The layer is indexed by column first, then row.
                    MapNodeBase node = collisionLayer[column, row];

                    // Determine if this tile can be tested for collision before performing
                    // calcuations on it.
                    if (nodeTestCallback != null && !nodeTestCallback(node, column, row))
                        continue;

                    // Cache the current tile's bounds with the current tile index multiplied by the tile dimensions, as a way to mask the movement in between tiles.
                    Rectangle tileBounds = new Rectangle(column * tileWidth, row * tileHeight, tileWidth, tileHeight);

                    // Run collision tests.
                    HandleCollision(entity, collisionComponent, collisionComponent.TranslatedCollisionBox, tileBounds, nodeCollision != null ? (nodeCollisionResolver ?? (nodeCollisionResolver = (() => nodeCollision(entity, column, row)))) : null);
                }
            }
        }

        #endregion
    }
}
