using System;
using System.IO;
using System.Xml.Linq;

namespace Sloth.Packets
{
	/// <summary>
	/// Packet in which a client or server checks its connectivity to the other party's end.
	/// </summary>
	public sealed class PingPacket : PacketBase
	{
		/// <summary>
		/// Gets or sets the key of the source client.
		/// </summary>
		public string SourceClientKey { get; set; }

		/// <summary>
		/// Gets or sets whether the packet is a response.
		/// </summary>
		public bool IsResponse { get; set; }

		/// <summary>
		/// Initializes a new instance of the PingPacket class.
		/// </summary>
		public PingPacket() { }

		/// <summary>
		/// Initializes a new instance of the PingPacket class using the specified parameters.
		/// </summary>
		/// <param name="sourceClientKey"></param>
		/// <param name="isResponse"></param>
		public PingPacket(string sourceClientKey, bool isResponse)
		{
			this.SourceClientKey = sourceClientKey;
			this.IsResponse = isResponse;
		}

		/// <summary>
		/// Serializes the packet into the specified <see cref="BinaryWriter"/>.
		/// </summary>
		/// <param name="writer">The BinaryWriter to write to.</param>
		public override void Serialize(BinaryWriter writer)
		{
			// A null key is sent as an empty string, so receivers never see null.
			writer.Write(this.SourceClientKey ?? string.Empty);
			writer.Write(this.IsResponse);
		}

		/// <summary>
		/// Deserializes the packet from the specified <see cref="BinaryReader"/>.
		/// </summary>
		/// <param name="reader">The BinaryReader to read from.</param>
		public override void Deserialize(BinaryReader reader)
		{
			this.SourceClientKey = reader.ReadString();
			this.IsResponse = reader.ReadBoolean();
		}

		/// <summary>
		/// Handles the received packet on the client.
		/// </summary>
		public override void Process(Server server, Client target, object data)
		{
			// A response completes a ping and a request gets answered. Each side answers through
			// its own send method.
			if(this.IsResponse)
			{
				if(server == null)
					target.Log("Server responded");
				else
				{
					var source = server.ClientConnections[this.ClientKey];
					// The time is measured from the connection's LastPingTime, which is then
					// reset. A response also marks the connection Connected.
					server.Log("{0} responded in {1} ms", source.Username, (DateTime.Now - source.LastPingTime).TotalMilliseconds);
					source.State = ConnectionState.Connected;
					source.LastPingTime = DateTime.Now;
				}
			}
			else
			{
				if(server == null)
					target.SendPacket(new PingPacket(target.Key, true));
				else
				{
					var sender = server.ClientConnections[this.ClientKey];
					// The server answers only the sender, with an empty source key.
					server.SendPacket(new PingPacket(null, true), sender);
				}
			}
		}

		protected override void Log(XElement parent)
		{
			parent.Add(new XElement("SourceClientKey", this.SourceClientKey));
			parent.Add(new XElement("IsResponse", this.IsResponse));
		}
	}
}
