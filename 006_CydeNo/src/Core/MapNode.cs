/*
 * Map cell that adds a passability value to the base node. Every constructor sets the colour to
 * white.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Yggdrasil.Components;
using Yggdrasil.Mapping;
using Yggdrasil.Utilities;

namespace CydeNo.Core
{
	public sealed class MapNode : MapNodeBase
	{
		#region <Properties>

		public Passability Passability { get; set; }
		#endregion

		#region <Constructors>

		public MapNode()
		{
			Color = Color.White;
		}

		public MapNode(int brushIndex)
		{
			Color = Color.White;
			BrushIndex = brushIndex;
			Passability = Passability.None;
		}

		/// <summary>
		/// Collision nodes get brush index -1, which keeps them apart from the tile indices read
		/// for the graphic layers.
		/// </summary>
		public MapNode(Passability passability)
		{
			Color = Color.White;
			BrushIndex = -1;
			Passability = passability;
		}
		#endregion
	}
}
