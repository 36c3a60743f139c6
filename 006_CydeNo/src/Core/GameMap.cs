using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Yggdrasil.Components;
using Yggdrasil.Mapping;

namespace CydeNo.Core
{
    /// <summary>
    /// Map data: tile size, tile set, tile and collision layers, BGM list, plus entity and marker
    /// lists.
    /// </summary>
    public sealed class GameMap
    {
        #region Properties

        /// <summary>
        /// Gets or sets the Id of the map.
        /// </summary>
        public string MapId { get; set; }

        /// <summary>
        /// Gets or sets the name of the map.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the tile width of the map.
        /// </summary>
        public int TileWidth { get; set; }

        /// <summary>
        /// Gets or sets the tile height of the map.
        /// </summary>
        public int TileHeight { get; set; }

        /// <summary>
        /// Gets or sets list of BGMs seperated by pipe.
        /// </summary>
        public string BGMs { get; set; }

        /// <summary>
        /// Gets or sets the tile set.
        /// </summary>
        public TileSet TileSet { get; set; }

        /// <summary>
        /// Gets or sets the tile map layer.
        /// </summary>
        public Map Tiles { get; set; }

        /// <summary>
        /// Gets or sets the collision layer.
        /// </summary>
        public MapLayer CollisionLayer { get; set; }

        /// <summary>
        /// Gets the map enitities.
        /// </summary>
        public List<Entity> Entities { get; private set; }

        /// <summary>
        /// Gets the map markers.
        /// </summary>
        public List<Marker> Markers { get; private set; }

        #endregion

        #region Constructors
        
        /// <summary>
        /// Entities and Markers have private setters and are only assigned here, so after
        /// construction they are never null and callers can add to them directly.
        /// </summary>
        public GameMap()
        {
            Entities = new List<Entity>();
            Markers = new List<Marker>();
        }
        
        #endregion
    }
}
