// Stand-in for Lidgren.Network, written for this project (Lidgren.Network is served by no registry here).
// It carries only what 007_Sloth calls. Messages travel over TCP streams, so every delivery method
// is delivered reliably and in order.
using System.Collections.Generic;
using System.Net;

namespace Lidgren.Network
{
	/// <summary>
	/// Settings of a <see cref="NetServer"/> or <see cref="NetClient"/>.
	/// </summary>
	public sealed class NetPeerConfiguration
	{
		private readonly HashSet<NetIncomingMessageType> enabledMessageTypes;

		/// <summary>
		/// Creates a configuration for the given application identifier. A server only admits clients with the same identifier.
		/// </summary>
		public NetPeerConfiguration(string appIdentifier)
		{
			this.AppIdentifier = appIdentifier ?? string.Empty;
			this.Port = 0;
			this.BroadcastAddress = IPAddress.Broadcast;
			this.enabledMessageTypes = new HashSet<NetIncomingMessageType>
			{
				NetIncomingMessageType.Data,
				NetIncomingMessageType.StatusChanged,
				NetIncomingMessageType.Error,
				NetIncomingMessageType.WarningMessage,
				NetIncomingMessageType.ErrorMessage,
			};
		}

		/// <summary>
		/// Gets the identifier that both ends of a connection must share.
		/// </summary>
		public string AppIdentifier { get; private set; }

		/// <summary>
		/// Gets or sets the port that a server listens on.
		/// </summary>
		public int Port { get; set; }

		/// <summary>
		/// Gets or sets how many connections a server holds at once (Sloth's server approves or refuses each connection itself).
		/// </summary>
		public int MaximumConnections { get; set; }

		/// <summary>
		/// Gets or sets the broadcast address of the local network.
		/// </summary>
		public IPAddress BroadcastAddress { get; set; }

		/// <summary>
		/// Lets messages of the given type reach <see cref="NetPeer.ReadMessage"/>.
		/// </summary>
		public void EnableMessageType(NetIncomingMessageType type)
		{
			lock(this.enabledMessageTypes)
				this.enabledMessageTypes.Add(type);
		}

		/// <summary>
		/// Gets whether messages of the given type reach <see cref="NetPeer.ReadMessage"/>.
		/// </summary>
		internal bool IsMessageTypeEnabled(NetIncomingMessageType type)
		{
			lock(this.enabledMessageTypes)
				return this.enabledMessageTypes.Contains(type);
		}
	}
}
