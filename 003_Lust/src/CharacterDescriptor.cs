/*
 * Describes one bitmap-font glyph: its texture region, draw offset, advance, page, channel and
 * kerning pairs.
 */
using System;
using Microsoft.Xna.Framework;

namespace Lust
{
	public sealed class CharacterDescriptor
	{
		public int Id { get; set; }
		public Rectangle TextureRegion { get; set; }
		public Point Offset { get; set; }
		public int Advance { get; set; }
		public int Page { get; set; }
		public int Channel { get; set; }
		public Tuple<char, int>[] KerningPairs { get; set; }
	}
}
