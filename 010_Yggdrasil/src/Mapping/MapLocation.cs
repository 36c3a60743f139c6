using SolnoLix.Core.Extensions;
using SolnoLix.Core.Math;

namespace Yggdrasil.Mapping
{
    /// <summary>
    /// A structure specifying a location within a given map.
    /// </summary>
    public struct MapLocation
    {
        public string MapId { get; private set; }

        public int Column { get; private set; }

        public int Row { get; private set; }

        /// <summary>
        /// Chaining to this() zero-initialises the struct so that its auto-property setters may be
        /// assigned inside the constructor.
        /// </summary>
        public MapLocation(string mapId, int column, int row)
            : this()
        {
            this.MapId = mapId;
            this.Column = column;
            this.Row = row;
        }

        /// <summary>
        /// Get this location as a string.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} - {1},{2}", this.MapId, this.Column, this.Row);
        }

        /// <summary>
        /// Move a location in the specified direction.
        /// </summary>
        /// <param name="location">The location to move.</param>
        /// <param name="direction">The direction to move.</param>
        /// <returns>The new location of the destination.</returns>
        public static MapLocation Move(MapLocation location, Direction direction)
        {
            var column = location.Column;
            var row = location.Row;

            // Rows grow southward, so north means row minus one. A diagonal changes both axes, and
            // a direction not listed for an axis leaves it unchanged.
            if (direction.IsIn(Direction.North, Direction.NorthEast, Direction.NorthWest))
                row -= 1;
            else if (direction.IsIn(Direction.South, Direction.SouthEast, Direction.SouthWest))
                row += 1;

            if (direction.IsIn(Direction.East, Direction.NorthEast, Direction.SouthEast))
                column += 1;
            else if (direction.IsIn(Direction.West, Direction.NorthWest, Direction.SouthWest))
                column -= 1;

            // The map id is carried over. Column and row are not bounds-checked and may become
            // negative.
            return new MapLocation(location.MapId, column, row);
        }
    }
}
