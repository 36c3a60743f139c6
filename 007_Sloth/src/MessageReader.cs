/*
 * Adapts a Lidgren incoming message to the BinaryReader interface, so packet Deserialize methods
 * can read fields without knowing the transport. Each typed read forwards to the message and
 * consumes bits from its current position, so fields must be read in the same order and widths
 * MessageWriter wrote them. Character-array reads throw InvalidOperationException.
 */
using System;
using System.IO;
using Lidgren.Network;

namespace Sloth
{
	public sealed class MessageReader : BinaryReader
	{
		private NetIncomingMessage message;

		public MessageReader(NetIncomingMessage message)
			: base(new MemoryStream())
		{
			this.message = message;
		}

		/// <summary>
		/// Reads a full 32-bit integer, not a single character as the base reader would.
		/// </summary>
		public override int Read()
		{
			return this.message.ReadInt32();
		}

		public override int Read(byte[] buffer, int index, int count)
		{
			this.message.ReadBytes(buffer, index, count);
			return count;
		}

		public override int Read(char[] buffer, int index, int count)
		{
			throw new InvalidOperationException("This method is not supported by MessageReader.");
		}

		public override bool ReadBoolean()
		{
			return this.message.ReadBoolean();
		}

		public override byte ReadByte()
		{
			return this.message.ReadByte();
		}

		public override byte[] ReadBytes(int count)
		{
			return this.message.ReadBytes(count);
		}

		/// <summary>
		/// Characters travel as 16-bit values, matching MessageWriter.Write(char), which writes a
		/// ushort.
		/// </summary>
		public override char ReadChar()
		{
			return (char)this.message.ReadInt16();
		}

		public override char[] ReadChars(int count)
		{
			throw new InvalidOperationException("This method is not supported by MessageReader.");
		}

		/// <summary>
		/// Reads a 32-bit float and widens it to decimal, so only single precision comes back.
		/// </summary>
		public override decimal ReadDecimal()
		{
			return (decimal)this.message.ReadSingle();
		}

		public override double ReadDouble()
		{
			return this.message.ReadDouble();
		}

		public override short ReadInt16()
		{
			return this.message.ReadInt16();
		}

		public override int ReadInt32()
		{
			return this.message.ReadInt32();
		}

		public override long ReadInt64()
		{
			return this.message.ReadInt64();
		}

		public override sbyte ReadSByte()
		{
			return this.message.ReadSByte();
		}

		public override float ReadSingle()
		{
			return this.message.ReadSingle();
		}

		public override string ReadString()
		{
			return this.message.ReadString();
		}

		public override ushort ReadUInt16()
		{
			return this.message.ReadUInt16();
		}

		public override uint ReadUInt32()
		{
			return this.message.ReadUInt32();
		}

		public override ulong ReadUInt64()
		{
			return this.message.ReadUInt64();
		}

		/// <summary>
		/// Looks at the next 16 bits without advancing, the same width used for characters.
		/// </summary>
		public override int PeekChar()
		{
			return this.message.PeekInt16();
		}
	}
}
