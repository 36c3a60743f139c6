/*
 * Adapts a Lidgren outgoing message to the BinaryWriter interface, so packet Serialize methods and
 * Server.SendPacket and Broadcast write fields through one API. Each supported overload appends
 * the value to the message, and these widths and order form the layout MessageReader reads back.
 * Character arrays and decimals throw InvalidOperationException.
 */
using System;
using System.IO;
using Lidgren.Network;

namespace Sloth
{
	public sealed class MessageWriter : BinaryWriter
	{
		private NetOutgoingMessage message;

		/// <summary>
		/// The base parameterless constructor leaves the writer on Stream.Null, so all output lands
		/// in message instead.
		/// </summary>
		public MessageWriter(NetOutgoingMessage message)
		{
			this.message = message;
		}

		public override void Write(bool value)
		{
			this.message.Write(value);
		}

		public override void Write(byte value)
		{
			this.message.Write(value);
		}

		public override void Write(byte[] value)
		{
			this.message.Write(value);
		}

		public override void Write(byte[] buffer, int index, int count)
		{
			this.message.Write(buffer, index, count);
		}

		/// <summary>
		/// Written as its 16-bit code unit, which MessageReader.ReadChar reads back with ReadInt16;
		/// for example 'A' goes out as 65.
		/// </summary>
		public override void Write(char value)
		{
			this.message.Write((ushort)value);
		}

		public override void Write(char[] value)
		{
			throw new InvalidOperationException("This method is not supported by MessageWriter.");
		}

		public override void Write(char[] chars, int index, int count)
		{
			throw new InvalidOperationException("This method is not supported by MessageWriter.");
		}

		public override void Write(decimal value)
		{
			throw new InvalidOperationException("This method is not supported by MessageWriter.");
		}

		public override void Write(double value)
		{
			this.message.Write(value);
		}

		public override void Write(float value)
		{
			this.message.Write(value);
		}

		public override void Write(int value)
		{
			this.message.Write(value);
		}

		public override void Write(long value)
		{
			this.message.Write(value);
		}

		public override void Write(sbyte value)
		{
			this.message.Write(value);
		}

		public override void Write(short value)
		{
			this.message.Write(value);
		}

		public override void Write(string value)
		{
			this.message.Write(value);
		}

		public override void Write(uint value)
		{
			this.message.Write(value);
		}

		public override void Write(ulong value)
		{
			this.message.Write(value);
		}

		public override void Write(ushort value)
		{
			this.message.Write(value);
		}
	}
}
