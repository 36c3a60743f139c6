// Stand-in for Lidgren.Network, written for this project (Lidgren.Network is served by no registry here).
// It carries only what 007_Sloth calls. Messages travel over TCP streams, so every delivery method
// is delivered reliably and in order.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Lidgren.Network
{
	/// <summary>
	/// What <see cref="NetServer"/> and <see cref="NetClient"/> share: the configuration, a random unique identifier,
	/// message creation and the queue of received messages that <see cref="ReadMessage"/> empties.
	/// </summary>
	public abstract class NetPeer
	{
		private readonly ConcurrentQueue<NetIncomingMessage> received = new ConcurrentQueue<NetIncomingMessage>();
		private readonly ConcurrentBag<NetIncomingMessage> recycled = new ConcurrentBag<NetIncomingMessage>();
		private readonly List<NetConnection> connections = new List<NetConnection>();

		protected NetPeer(NetPeerConfiguration configuration)
		{
			this.Configuration = configuration;
			this.UniqueIdentifier = Random.Shared.NextInt64(1, long.MaxValue);
		}

		/// <summary>
		/// Gets the configuration the peer was made with.
		/// </summary>
		public NetPeerConfiguration Configuration { get; private set; }

		/// <summary>
		/// Gets the identifier of this peer; the other side of a connection sees it as <see cref="NetConnection.RemoteUniqueIdentifier"/>.
		/// </summary>
		public long UniqueIdentifier { get; private set; }

		internal bool IsStarted { get; private set; }

		/// <summary>
		/// Starts the peer. A server begins listening on <see cref="NetPeerConfiguration.Port"/>.
		/// </summary>
		public virtual void Start()
		{
			// Unlike Lidgren, where Start binds a socket for every peer, this stub's Start only
			// records that the peer started; only the server binds, in its override.
			this.IsStarted = true;
		}

		/// <summary>
		/// Creates an empty message to write and send.
		/// </summary>
		public NetOutgoingMessage CreateMessage()
		{
			return new NetOutgoingMessage();
		}

		/// <summary>
		/// Takes the oldest received message, or returns null when none is waiting. Never blocks.
		/// </summary>
		public NetIncomingMessage ReadMessage()
		{
			NetIncomingMessage message;
			return this.received.TryDequeue(out message) ? message : null;
		}

		/// <summary>
		/// Gives a read message back so that its object is reused for a later message; it must not be read afterwards.
		/// </summary>
		public void Recycle(NetIncomingMessage message)
		{
			message.Reset(NetIncomingMessageType.Error, null, new byte[0]);
			this.recycled.Add(message);
		}

		internal void Receive(NetIncomingMessageType type, NetConnection sender, byte[] data)
		{
			if(!this.Configuration.IsMessageTypeEnabled(type))
				return;

			NetIncomingMessage message;
			if(!this.recycled.TryTake(out message))
				message = new NetIncomingMessage();
			message.Reset(type, sender, data);
			this.received.Enqueue(message);
		}

		internal void ReceiveStatus(NetConnection sender, NetConnectionStatus status, string reason)
		{
			NetOutgoingMessage content = new NetOutgoingMessage();
			content.Write((byte)status);
			content.Write(reason);
			this.Receive(NetIncomingMessageType.StatusChanged, sender, content.ToArray());
		}

		internal void AddConnection(NetConnection connection)
		{
			lock(this.connections)
				this.connections.Add(connection);
		}

		internal void RemoveConnection(NetConnection connection)
		{
			lock(this.connections)
				this.connections.Remove(connection);
		}

		internal List<NetConnection> GetConnections()
		{
			lock(this.connections)
				return new List<NetConnection>(this.connections);
		}
	}
}
