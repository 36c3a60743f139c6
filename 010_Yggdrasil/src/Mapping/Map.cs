/*
 * Holds a grid map as a stack of equally sized MapLayer objects, one per depth index. Cell reads,
 * writes, drawing, occupancy and walkability checks are routed to those layers. With cylindrical
 * indexing on, the three-argument indexer wraps out-of-range columns and rows around the width and
 * height before reaching a layer. Linear indices number cells layer by layer, then row by row,
 * then column by column. ColumnRowLayerToIndex and the IndexTo methods convert between the linear
 * and coordinate forms.
 */
namespace Yggdrasil.Mapping
{
    using SolnoLix.Core.Math;

    using System;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Callback for ForEach that receives a cell's coordinates and current node, and returns the
    /// node to store back into that cell.
    /// </summary>
    public delegate MapNodeBase MapForEachCallback(Int32 column, Int32 row, Int32 layer, MapNodeBase currentNode);

    public sealed class Map
    {
        #region Properties

        public String MapId { get; set; }

        public String Name { get; set; }

        public Int32 Width { get; private set; }

        public Int32 Height { get; private set; }

        public Int32 Depth { get; private set; }

        public Rectangle Bounds { get; set; }

        public Boolean SupportsCylindricalIndexing { get; set; }

        public MapLocation? StartMarker { get; set; }

        public String TileSetAssetName { get; set; }

        #endregion

        /// <summary>
        /// One layer per depth index, all created in the constructor with the map's width and
        /// height, so indices 0 through Depth-1 are always filled.
        /// </summary>
        private MapLayer[] layers = null;

        #region Indexers

        /// <summary>Gets a particular layer of the map.</summary>
        /// <param name="layer">The layer to retrieve.</param>
        /// <returns>The a particular layer of the map.</returns>
        public MapLayer this[Int32 layer]
        {
            get
            {
                // A layer outside 0 through Depth-1 throws IndexOutOfRangeException from the array
                // access.
                return layers[layer];
            }
        }

        public MapNodeBase this[Int32 column, Int32 row, Int32 layer]
        {
            get
            {
                // Wrapping happens here rather than in the layer, so on a map 10 wide a column of
                // -1 reads column 9.
                if (SupportsCylindricalIndexing)
                    NormalizeCoordinates(ref column, ref row);

                return layers[layer][column, row];
            }
            set
            {
                if (SupportsCylindricalIndexing)
                    NormalizeCoordinates(ref column, ref row);

                layers[layer][column, row] = value;
            }
        }

        #endregion

        #region Constructors and Finalizer

        /// <summary>
        /// Initializes a new instance of the <see cref="Map"/> class.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="depth">The depth.</param>
        /// <param name="supportCylindricalIndexing">
        /// if set to <c>true</c> [support cylindrical indexing].
        /// </param>
        public Map(Int32 width, Int32 height, Int32 depth, Boolean supportCylindricalIndexing = false)
        {
            layers = new MapLayer[depth];
            Width = width;
            Height = height;
            Depth = depth;
            // Bounds starts at the origin and covers the map's width by height, but it can be
            // reassigned independently afterwards.
            Bounds = new Rectangle(0, 0, Width, Height);
            SupportsCylindricalIndexing = supportCylindricalIndexing;

            for (Int32 i = 0; i < depth; i++)
                layers[i] = new MapLayer(width, height, supportCylindricalIndexing);
        }

        #endregion

        /// <summary>
        /// Wraps each coordinate into the range 0 to Width-1 or 0 to Height-1 by repeatedly adding
        /// or subtracting the size. For Width 10, column -13 becomes -3 and then 7, and column 25
        /// becomes 15 and then 5.
        /// </summary>
        private void NormalizeCoordinates(ref Int32 column, ref Int32 row)
        {
            if (column < 0)
            {
                while (column < 0)
                    column = Width + column;
            }
            else if (column >= Width)
            {
                while (column >= Width)
                    column = column - Width;
            }

            if (row < 0)
            {
                while (row < 0)
                    row = Height + row;
            }
            else if (row >= Height)
            {
                while (row >= Height)
                    row = row - Height;
            }
        }

        /// <summary>Draws the specified renderer.</summary>
        /// <param name="renderer">The renderer.</param>
        /// <param name="tileSet">The tile set.</param>
        /// <param name="tileWidth">Width of the tile.</param>
        /// <param name="tileHeight">Height of the tile.</param>
        /// <param name="startColumn">The start column.</param>
        /// <param name="startRow">The start row.</param>
        /// <param name="startLayer">The start layer.</param>
        /// <param name="endColumn">The end column.</param>
        /// <param name="endRow">The end row.</param>
        /// <param name="endLayer">The end layer.</param>
        public void Draw(Lust.Renderer renderer, TileSet tileSet, Int32 tileWidth, Int32 tileHeight, Int32 startColumn, Int32 startRow, Int32 endColumn, Int32 endRow, Int32 startLayer = -1, Int32 endLayer = -1)
        {
            // Negative layer bounds select the full stack, so the defaults draw layers 0 through
            // Depth-1 in ascending order, with higher layers drawn after lower ones.
            startLayer = startLayer < 0 ? 0 : startLayer;
            endLayer = endLayer < 0 ? Depth - 1 : endLayer;
            for (Int32 layer = startLayer; layer <= endLayer; layer++)
                layers[layer].Draw(renderer, tileSet, tileWidth, tileHeight, startColumn, startRow, endColumn, endRow, 0.0f);
        }

