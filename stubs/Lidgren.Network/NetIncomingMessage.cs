// Stand-in for Lidgren.Network, written for this project (Lidgren.Network is served by no registry here).
// It carries only what 007_Sloth calls. Messages travel over TCP streams, so every delivery method
// is delivered reliably and in order.
using System.IO;
using System.Text;

namespace Lidgren.Network
{
	/// <summary>
	/// A message handed out by <see cref="NetPeer.ReadMessage"/>: data from the other side, a connection approval request
	/// (carrying the client's hail message) or a status change (a status byte, then a reason string).
	/// Reading past the end throws <see cref="EndOfStreamException"/>.
	/// </summary>
	public sealed class NetIncomingMessage
	{
		private MemoryStream buffer;
		private BinaryReader reader;

		internal NetIncomingMessage()
		{
			this.Reset(NetIncomingMessageType.Error, null, new byte[0]);
		}

		/// <summary>
		/// Gets what kind of message this is.
		/// </summary>
		public NetIncomingMessageType MessageType { get; private set; }

		/// <summary>
		/// Gets the connection the message came from or concerns.
		/// </summary>
		public NetConnection SenderConnection { get; private set; }

		internal void Reset(NetIncomingMessageType type, NetConnection sender, byte[] data)
		{
			this.MessageType = type;
			this.SenderConnection = sender;
			this.buffer = new MemoryStream(data, false);
			this.reader = new BinaryReader(this.buffer, Encoding.UTF8);
		}

		public bool ReadBoolean() { return this.reader.ReadBoolean(); }

		public byte ReadByte() { return this.reader.ReadByte(); }

		public sbyte ReadSByte() { return this.reader.ReadSByte(); }

		public short ReadInt16() { return this.reader.ReadInt16(); }

		public ushort ReadUInt16() { return this.reader.ReadUInt16(); }

		public int ReadInt32() { return this.reader.ReadInt32(); }

		public uint ReadUInt32() { return this.reader.ReadUInt32(); }

		public long ReadInt64() { return this.reader.ReadInt64(); }

		public ulong ReadUInt64() { return this.reader.ReadUInt64(); }

		public float ReadSingle() { return this.reader.ReadSingle(); }

		public double ReadDouble() { return this.reader.ReadDouble(); }

		public string ReadString() { return this.reader.ReadString(); }

		/// <summary>
		/// Reads the next 16-bit value without moving past it.
		/// </summary>
		public short PeekInt16()
		{
			long position = this.buffer.Position;
			short value = this.reader.ReadInt16();
			this.buffer.Position = position;
			return value;
		}

		/// <summary>
		/// Reads numberOfBytes bytes.
		/// </summary>
		public byte[] ReadBytes(int numberOfBytes)
		{
			byte[] bytes = new byte[numberOfBytes];
			this.ReadBytes(bytes, 0, numberOfBytes);
			return bytes;
		}

		/// <summary>
		/// Reads numberOfBytes bytes into into, from offset on.
		/// </summary>
		public void ReadBytes(byte[] into, int offset, int numberOfBytes)
		{
			if(this.buffer.Length - this.buffer.Position < numberOfBytes)
				throw new EndOfStreamException("Reading past the end of the message.");
			this.buffer.ReadExactly(into, offset, numberOfBytes);
		}
	}
}
