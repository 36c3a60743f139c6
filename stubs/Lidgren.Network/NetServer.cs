// Stand-in for Lidgren.Network, written for this project (Lidgren.Network is served by no registry here).
// It carries only what 007_Sloth calls. Messages travel over TCP streams, so every delivery method
// is delivered reliably and in order.
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace Lidgren.Network
{
	/// <summary>
	/// A peer that listens for <see cref="NetClient"/>s on <see cref="NetPeerConfiguration.Port"/> (all local addresses).
	/// </summary>
	public sealed class NetServer : NetPeer
	{
		private TcpListener listener;

		public NetServer(NetPeerConfiguration configuration)
			: base(configuration)
		{
		}

		/// <summary>
		/// Begins listening and accepting connections.
		/// </summary>
		public override void Start()
		{
			base.Start();
			this.listener = TcpListener.Create(this.Configuration.Port);
			this.listener.Start();
			Thread thread = new Thread(this.AcceptLoop);
			thread.IsBackground = true;
			thread.Name = "Lidgren.Network stand-in listener";
			thread.Start();
		}

		private void AcceptLoop()
		{
			TcpListener listening = this.listener;
			while(true)
			{
				TcpClient socket;
				try
				{
					socket = listening.AcceptTcpClient();
				}
				catch(SocketException)
				{
					return;
				}
				catch(System.InvalidOperationException)
				{
					// Shutdown stopped the listener (possibly before this loop first waited on it).
					return;
				}
				new NetConnection(this, socket).StartReceiving();
			}
		}

		/// <summary>
		/// Answers a client's Connect frame: a wrong application identifier is denied; otherwise the application
		/// approves it through a ConnectionApproval message carrying the hail.
		/// </summary>
		internal void HandleConnect(NetConnection connection, string appIdentifier, long remoteIdentifier, byte[] hail)
		{
			connection.RemoteUniqueIdentifier = remoteIdentifier;
			connection.SetAwaitingApproval();

			if(appIdentifier != this.Configuration.AppIdentifier)
				connection.Deny("Wrong application identifier");
			else
				this.Receive(NetIncomingMessageType.ConnectionApproval, connection, hail);
		}

		/// <summary>
		/// Sends a message to one connected client.
		/// </summary>
		public void SendMessage(NetOutgoingMessage message, NetConnection recipient, NetDeliveryMethod method)
		{
			recipient.SendData(message.ToArray(), method);
		}

		/// <summary>
		/// Sends a message to each of the given clients. Each connection is a single ordered stream here, so the
		/// sequence channel does not change delivery.
		/// </summary>
		public void SendMessage(NetOutgoingMessage message, IList<NetConnection> recipients, NetDeliveryMethod method, int sequenceChannel)
		{
			byte[] data = message.ToArray();
			foreach(NetConnection recipient in recipients)
				recipient.SendData(data, method);
		}

		/// <summary>
		/// Stops listening and disconnects every client with the given reason.
		/// </summary>
		public void Shutdown(string bye)
		{
			if(this.listener != null)
				this.listener.Stop();
			foreach(NetConnection connection in this.GetConnections())
				connection.Disconnect(bye);
		}
	}
}
