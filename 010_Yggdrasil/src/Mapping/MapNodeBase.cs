/*
 * Base class for map cells, holding a brush index, flags and a tint color. Subclasses may override
 * occupancy and per-direction walkability, which by default report the cell as unoccupied and
 * enterable from every direction.
 */
namespace Yggdrasil.Mapping
{
    using System;

    using SolnoLix.Core.Math;

    using Microsoft.Xna.Framework;

    public abstract class MapNodeBase
    {
        #region Properties

        public Int32 BrushIndex { get; set; }

        public MapNodeFlags Flags { get; set; }

        public Color Color { get; set; }

        #endregion

        #region Constructors and Finalizer

        /// <summary>
        /// Default ctor.
        /// </summary>
        protected MapNodeBase()
        {
        }

        protected MapNodeBase(Int32 brushIndex, MapNodeFlags flags, Color color)
            : this()
        {
            BrushIndex = brushIndex;
            Flags = flags;
            Color = color;
        }

        #endregion

        public Boolean IsValid()
        {
            // A node is valid when its color has any alpha or its brush index is non-negative, so
            // a brush index of -1 with a fully transparent color is empty.
            return Color.A != 0 || BrushIndex >= 0;
        }

        public virtual Boolean IsOccupied()
        {
            return false;
        }

        public virtual Boolean CanTransitionTo(Direction direction)
        {
            return true;
        }
    }
}
