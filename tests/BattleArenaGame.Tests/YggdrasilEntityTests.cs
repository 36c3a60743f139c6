/*
 * Exercises Yggdrasil entities and maps. Facts load an entity from a hand-built .xnb through a
 * ContentManager, serialize and clone entities with their components, and move entities with
 * FourWayInputComponent. Others cover CollisionTest's entity-against-entity, bounds and tile-map
 * checks, and Map and MapLayer indexing, wrapping and sub-layer copying. Box and Tile are the
 * shared fixtures, and EntityXnb with Property builds the bytes the content fact loads. The
 * movement fact sets the static EntityMoving hook and clears it in finally, so later facts don't
 * see it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Scribe;
using SolnoLix.Core.Math;
using Xunit;
using Yggdrasil.Components;
using Yggdrasil.Mapping;
using Yggdrasil.Mechanics.Collision;

namespace BattleArenaGame.Tests
{
    public class YggdrasilEntityTests
    {

        /// <summary>
        /// A blocked tile reports itself occupied and refuses movement in every direction. The
        /// brush index lets map facts tell which node came back.
        /// </summary>
        private sealed class Tile : MapNodeBase
        {
            public bool Blocked;
            public Tile(int brushIndex, bool blocked) : base(brushIndex, MapNodeFlags.None, Color.White) { Blocked = blocked; }
            public override bool IsOccupied() { return Blocked; }
            public override bool CanTransitionTo(Direction direction) { return !Blocked; }
        }

        /// <summary>
        /// The collision box is relative to the entity's position, and clipping is on, so the
        /// collision facts push these entities apart.
        /// </summary>
        private static Entity Box(string id, float x, float y, Rectangle box)
        {
            var entity = new Entity(id) { X = x, Y = y };
            entity.Components.Add(new CollisionComponent { CollisionBox = box, IsClippingEnabled = true });
            return entity;
        }

        // The layout EntityReader reads: id, position, scaling, rotation, then each component's type and named properties.
        private static byte[] EntityXnb(string id, Vector3 position, params Tuple<string, KeyValuePair<string, string>[]>[] components)
        {
            var body = new MemoryStream();
            var writer = new BinaryWriter(body);
            // Count of type readers, written as a single byte since it is small.
            writer.Write((byte)1);
            writer.Write("Yggdrasil.Content.EntityReader, Yggdrasil");
            // The reader's Int32 version, then a shared-resource count of 0, then 1 to pick the
            // first type reader for the object.
            writer.Write(0);
            writer.Write((byte)0);
            writer.Write((byte)1);
            writer.Write(id);
            // Three position values, scaling (2, 2, 1), then three rotation values of zero.
            foreach (float value in new[] { position.X, position.Y, position.Z, 2f, 2f, 1f, 0f, 0f, 0f })
                writer.Write(value);
            // Component count, then for each component its type name, its property count and its
            // name/value pairs.
            writer.Write(components.Length);
            foreach (var component in components)
            {
                writer.Write(component.Item1);
                writer.Write(component.Item2.Length);
                foreach (var property in component.Item2)
                {
                    writer.Write(property.Key);
                    writer.Write(property.Value);
                }
            }
            // Flushes so the body stream holds every byte before Wrap copies it.
            writer.Flush();

            return XnbFile.Wrap(body);
        }

        private static KeyValuePair<string, string> Property(string name, string value)
        {
            return new KeyValuePair<string, string>(name, value);
        }

        [Fact]
        public void L9_EntityReaderLoadsAnEntityWithItsComponentsFromContent()
        {
            // A unique temporary directory, removed in finally even when an assertion fails.
            string directory = Path.Combine(Path.GetTempPath(), "yggdrasil-entity-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                File.WriteAllBytes(Path.Combine(directory, "crate.xnb"), EntityXnb("crate", new Vector3(32, 48, 0.5f),
                    Tuple.Create("Yggdrasil.Mechanics.Collision.CollisionComponent, Yggdrasil",
                        new[] { Property("CollisionBox", "1,2,14,12"), Property("IsClippingEnabled", "true") }),
                    Tuple.Create("Yggdrasil.Components.FourWayInputComponent, Yggdrasil",
                        new[] { Property("MovementType", "TileBased"), Property("Speed", "64"), Property("Step", "16"), Property("NoSuchProperty", "1") })));
                var services = new GameServiceContainer();
                // ContentManager asks for this service before reading any asset. This entity has
                // no texture, so a null device is enough.
                services.AddService(typeof(IGraphicsDeviceService), new NoGraphicsDeviceService());
                var content = new ContentManager(services, directory);

                Entity crate = content.Load<Entity>("crate");

                Assert.Equal("crate", crate.Id);
                Assert.Equal(new Vector3(32, 48, 0.5f), crate.Position);
                Assert.Equal(new Vector3(2f, 2f, 1f), crate.Scaling);
                CollisionComponent collision = crate.GetComponent<CollisionComponent>();
                Assert.Same(crate, collision.Parent);
                Assert.True(collision.IsClippingEnabled);
                // The box (1, 2, 14, 12) scaled by 2 becomes (2, 4, 28, 24). Adding the position
                // (32, 48) gives (34, 52, 28, 24).
                Assert.Equal(new Rectangle(34, 52, 28, 24), collision.TranslatedCollisionBox);
                FourWayInputComponent input = crate.GetComponent<FourWayInputComponent>();
                Assert.Equal(MovementType.TileBased, input.MovementType);
                Assert.Equal(16f, input.Step);
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void L9_EntitySerializesWithEveryComponentAndClones()
        {
            var hero = new Entity("hero") { Position = new Vector3(10, 20, 0.25f), Scaling = new Vector3(2, 2, 1) };
            hero.Components.Add(new CollisionComponent { CollisionBox = new Rectangle(1, 2, 3, 4), IsClippingEnabled = true });
            hero.Components.Add(new FourWayInputComponent(MovementType.SmoothTileBased, 96f, 8f) { IsAssignedToKeyboard = true, PlayerGamePadIndex = PlayerIndex.Two });
            hero.Components.Add(new ScriptComponent(new Script("onStep", "@steps = 1")));
            hero.Components.Add(new SpriteComponent(null, new Rectangle(0, 16, 16, 16), Color.Red));
            hero.Children.Add(new Entity("sword"));

            var stream = new MemoryStream();
            hero.Serialize(new BinaryWriter(stream));
            stream.Position = 0;
            // Deserialize overwrites the placeholder id with the stored "hero".
            var copy = new Entity("placeholder");
            copy.Deserialize(new BinaryReader(stream), null);

            Assert.Equal("hero", copy.Id);
            Assert.Equal(hero.Position, copy.Position);
            Assert.Equal(hero.Scaling, copy.Scaling);
            Assert.Equal(4, copy.Components.Count);
            Assert.Equal(new Rectangle(1, 2, 3, 4), copy.GetComponent<CollisionComponent>().CollisionBox);
            Assert.Same(copy, copy.GetComponent<CollisionComponent>().Parent);
            FourWayInputComponent input = copy.GetComponent<FourWayInputComponent>();
            Assert.Equal(new object[] { MovementType.SmoothTileBased, 96f, 8f, true, PlayerIndex.Two },
                new object[] { input.MovementType, input.Speed, input.Step, input.IsAssignedToKeyboard, input.PlayerGamePadIndex });
            Script script = copy.GetComponent<ScriptComponent>().Script;
            Assert.Equal("onStep", script.Name);
            var vm = new VirtualMachine();
            // The script runs on its own thread. The loop polls for up to about 5 s, then checks
            // that the script's assignment set steps to 1.
            ScriptThread thread = script.Process(vm);
            for (int i = 0; thread.IsRunning && i < 5000; i++)
                System.Threading.Thread.Sleep(1);
            Assert.Equal(1f, vm.GetLiteral("steps"));
            SpriteComponent sprite = copy.GetComponent<SpriteComponent>();
            // Loaded with no content manager, the sprite has no texture, but its tint and region
            // survive.
            Assert.Null(sprite.Texture);
            Assert.Equal(Color.Red, sprite.Tint);
            Assert.Equal(new Rectangle(0, 16, 16, 16), sprite.TextureRegion);

            // The clone's id gets a "_clone" suffix, and children are copied. Each component is a
            // new instance parented to the clone.
            Entity clone = hero.Clone(null);
            Assert.Equal("hero_clone", clone.Id);
            Assert.Equal("sword", Assert.Single(clone.Children).Id);
            Assert.NotSame(hero.GetComponent<CollisionComponent>(), clone.GetComponent<CollisionComponent>());
            Assert.Same(clone, clone.GetComponent<CollisionComponent>().Parent);
        }

        [Fact]
        public void EntityDeserializeRejectsAnUnknownComponentType()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            new Entity("ghost").Serialize(writer);
            // Overwrites the last four bytes of the serialized entity with a count of 1 and a type
            // name that is not a component. Deserialize must reject it with a FormatException
            // naming that type.
            stream.SetLength(stream.Length - 4);
            writer.Write(1);
            writer.Write("System.String");
            stream.Position = 0;

            FormatException error = Assert.Throws<FormatException>(() => new Entity("x").Deserialize(new BinaryReader(stream), null));
            Assert.Contains("System.String", error.Message);
        }

        [Fact]
        public void L9_FourWayInputComponentMovesItsEntityAndReportsMovement()
        {
            var entity = new Entity("walker");
            var input = new FourWayInputComponent(MovementType.PixelBased, 60f);
            entity.Components.Add(input);
            var moves = new List<Vector2>();
            // A static hook shared by every FourWayInputComponent. The filter on this input
            // ignores moves from other components, and finally resets the hook to null.
            FourWayInputComponent.EntityMoving = (component, movement, previous) => { if (component == input) moves.Add(movement); };
            try
            {
                // At pixel-based speed 60, each call moves the entity 1 unit and raises the hook
                // once.
                input.MoveRight();
                input.MoveDown();
                Assert.Equal(1f, entity.X, 3);
                Assert.Equal(1f, entity.Y, 3);
                Assert.Equal(2, moves.Count);

                var tiles = new Entity("tiles");
                var tileInput = new FourWayInputComponent(MovementType.TileBased, 60f, 16f);
                tiles.Components.Add(tileInput);
                // Tile-based movement moves a whole 16-unit step per call: up then left gives
                // (-16, -16).
                tileInput.MoveUp();
                tileInput.MoveLeft();
                Assert.Equal(new Vector2(-16f, -16f), new Vector2(tiles.X, tiles.Y));

                // Animates X toward 100 over 1 s. Half the time gives 50, a linear interpolation.
                var glider = new Entity("glider").Animate("X", 100f, 1f, null);
                glider.Update(0.5f);
                Assert.Equal(50f, glider.X, 3);
            }
            finally
            {
                FourWayInputComponent.EntityMoving = null;
            }
        }

        [Fact]
        public void L9_CollisionTestDetectsAndResolvesEntityCollisions()
        {
            Entity a = Box("a", 0, 0, new Rectangle(0, 0, 10, 10));
            Entity b = Box("b", 5, 0, new Rectangle(0, 0, 10, 10));

            // The boxes overlap by 5 on X. EntitiesAreColliding only reports this and moves
            // nothing.
            Assert.True(CollisionTest.EntitiesAreColliding(a, null, b, null));
            Assert.Equal(0f, a.X);

            var collided = new List<string>();
            // The callback returns true, so the first entity is pushed back by the 5-unit overlap
            // to X = -5.
            CollisionTest.EntityEntityTest(a, null, b, null, (first, second) => { collided.Add(first.Id + second.Id); return true; });
            Assert.Equal(new[] { "ab" }, collided);
            Assert.Equal(-5f, a.X);
            Assert.False(CollisionTest.EntitiesAreColliding(a, null, b, null));
            // The boxes now touch edge to edge: no collision, but a padding of 1 makes them count
            // as colliding.
            Assert.True(CollisionTest.EntitiesAreColliding(a, null, b, null, horizontalPadding: 1));

            // A refusing callback keeps the entities where they are.
            Entity c = Box("c", 0, 6, new Rectangle(0, 0, 10, 10));
            Entity d = Box("d", 0, 0, new Rectangle(0, 0, 10, 10));
            CollisionTest.EntityEntityTest(c, null, d, null, (first, second) => false);
            Assert.Equal(6f, c.Y);
            CollisionTest.EntityEntityTest(c, null, d, null, null);
            Assert.Equal(10f, c.Y);
        }

        [Fact]
        public void CollisionTestIgnoresSelfMissingComponentsAndDisabledClipping()
        {
            Entity a = Box("a", 0, 0, new Rectangle(0, 0, 10, 10));
            Entity twin = Box("a", 0, 0, new Rectangle(0, 0, 10, 10));
            Entity bare = new Entity("bare");
            Entity ghost = Box("ghost", 2, 2, new Rectangle(0, 0, 10, 10));
            ghost.GetComponent<CollisionComponent>().IsClippingEnabled = false;

            // An entity with the same id counts as itself and never collides.
            Assert.False(CollisionTest.EntitiesAreColliding(a, null, twin, null));
            Assert.False(CollisionTest.EntitiesAreColliding(a, null, bare, null));
            Assert.False(CollisionTest.EntitiesAreColliding(a, null, ghost, null));
            // With clipping off, the boxes still intersect but don't collide, so EntityEntityTest
            // leaves a in place.
            Assert.True(CollisionTest.EntitiesAreIntersecting(a, null, ghost, null));
            CollisionTest.EntityEntityTest(a, null, ghost, null, null);
            Assert.Equal(Vector3.Zero, a.Position);
        }

        [Fact]
        public void L9_CollisionTestKeepsEntitiesInsideBoundsAndOutOfBlockedTiles()
        {
            var walls = new List<Direction>();
            // The box offset of 2 puts its left edge at -1. The entity is moved to X = -2 so the
            // box starts at 0, and a West wall is reported.
            Entity left = Box("left", -3, 50, new Rectangle(2, 2, 10, 10));
            CollisionTest.EntityBoundsTest(new Rectangle(0, 0, 100, 100), left, null, (entity, direction) => { walls.Add(direction); return true; });
            Assert.Equal(-2f, left.X);
            // The box would reach 107 on both axes. Moving to 88 puts its far edges at exactly
            // 100, reporting East then South.
            Entity right = Box("right", 95, 95, new Rectangle(2, 2, 10, 10));
            CollisionTest.EntityBoundsTest(new Rectangle(0, 0, 100, 100), right, null, (entity, direction) => { walls.Add(direction); return true; });
            Assert.Equal(new Vector2(88f, 88f), new Vector2(right.X, right.Y));
            Assert.Equal(new[] { Direction.West, Direction.East, Direction.South }, walls);

            var layer = new MapLayer(4, 4);
            // The lambda's return value becomes each cell's node. Only column 1, row 0 is blocked,
            // covering X 16..32.
            layer.ForEach((column, row, node) => new Tile(column == 1 && row == 0 ? 1 : 0, column == 1 && row == 0));
            // Its 8-wide box spans X 28..36, overlapping the blocked tile. It is pushed to the
            // tile's right edge at 32, and one hit is reported.
            Entity walker = Box("walker", 28, 4, new Rectangle(0, 0, 8, 8));
            var hits = new List<Point>();
            CollisionTest.EntityTileMapTest(layer, 16, 16, walker, null, (node, column, row) => layer.IsOccupied(column, row),
                (entity, column, row) => { hits.Add(new Point(column, row)); return true; });

            Assert.Equal(new[] { new Point(1, 0) }, hits);
            Assert.Equal(new Vector2(32f, 4f), new Vector2(walker.X, walker.Y));

            // Against a wall two tiles high, the entity is pushed out once.
            layer.ForEach((column, row, node) => new Tile(0, column == 1 && row <= 1));
            // A 12-high box at Y 10 spans rows 0 and 1. It ends at X = 32, not a second tile
            // further.
            Entity tall = Box("tall", 28, 10, new Rectangle(0, 0, 8, 12));
            CollisionTest.EntityTileMapTest(layer, 16, 16, tall, null, (node, column, row) => layer.IsOccupied(column, row), null);
            Assert.Equal(new Vector2(32f, 10f), new Vector2(tall.X, tall.Y));
        }

        [Fact]
        public void L9_MapAndLayersIndexWrapAndCopyTheirNodes()
        {
            // Four columns, three rows and two layers. The facts below show that out-of-range
            // indices wrap around.
            var map = new Map(4, 3, 2, true);
            // The brush index encodes layer * 100 + row * 10 + column, so each node can be
            // identified. One tile is blocked: layer 1, column 2, row 1.
            map.ForEach((column, row, layer, node) => new Tile(layer * 100 + row * 10 + column, layer == 1 && column == 2 && row == 1));

            Assert.Equal(112, map[2, 1, 1].BrushIndex);
            // -1 and -1 wrap to column 3 and row 2. (4, 3) on layer 1 wraps to (0, 0).
            Assert.Same(map[3, 2, 0], map[-1, -1, 0]);
            Assert.Same(map[0, 0, 1], map[4, 3, 1]);
            // IsOccupied(2, 1) is true from the blocked tile on layer 1 alone. Layer 1's tile at
            // (2, 1) also refuses to move North.
            Assert.True(map.IsOccupied(2, 1));
            Assert.False(map.IsOccupied(1, 1));
            Assert.False(map.CanTransitionTo(2, 1, 1, Direction.North));
            Assert.True(map.IsValid(0, 0, 0));
            // Layer 2 is past the two layers.
            Assert.False(map.IsValid(0, 0, 2));
            Assert.Equal(Tuple.Create(1, 2, 1), map.IndexToColumnRowLayer(map.ColumnRowLayerToIndex(1, 2, 1)));
            Assert.Equal(new Rectangle(0, 0, 4, 3), map.Bounds);

            // The copy is 2 by 2, with brush 1 at its origin and brush 12 at its far corner. It
            // therefore covers columns 1 to 2 and rows 0 to 1 of layer 0.
            MapLayer part = map.GetNodes(3, 2, 1, 0, 0);
            Assert.Equal(new[] { 2, 2 }, new[] { part.Width, part.Height });
            Assert.Equal(1, part[0, 0].BrushIndex);
            Assert.Equal(12, part[1, 1].BrushIndex);
            // This argument set yields null rather than an empty layer.
            Assert.Null(map.GetNodes(1, 1, 1, 2, 0));

            var flat = new MapLayer(3, 3);
            Assert.False(flat.IsInBounds(3, 0));
            Assert.False(flat.IsValid(-1, 0));
            // A fresh layer with no nodes assigned reports even (0, 0) as not valid, unlike the
            // filled map above.
            Assert.False(flat.IsValid(0, 0));
            Assert.Equal(Tuple.Create(2, 1), flat.IndexToColumnRow(flat.ColumnRowToIndex(2, 1)));
        }
    }
}
