/*
 * Extension methods that read XNA Point, Vector, Rectangle and Color values from a BinaryReader.
 * Each reads its components in constructor order (X, Y, then Z, W, or Width, Height), which C#'s
 * left-to-right argument evaluation guarantees, so the stream layout must follow that order.
 */
using Microsoft.Xna.Framework;
using System.IO;


namespace Lust.Extensions {
	/// <summary>
	/// Defines an extension class for BinaryReader and BinaryWriter that adds methods for serializing and deserializing Xna types.
	/// </summary>
	static class BinaryIOExtensions {
		public static Point ReadXnaPoint(this BinaryReader reader) {
			return new Point(reader.ReadInt32(), reader.ReadInt32());
		}

		public static Vector2 ReadVector2(this BinaryReader reader) {
			return new Vector2(reader.ReadSingle(), reader.ReadSingle());
		}

		public static Vector3 ReadVector3(this BinaryReader reader) {
			return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		}

		public static Vector4 ReadVector4(this BinaryReader reader) {
			return new Vector4(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		}

		public static Rectangle ReadXnaRectangle(this BinaryReader reader) {
			return new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
		}

		public static Color ReadXnaColor(this BinaryReader reader) {
			// Bytes are read as R, G, B, A, and FromNonPremultiplied scales the colour by alpha,
			// so stored (255, 0, 0, 128) loads as roughly half-intensity red.
			return Color.FromNonPremultiplied(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
		}
	}
}
