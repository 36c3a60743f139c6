using System;
using System.Linq;
using SolnoLix.Core.Math;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lust;

namespace Yggdrasil.Mapping
{
    /// <summary>
    /// Defines a layer of the map.
    /// </summary>
    public sealed class MapLayer
    {
        /// <summary>
        /// The map nodes within the layer.
        /// </summary>
        private MapNodeBase[] nodes = null;

        /// <summary>
        /// The width of the map.
        /// </summary>
        public Int32 Width { get; private set; }

        /// <summary>
        /// The height of the map.
        /// </summary>
        public Int32 Height { get; private set; }

        /// <summary>
        /// Gets or sets a specific node of the layer.
        /// </summary>
        /// <param name="column">The column to index.</param>
        /// <param name="row">The row to index.</param>
        /// <returns>The <see cref="MapNodeBase" /> at the specified location.</returns>
        public MapNodeBase this[Int32 column, Int32 row]
        {
            get 
            {
                // Wrapping happens before the index is computed. Without cylindrical indexing the
                // coordinates are used raw: a column at or past Width lands in a later row, for
                // example (Width, 0) reads the same cell as (0, 1). Only an index outside the
                // array throws.
                if (SupportsCylindricalIndexing)
                    NormalizeCoordinates(ref column, ref row);

                return nodes[ColumnRowToIndex(column, row)]; 
            }

            set 
            {
                if (SupportsCylindricalIndexing)
                    NormalizeCoordinates(ref column, ref row);

                nodes[ColumnRowToIndex(column, row)] = value;
            }
        }

