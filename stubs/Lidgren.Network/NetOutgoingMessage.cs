// Stand-in for Lidgren.Network, written for this project (Lidgren.Network is served by no registry here).
// It carries only what 007_Sloth calls. Messages travel over TCP streams, so every delivery method
// is delivered reliably and in order.
using System.IO;
using System.Text;

namespace Lidgren.Network
{
	/// <summary>
	/// A message being written, made by <see cref="NetPeer.CreateMessage"/>. Values are stored little-endian,
	/// strings as a length-prefixed UTF-8 run, in the layout that <see cref="NetIncomingMessage"/> reads back.
	/// </summary>
	public sealed class NetOutgoingMessage
	{
		private readonly MemoryStream buffer;
		private readonly BinaryWriter writer;

		internal NetOutgoingMessage()
		{
			this.buffer = new MemoryStream();
			this.writer = new BinaryWriter(this.buffer, Encoding.UTF8);
		}

		internal byte[] ToArray()
		{
			this.writer.Flush();
			return this.buffer.ToArray();
		}

		public void Write(bool value) { this.writer.Write(value); }

		public void Write(byte value) { this.writer.Write(value); }

		public void Write(sbyte value) { this.writer.Write(value); }

		public void Write(short value) { this.writer.Write(value); }

		public void Write(ushort value) { this.writer.Write(value); }

		public void Write(int value) { this.writer.Write(value); }

		public void Write(uint value) { this.writer.Write(value); }

		public void Write(long value) { this.writer.Write(value); }

		public void Write(ulong value) { this.writer.Write(value); }

		public void Write(float value) { this.writer.Write(value); }

		public void Write(double value) { this.writer.Write(value); }

		/// <summary>
		/// Writes a string; null is written as the empty string.
		/// </summary>
		public void Write(string value) { this.writer.Write(value ?? string.Empty); }

		/// <summary>
		/// Writes the bytes themselves, without a length.
		/// </summary>
		public void Write(byte[] source) { this.writer.Write(source); }

		/// <summary>
		/// Writes count bytes of source from offset, without a length.
		/// </summary>
		public void Write(byte[] source, int offsetInBytes, int numberOfBytes) { this.writer.Write(source, offsetInBytes, numberOfBytes); }
	}
}
