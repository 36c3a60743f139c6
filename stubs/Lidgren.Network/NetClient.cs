// Stand-in for Lidgren.Network, written for this project (Lidgren.Network is served by no registry here).
// It carries only what 007_Sloth calls. Messages travel over TCP streams, so every delivery method
// is delivered reliably and in order.
using System;
using System.Net.Sockets;
using System.Threading;

namespace Lidgren.Network
{
	/// <summary>
	/// A peer that connects to one <see cref="NetServer"/>.
	/// </summary>
	public sealed class NetClient : NetPeer
	{
		private readonly object connectionLock = new object();
		private NetConnection serverConnection;
		private bool disconnectRequested;

		public NetClient(NetPeerConfiguration configuration)
			: base(configuration)
		{
		}

		/// <summary>
		/// The connection to the server, once the socket is connected; null before that.
		/// </summary>
		public NetConnection ServerConnection
		{
			get { return this.serverConnection; }
		}

		/// <summary>
		/// Starts connecting to the server at host:port in the background, sending the hail message for the server's approval.
		/// The outcome arrives as StatusChanged messages: Connected once approved, Disconnected with a reason otherwise.
		/// </summary>
		public void Connect(string host, int port, NetOutgoingMessage hailMessage)
		{
			if(!this.IsStarted)
				throw new InvalidOperationException("Start the NetClient before connecting.");

			byte[] hail = hailMessage == null ? new byte[0] : hailMessage.ToArray();
			Thread thread = new Thread(() => this.ConnectAndReceive(host, port, hail));
			thread.IsBackground = true;
			thread.Name = "Lidgren.Network stand-in connector";
			thread.Start();
		}

		private void ConnectAndReceive(string host, int port, byte[] hail)
		{
			TcpClient socket = new TcpClient();
			try
			{
				socket.Connect(host, port);
			}
			catch(SocketException e)
			{
				socket.Dispose();
				this.ReceiveStatus(null, NetConnectionStatus.Disconnected, "Failed to establish connection - " + e.Message);
				return;
			}

			NetConnection connection;
			lock(this.connectionLock)
			{
				if(this.disconnectRequested)
				{
					socket.Close();
					return;
				}
				connection = new NetConnection(this, socket);
				this.serverConnection = connection;
			}
			connection.SendConnect(this.Configuration.AppIdentifier, this.UniqueIdentifier, hail);
			connection.StartReceiving();
		}

		/// <summary>
		/// Sends a message to the server; while not connected the message is dropped.
		/// </summary>
		public void SendMessage(NetOutgoingMessage message, NetDeliveryMethod method)
		{
			// Unlike Lidgren's SendMessage, which returns a NetSendResult, this stub returns
			// nothing and silently drops the message while there is no server connection.
			NetConnection connection = this.serverConnection;
			if(connection != null)
				connection.SendData(message.ToArray(), method);
		}

		/// <summary>
		/// Disconnects from the server, which gets a Disconnected status change with this reason.
		/// </summary>
		public void Disconnect(string byeMessage)
		{
			NetConnection connection;
			lock(this.connectionLock)
			{
				this.disconnectRequested = true;
				connection = this.serverConnection;
			}
			if(connection != null)
				connection.Disconnect(byeMessage);
		}
	}
}