        public MapLayer GetNodes(Int32 startColumn, Int32 startRow, Int32 endColumn, Int32 endRow, Int32 layer)
        {
            return layers[layer].GetNodes(startColumn, startRow, endColumn, endRow);
        }

        public Boolean IsValid(Int32 column, Int32 row, Int32 layer)
        {
            // An out-of-range layer returns false here instead of throwing, and the column and row
            // check is left to the layer.
            if (layer < 0 || layer >= Depth)
                return false;

            return layers[layer].IsValid(column, row);
        }

        public Boolean IsOccupied(Int32 column, Int32 row)
        {
            // An occupation on ANY layer means a tile is occupied.

            foreach (MapLayer layer in layers)
            {
                // A cell counts as occupied when any layer reports it; the loop stops at the first
                // such layer.
                if (layer.IsOccupied(column, row))
                    return true;
            }

            return false;
        }

        public Boolean IsOccupied(MapLocation mapLocation)
        {
            return IsOccupied(mapLocation.Column, mapLocation.Row);
        }

        public Int32 ColumnRowLayerToIndex(Int32 column, Int32 row, Int32 layer)
        {
            // For a map 10 wide and 8 tall, column 3, row 2, layer 1 gives 1*80 + 2*10 + 3 = 103.
            // No bounds check or wrapping is applied.
            return layer * (Width * Height) + (row * Width + column);
        }

        public Tuple<Int32, Int32, Int32> IndexToColumnRowLayer(Int32 index)
        {
            Int32 cellsPerLayer = Width * Height;
            // This reverses ColumnRowLayerToIndex: on a 10 by 8 map, index 103 gives layer 1 and
            // remainder 23, which the layer converts to a column and row.
            Int32 layer = index / cellsPerLayer;
            Tuple<Int32, Int32> location = layers[layer].IndexToColumnRow(index % cellsPerLayer);
            return new Tuple<Int32, Int32, Int32>(location.Item1, location.Item2, layer);
        }

        public void IndexToColumnRow(Int32 index, out Int32 column, out Int32 row, out Int32 layer)
        {
            Int32 cellsPerLayer = Width * Height;
            layer = index / cellsPerLayer;

            layers[layer].IndexToColumnRow(index % cellsPerLayer, out column, out row);
        }

        public Boolean IsInBounds(Int32 column, Int32 row)
        {
            // Layer 0 alone is used because every layer shares the map's width and height.
            return layers[0].IsInBounds(column, row);
        }

        public Boolean Contains(MapLocation mapLocation)
        {
            // An empty or whitespace MapId on the location matches any map; otherwise it must
            // equal this map's MapId.
            if (!String.IsNullOrWhiteSpace(mapLocation.MapId) && mapLocation.MapId != MapId)
                return false;

            return IsInBounds(mapLocation.Column, mapLocation.Row);
        }

        public Boolean CanTransitionTo(Int32 column, Int32 row, Direction comingFromDirection)
        {
            // Ensure the node can be walked to on all layers (DANGER: for implementing into a
            // three-dimensional map, this will break)

            foreach (MapLayer layer in layers)
            {
                // The cell is walkable only if every layer allows entry from the given direction,
                // and the first refusal returns false.
                if (!layer.CanTransitionTo(column, row, comingFromDirection))
                    return false;
            }

            return true;
        }

        public Boolean CanTransitionTo(Int32 column, Int32 row, Int32 layer, Direction comingFromDirection)
        {
            // Ensure the node can be walked to on the ONE layer.
            return layers[layer].CanTransitionTo(column, row, comingFromDirection);
        }

        public Boolean CanTransitionTo(MapLocation location, Direction comingFromDirection)
        {
            return CanTransitionTo(location.Column, location.Row, comingFromDirection);
        }

        public Boolean CanTransitionTo(MapLocation location, Int32 layer, Direction comingFromDirection)
        {
            return CanTransitionTo(location.Column, location.Row, layer, comingFromDirection);
        }

        public void ForEach(MapForEachCallback callback)
        {
            // Visits layers in order, rows top to bottom and columns left to right, storing the
            // callback's result back through the indexer.
            for (Int32 layer = 0; layer < Depth; layer++)
            {
                for (Int32 row = 0; row < Height; row++)
                {
                    for (Int32 column = 0; column < Width; column++)
                        this[column, row, layer] = callback(column, row, layer, this[column, row, layer]);
                }
            }
        }
    }
}