        /// <summary>
        /// Gets or sets whether this maplayer supports cylindrical indexing.
        /// </summary>
        public Boolean SupportsCylindricalIndexing { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapLayer" /> class.
        /// </summary>
        /// <param name="width">The width of the layer.</param>
        /// <param name="height">The height of the layer.</param>
        /// <param name="supportCylindricalIndexing">Whether the layer supports cylindrical indexing.</param>
        public MapLayer(Int32 width, Int32 height, Boolean supportCylindricalIndexing = false)
        {
            // Nodes are stored row-major in a single array of width * height entries, all null at
            // first.
            this.nodes = new MapNodeBase[width * height];
            this.Width = width;
            this.Height = height;
            this.SupportsCylindricalIndexing = supportCylindricalIndexing;
        }

        /// <summary>
        /// Normalizes the column and the row if the layer supports cylindrical indexing.
        /// </summary>
        /// <param name="column">The column to normalize.</param>
        /// <param name="row">The row to normalize.</param>
        private void NormalizeCoordinates(ref Int32 column, ref Int32 row)
        {
            // Calculate the normalized column index
            if (column < 0)
            {
                // Width is added repeatedly until the column is non-negative. For example, Width
                // 10 and column -23 gives -13, then -3, then 7.
                while (column < 0)
                    column = Width + column;
            }
            else if (column >= Width)
            {
                // Width is subtracted until the column is below Width. For example, 25 with Width
                // 10 gives 15, then 5.
                while (column >= Width)
                    column = column - Width;
            }

            // Calculate the normalized row index
            if (row < 0)
            {
                // The same wrapping as for columns, using Height. For example, Height 8 and row -3
                // gives 5.
                while (row < 0)
                    row = Height + row;
            }
            else if (row >= Height)
            {
                // For example, Height 8 and row 17 gives 9, then 1.
                while (row >= Height)
                    row = row - Height;
            }
        }

        /// <summary>
        /// Draws the nodes on the screen.
        /// </summary>
        /// <param name="renderer">The renderer used to draw the nodes.</param>
        /// <param name="tileSet">The tileset to use when rendering the nodes.</param>
        /// <param name="tileWidth">The width of the tiles, in pixels.</param>
        /// <param name="tileHeight">The height of the tiles, in pixels.</param>
        /// <param name="startColumn">The starting column of the rendering routine.</param>
        /// <param name="startRow">The starting row of the rendering routine.</param>
        /// <param name="endColumn">The ending column of the rendering routine.</param>
        /// <param name="endRow">The ending row of the rendering routine.</param>
        /// <param name="z">The z-index to render the nodes on.</param>
        public void Draw(Renderer renderer, TileSet tileSet, Int32 tileWidth, Int32 tileHeight, Int32 startColumn, Int32 startRow, Int32 endColumn, Int32 endRow, float z = 0.0f)
        {
            // Crop the visible part of the layer
            MapLayer visibleNodes = GetNodes(startColumn, startRow, endColumn, endRow);

            // Tiles are placed at absolute col/row times the tile size. The cropped layer is
            // indexed relative to startColumn/startRow, hence the subtraction when reading nodes.
            for (Int32 row = startRow; row < endRow; row++)
            {
                for (Int32 col = startColumn; col < endColumn; col++)
                {
                    // Get the node at the specified row/column
                    MapNodeBase node = visibleNodes[col - startColumn, row - startRow];

                    // Make sure it is valid before rendering if its a valid
                    // node except with no brushes.
                    if (node == null || node.IsValid() == false)
                        continue;

                    // Build the effects from the node flags
                    SpriteEffects effects = SpriteEffects.None;

                    if (node.Flags.HasFlag(MapNodeFlags.FlipHorizontally))
                        effects |= SpriteEffects.FlipHorizontally;

                    if (node.Flags.HasFlag(MapNodeFlags.FlipVertically))
                        effects |= SpriteEffects.FlipVertically;

                    // Without a brush, enough alpha or a tileset, draw a plain rectangle.
                    if (node.BrushIndex < 0 || node.Color.A < 16 || tileSet == null)
                    {
                        // Draws a simple, filled rectangle.
                        renderer.DrawFilledRectangle(col * tileWidth, row * tileHeight, tileWidth, tileHeight, node.Color);
                        continue;
                    }
                    
                    // Draws a tile from a texture atlas.
                    tileSet.DrawBrush(renderer, node.BrushIndex, col * tileWidth, row * tileHeight, tileWidth, tileHeight, effects, node.Color, z);
                }
            }
        }

        /// <summary>
        /// Gets a smaller part of the map within the specific rectangular
        /// coordinate space.
        /// </summary>
        /// <param name="startColumn">The starting column.</param>
        /// <param name="startRow">The starting row.</param>
        /// <param name="endColumn">The ending column.</param>
        /// <param name="endRow">The ending row.</param>
        /// <returns>A new <see cref="MapLayer" />, cropped to the specified bounds.</returns>
        public MapLayer GetNodes(Int32 startColumn, Int32 startRow, Int32 endColumn, Int32 endRow)
        {
            SolnoLix.Core.Math.MathHelper.Verify(ref startColumn, ref endColumn);
            SolnoLix.Core.Math.MathHelper.Verify(ref startRow, ref endRow);

            int newWidth = endColumn - startColumn;
            int newHeight = endRow - startRow;

            // A zero-width or zero-height range returns null instead of an empty layer, so callers
            // must check for null.
            if (newWidth == 0 || newHeight == 0)
                return null;

            // The crop inherits the cylindrical flag. When it is set, a range that runs past an
            // edge is filled with wrapped nodes from this layer.
            MapLayer newLayer = new MapLayer(newWidth, newHeight, this.SupportsCylindricalIndexing);

            for (int r = 0; r < endRow - startRow; r++)
            {
                for (int c = 0; c < endColumn - startColumn; c++)
                {
                    // The target indices stay within newLayer's own bounds. Only the source read
                    // can wrap.
                    newLayer[c, r] = this[c + startColumn, r + startRow];
                }
            }

            return newLayer;
        }

        /// <summary>
        /// Determines whether a node at a specified column and row are valid.
        /// </summary>
        /// <param name="column">The column to check.</param>
        /// <param name="row">The row to check.</param>
        /// <returns>A value indicating whether the node is valid.</returns>
        public Boolean IsValid(Int32 column, Int32 row)
        {
            if (SupportsCylindricalIndexing)
                NormalizeCoordinates(ref column, ref row);

            // After wrapping, this check can only fail on a non-cylindrical layer. Out-of-range
            // coordinates there return false instead of reading the array.
            if (column < 0 || row < 0 || column >= Width || row >= Height)
                return false;

            MapNodeBase node = this[column, row];
            return node != null && node.IsValid();
        }

        /// <summary>
        /// Determines whether the node at a specified column and row are occupied.
        /// </summary>
        /// <param name="column">The column to check.</param>
        /// <param name="row">The row to check.</param>
        /// <returns>A value indicating whether the node through which the
        /// object should travel is occupied or not.</returns>
        public Boolean IsOccupied(Int32 column, Int32 row)
        {
            if (SupportsCylindricalIndexing)
                NormalizeCoordinates(ref column, ref row);

            // Unlike IsValid, there is no bounds check here. Coordinates outside a non-cylindrical
            // layer go straight to the array index.
            MapNodeBase node = this[column, row];
            return node != null && node.IsOccupied();
        }

        /// <summary>
        /// Converts the column and row supplied into an index within the 1D node array.
        /// </summary>
        /// <param name="column">The column to convert.</param>
        /// <param name="row">The row to convert.</param>
        /// <returns>An <see cref="Int32" /> containing the index in the 1D node array.</returns>
        public Int32 ColumnRowToIndex(Int32 column, Int32 row)
        {
            if (SupportsCylindricalIndexing)
                NormalizeCoordinates(ref column, ref row);

            // Row-major index. For example, Width 10 with column 3 and row 2 gives 23.
            return row * Width + column;
        }

        /// <summary>
        /// Converts an index within the 1D node array to two-dimensional coordinates.
        /// </summary>
        /// <param name="index">The index to convert.</param>
        /// <returns>A <see cref="Tuple{Int32, Int32}" /> containing the column and row.</returns>
        public Tuple<Int32, Int32> IndexToColumnRow(int index)
        {
            // The inverse of ColumnRowToIndex: with Width 10, index 23 gives column 3 and row 2. A
            // Width of zero divides by zero.
            return new Tuple<int, int>(index % this.Width, index / this.Width);
        }

        /// <summary>
        /// Converts an index within the 1D node array to two-dimensional
        /// coordinates.
        /// </summary>
        /// <param name="index">The index to convert.</param>
        /// <param name="column">The column to set.</param>
        /// <param name="row">The row to set.</param>
        public void IndexToColumnRow(int index, out int column, out int row)
        {
            // The same mapping as the tuple overload. With Width 10, index 23 gives column 3 and
            // row 2.
            column = index % this.Width;
            row = index / this.Width;
        }

        /// <summary>
        /// Determines whether the specified column and row pair lies within the map.
        /// </summary>
        /// <param name="column">The column to check.</param>
        /// <param name="row">The row to check.</param>
        /// <returns>A value indicating whether the nodes lies within the map.</returns>
        public Boolean IsInBounds(Int32 column, Int32 row)
        {
            // A cylindrical layer wraps every coordinate, so any pair counts as inside.
            if (SupportsCylindricalIndexing)
                return true;

            return column >= 0 && column < Width && row >= 0 && row < Height;
        }

        /// <summary>
        /// Determines whether map can transition towards the specified node given the direction of approach.
        /// </summary>
        /// <param name="column">The column to check.</param>
        /// <param name="row">The row to check.</param>
        /// <param name="comingFromDirection">The direction of approach.</param>
        /// <returns>A value indicating whether the node can be entered from that direction.</returns>
        public Boolean CanTransitionTo(Int32 column, Int32 row, Direction comingFromDirection)
        {
            if (SupportsCylindricalIndexing)
                NormalizeCoordinates(ref column, ref row);

            MapNodeBase node = this[column, row];
            // An empty (null) node can always be entered. Otherwise the node decides from the
            // approach direction.
            return node == null || node.CanTransitionTo(comingFromDirection);
        }

        /// <summary>
        /// Executes a function for each element in the layer.
        /// </summary>
        /// <param name="callback">The callback to execute for each element in the layer.</param>
        public void ForEach(MapLayerForEachCallback callback)
        {
            for (int row = 0; row < Height; row++)
            {
                for (int col = 0; col < Width; col++)
                    this[col, row] = callback(col, row, this[col, row]);
            }
        }
    }
}
