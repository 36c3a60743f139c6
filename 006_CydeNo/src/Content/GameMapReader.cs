/*
 * Reads a compiled map from the content pipeline into a GameMap, filling the existing instance
 * when one is passed. The stream is consumed strictly in order: a signature and version string,
 * map id and name, tile size, tile set name, three map dimensions and a music string. Counted
 * blocks of collision cells, tile cells, entities and markers follow. Tile sets and content-backed
 * entities are loaded through the reader's ContentManager. Entities with no content file are built
 * here in code from their Type property.
 */
using CydeNo.Core;
using SolnoLix.Core.Extensions;
using SolnoLix.Core.Utilities;
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Yggdrasil.Mapping;
using CydeNo.Components;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Linq;
using Yggdrasil.Components;
using Yggdrasil.Utilities;

namespace CydeNo.Content
{
	public sealed class GameMapReader : ContentTypeReader<GameMap>
	{
		#region <Constructors>

		public GameMapReader() {}
		#endregion

		#region <Methods>

		protected override GameMap Read(ContentReader reader, GameMap existingInstance)
		{
			existingInstance = existingInstance ?? new GameMap();

			// Both header strings must match exactly, or a FormatException is raised before
			// anything else is read.
			Debugging.ThrowIfFalse<FormatException>(reader.ReadString() == "SIM", new FormatException("The map file is invalid."));
			Debugging.ThrowIfFalse<FormatException>(reader.ReadString() == "1.0", new FormatException("The file version is not supported."));

			existingInstance.MapId = reader.ReadString();
			existingInstance.Name = reader.ReadString();
			existingInstance.TileWidth = reader.ReadInt32();
			existingInstance.TileHeight = reader.ReadInt32();
			string tileSetName = reader.ReadString();

			// A name starting with Textures/ is treated as a raw image and cut into a tile set at
			// the map's tile size. Any other name is loaded as a prebuilt TileSet asset under
			// Data/.
			if (tileSetName.StartsWith("Textures/"))
			{
				existingInstance.TileSet = TileSet.Generate(tileSetName, reader.ContentManager.Load<Texture2D>(tileSetName),
					existingInstance.TileWidth, existingInstance.TileHeight, Rectangle.Empty, Rectangle.Empty);
			}
			else
			{
				existingInstance.TileSet = reader.ContentManager.Load<TileSet>(tileSetName.EnsurePrefixed("Data/"));
			}
			int mapSizeX = reader.ReadInt32();
			int mapSizeY = reader.ReadInt32();
			int mapSizeZ = reader.ReadInt32();
			existingInstance.BGMs = reader.ReadString();
			// Tiles holds column, row and layer, while collision is a single two-dimensional
			// layer. Only the cells listed in the blocks below are assigned.
			existingInstance.Tiles = new Map(mapSizeX, mapSizeY, mapSizeZ, false);
			existingInstance.CollisionLayer = new MapLayer(mapSizeX, mapSizeY, false);

			int collisionTilesCount = reader.ReadInt32();
			for (int i = 0; i < collisionTilesCount; i++)
			{
				int tileX = reader.ReadInt32(), tileY = reader.ReadInt32();
				string passability = reader.ReadString();
				// A blank passability string becomes Passability.None. Otherwise the text must
				// name a Passability member, and Enum.Parse throws for any unknown name.
				existingInstance.CollisionLayer[tileX, tileY] = new MapNode(string.IsNullOrWhiteSpace(passability) ?
					Passability.None : (Passability)Enum.Parse(typeof(Passability), passability));
			}

			int tilesCount = reader.ReadInt32();
			for (int i = 0; i < tilesCount; i++)
			{
				int tileX = reader.ReadInt32(), tileY = reader.ReadInt32(), layer = reader.ReadInt32();
				// The last int of each tile record is the brush index for the node.
				existingInstance.Tiles[tileX, tileY, layer] = new MapNode(reader.ReadInt32());
			}

			int entityCount = reader.ReadInt32();
			for (int i = 0; i < entityCount; i++)
			{
				string entityId = reader.ReadString();
				string contentFileName = reader.ReadString();
				Vector3 position = reader.ReadVector3();
				Vector3 rotation = reader.ReadVector3();
				Vector3 scaling = reader.ReadVector3();

				int propertyCount = reader.ReadInt32();
				Dictionary<string, string> properties = new Dictionary<string, string>();
				for (int j = 0; j < propertyCount; j++)
				{
					// The key is read before the value because C# evaluates the indexer argument
					// before the assigned expression. A repeated key keeps the last value read.
					properties[reader.ReadString()] = reader.ReadString();
				}

				Entity nextEntity = null;
				// Entities without a content file are built from their Type property. A missing or
				// unknown type skips the entity with continue, and the stream stays aligned
				// because all of that entity's data has already been read.
				if (string.IsNullOrWhiteSpace(contentFileName))
				{
					string type = string.Empty;
					if (!properties.TryGetValue("Type", out type))
					{
						continue;
					}
					switch (type.ToLower())
					{
						case "dummy":
							// The dummy ignores the id read from the file and gets a fresh Guid
							// string instead.
							nextEntity = new Entity(Guid.NewGuid().ToString());
							nextEntity.Components.Add(new AvatarComponent(reader.ContentManager.Load<Texture2D>("Textures/dummy")));
							nextEntity.Components.Add(new CollisionComponent(new Rectangle(-12, -12, 24, 20)));
							nextEntity.Components.Add(new StatsComponent(0, 0, 1, 1677, 40, 5, 5, 5, 5, new StatusEffect[0]));
							nextEntity.Components.Add(new DummyComponent());
							break;
						case "portal":
							string targetMap, targetColumn, targetRow, targetFacing;
							// A portal is dropped unless TargetMap, TargetColumn and TargetRow are
							// all present. A missing Facing becomes the literal text null in the
							// script.
							if (!properties.TryGetValue("TargetMap", out targetMap) || !properties.TryGetValue("TargetColumn", out targetColumn) ||
								!properties.TryGetValue("TargetRow", out targetRow))
							{
								continue;
							}
							if (!properties.TryGetValue("Facing", out targetFacing))
							{
								targetFacing = "null";
							}
							nextEntity = new Entity(entityId);
							// For example, TargetMap Town, column 3, row 7 and no Facing give the
							// script Teleport 'Town' 3 7 null, activated by a key press.
							nextEntity.Components.Add(new TriggerableComponent
							{
								ActivationType = ActivationType.KeyPress,
								ActivationScript = string.Format("Teleport '{0}' {1} {2} {3}", targetMap, targetColumn, targetRow, targetFacing)
							});
							// The box covers one tile centred on the entity with clipping turned
							// off. With 32x32 tiles it is (-16, -16, 32, 32).
							nextEntity.Components.Add(new CollisionComponent
							{
								CollisionBox = new Rectangle(-(existingInstance.TileWidth / 2), -(existingInstance.TileHeight / 2),
								existingInstance.TileWidth, existingInstance.TileHeight),
								IsClippingEnabled = false
							});
							break;
						default:
							continue;
					}
				}
				else
				{
					nextEntity = reader.ContentManager.Load<Entity>(contentFileName.EnsurePrefixed("Data/"));
				}
				// Every entity is shifted by half a tile in X and Y. With 32x32 tiles, a stored
				// (64, 96, 0) becomes (80, 112, 0). Integer division drops the half pixel when a
				// tile size is odd.
				nextEntity.Position = position + new Vector3(existingInstance.TileWidth / 2, existingInstance.TileHeight / 2, 0);
				nextEntity.Rotation = rotation;
				nextEntity.Scaling = scaling;
				existingInstance.Entities.Add(nextEntity);
			}

			int markerCount = reader.ReadInt32();
			for (int i = 0; i < markerCount; i++)
			{
				string markerType = reader.ReadString();
				Vector3 markerPosition = reader.ReadVector3();
				int propertyCount = reader.ReadInt32();
				Dictionary<string, string> properties = new Dictionary<string,string>();
				for (int j = 0; j < propertyCount; j++)
				{
					properties[reader.ReadString()] = reader.ReadString();
				}
				// Marker properties are kept as an array of the key/value pairs from the
				// dictionary.
				existingInstance.Markers.Add(new Marker
					{
						Type = markerType,
						Position = markerPosition,
						Properties = properties.ToArray()
					});
			}

			return existingInstance;
		}
		#endregion
	}
}
