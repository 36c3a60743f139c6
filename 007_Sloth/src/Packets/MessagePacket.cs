using System;
using System.IO;
using System.Xml.Linq;

namespace Sloth.Packets
{
	/// <summary>
	/// Packet that contains a message for another client or server.
	/// </summary>
	public sealed class MessagePacket : PacketBase
	{
		/// <summary>
		/// Gets or sets the message this packet carries.
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// Initializes a new instance of the MessagePacket class.
		/// </summary>
		public MessagePacket() { }

		/// <summary>
		/// Serializes the packet into the specified <see cref="BinaryWriter"/>.
		/// </summary>
		/// <param name="writer">The BinaryWriter to write to.</param>
		public override void Serialize(BinaryWriter writer)
		{
			// Message must be set, because BinaryWriter.Write rejects a null string.
			writer.Write(this.Message);
		}

		/// <summary>
		/// Deserializes the packet from the specified <see cref="BinaryReader"/>.
		/// </summary>
		/// <param name="reader">The BinaryReader to read from.</param>
		public override void Deserialize(BinaryReader reader)
		{
			this.Message = reader.ReadString();
		}

		/// <summary>
		/// Handles the packet on the client.
		/// </summary>
		public override void Process(Server server, Client target, object data)
		{
			// On the server, the message is prefixed with the sender's name and relayed. On a
			// client it is printed.
			if(server != null)
			{
				// ClientKey was set by Server.ReadPacket from the sending connection.
				var sender = server.ClientConnections[this.ClientKey];
				this.Message = string.Format("{0}: {1}", sender.Username, this.Message);
				server.Log("{0}", this.Message);
				// The sender is excluded, so it doesn't receive its own message back.
				server.Broadcast(this, DeliveryMethod.ReliableOrdered, sender.Key);
			}
			else
				Console.WriteLine(this.Message);
		}

		protected override void Log(XElement parent)
		{
			parent.Add(new XElement("Message", this.Message));
		}
	}
}
