// Stand-in for Lidgren.Network, written for this project (Lidgren.Network is served by no registry here).
// It carries only what 007_Sloth calls. Messages travel over TCP streams, so every delivery method
// is delivered reliably and in order.
//
// Wire format: every frame is a 32-bit little-endian length, then a kind byte, then the payload.
//   Connect    (client to server): application identifier, client's unique identifier, hail length, hail bytes
//   Approved   (server to client): server's unique identifier
//   Denied     (server to client): reason
//   Data       (either way): delivery method byte, message bytes
//   Disconnect (either way): reason
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Lidgren.Network
{
	/// <summary>
	/// One end of a connection between a <see cref="NetClient"/> and a <see cref="NetServer"/>.
	/// </summary>
	public sealed class NetConnection
	{
		internal const byte FrameConnect = 1;
		internal const byte FrameApproved = 2;
		internal const byte FrameDenied = 3;
		internal const byte FrameData = 4;
		internal const byte FrameDisconnect = 5;

		private readonly NetPeer peer;
		private readonly TcpClient socket;
		private readonly Socket rawSocket;
		private readonly NetworkStream stream;
		private readonly object sendLock = new object();
		private readonly object statusLock = new object();
		private readonly List<BinaryWriter> heldData = new List<BinaryWriter>();

		internal NetConnection(NetPeer peer, TcpClient socket)
		{
			this.peer = peer;
			this.socket = socket;
			this.socket.NoDelay = true;
			this.rawSocket = socket.Client;
			this.stream = socket.GetStream();
			IPEndPoint endpoint = (IPEndPoint)socket.Client.RemoteEndPoint;
			this.RemoteEndpoint = endpoint.Address.IsIPv4MappedToIPv6 ? new IPEndPoint(endpoint.Address.MapToIPv4(), endpoint.Port) : endpoint;
			this.Status = NetConnectionStatus.None;
			peer.AddConnection(this);
		}

		/// <summary>
		/// Gets the <see cref="NetPeer.UniqueIdentifier"/> of the peer at the other end, known once the handshake has reached this side.
		/// </summary>
		public long RemoteUniqueIdentifier { get; internal set; }

		/// <summary>
		/// Gets the address and port of the other end.
		/// </summary>
		public IPEndPoint RemoteEndpoint { get; private set; }

		internal NetConnectionStatus Status { get; private set; }

		/// <summary>
		/// Accepts a connection that waits for approval (server side): the client is told, and both sides become Connected.
		/// </summary>
		public void Approve()
		{
			lock(this.statusLock)
			{
				if(this.Status != NetConnectionStatus.RespondedAwaitingApproval)
					return;
				BinaryWriter payload = NewPayload();
				payload.Write(this.peer.UniqueIdentifier);
				this.SendFrame(FrameApproved, payload);
				this.SetStatus(NetConnectionStatus.Connected, string.Empty);
				// What the server sent while the connection awaited approval follows, in order, as Lidgren delivers it.
				foreach(BinaryWriter data in this.heldData)
					this.SendFrame(FrameData, data);
				this.heldData.Clear();
			}
		}

		/// <summary>
		/// Refuses a connection that waits for approval (server side): the client gets a Disconnected status change with this reason.
		/// </summary>
		public void Deny(string reason)
		{
			lock(this.statusLock)
			{
				if(this.Status != NetConnectionStatus.RespondedAwaitingApproval)
					return;
			}
			this.End(FrameDenied, reason ?? string.Empty);
		}

		internal void SetAwaitingApproval()
		{
			lock(this.statusLock)
				this.Status = NetConnectionStatus.RespondedAwaitingApproval;
		}

		internal void StartReceiving()
		{
			Thread thread = new Thread(this.ReceiveLoop);
			thread.IsBackground = true;
			thread.Name = "Lidgren.Network stand-in receiver";
			thread.Start();
		}

		internal void SendConnect(string appIdentifier, long uniqueIdentifier, byte[] hail)
		{
			lock(this.statusLock)
				this.Status = NetConnectionStatus.InitiatedConnect;
			BinaryWriter payload = NewPayload();
			payload.Write(appIdentifier);
			payload.Write(uniqueIdentifier);
			payload.Write(hail.Length);
			payload.Write(hail);
			this.SendFrame(FrameConnect, payload);
		}

		internal void SendData(byte[] data, NetDeliveryMethod method)
		{
			BinaryWriter payload = NewPayload();
			payload.Write((byte)method);
			payload.Write(data);
			lock(this.statusLock)
				if(this.Status == NetConnectionStatus.RespondedAwaitingApproval)
				{
					this.heldData.Add(payload);
					return;
				}
			if(this.Status != NetConnectionStatus.Connected)
				return;
			this.SendFrame(FrameData, payload);
		}

		/// <summary>
		/// Ends the connection from this side: the other side gets a Disconnected status change with this reason.
		/// </summary>
		internal void Disconnect(string reason)
		{
			this.End(FrameDisconnect, reason ?? string.Empty);
		}

		private void End(byte frame, string reason)
		{
			if(!this.SetStatus(NetConnectionStatus.Disconnected, reason))
				return;
			BinaryWriter payload = NewPayload();
			payload.Write(reason);
			this.SendFrame(frame, payload);
			// Stop sending, but keep reading until the other side closes, so that nothing it has not read yet is reset away.
			// The receive loop may already have closed the socket when the other side answered at once.
			try { this.rawSocket.Shutdown(SocketShutdown.Send); }
			catch(SocketException) { }
			catch(ObjectDisposedException) { }
			this.peer.RemoveConnection(this);
		}

		private void Close(string reason)
		{
			this.SetStatus(NetConnectionStatus.Disconnected, reason);
			this.socket.Close();
			this.peer.RemoveConnection(this);
		}

		private bool SetStatus(NetConnectionStatus status, string reason)
		{
			lock(this.statusLock)
			{
				if(this.Status == status || this.Status == NetConnectionStatus.Disconnected)
					return false;
				this.Status = status;
			}
			this.peer.ReceiveStatus(this, status, reason);
			return true;
		}

		private static BinaryWriter NewPayload()
		{
			return new BinaryWriter(new MemoryStream(), Encoding.UTF8);
		}

		private void SendFrame(byte kind, BinaryWriter payload)
		{
			payload.Flush();
			MemoryStream body = (MemoryStream)payload.BaseStream;
			byte[] frame = new byte[5 + body.Length];
			BinaryPrimitives.WriteInt32LittleEndian(frame, 1 + (int)body.Length);
			frame[4] = kind;
			body.ToArray().CopyTo(frame, 5);
			try
			{
				lock(this.sendLock)
					this.stream.Write(frame, 0, frame.Length);
			}
			catch(IOException)
			{
				this.Close("Connection lost");
			}
			catch(ObjectDisposedException)
			{
				this.Close("Connection lost");
			}
		}

		private void ReceiveLoop()
		{
			byte[] header = new byte[4];
			try
			{
				while(true)
				{
					this.stream.ReadExactly(header, 0, 4);
					byte[] body = new byte[BinaryPrimitives.ReadInt32LittleEndian(header)];
					this.stream.ReadExactly(body, 0, body.Length);
					BinaryReader payload = new BinaryReader(new MemoryStream(body, 1, body.Length - 1), Encoding.UTF8);
					switch(body[0])
					{
						case FrameConnect:
							string appIdentifier = payload.ReadString();
							long remoteIdentifier = payload.ReadInt64();
							byte[] hail = payload.ReadBytes(payload.ReadInt32());
							NetServer server = this.peer as NetServer;
							if(server != null)
								server.HandleConnect(this, appIdentifier, remoteIdentifier, hail);
							break;
						case FrameApproved:
							this.RemoteUniqueIdentifier = payload.ReadInt64();
							this.SetStatus(NetConnectionStatus.Connected, string.Empty);
							break;
						case FrameData:
							payload.ReadByte();
							if(this.Status == NetConnectionStatus.Connected)
								this.peer.Receive(NetIncomingMessageType.Data, this, payload.ReadBytes(body.Length - 2));
							break;
						case FrameDenied:
						case FrameDisconnect:
							this.Close(payload.ReadString());
							return;
					}
				}
			}
			catch(EndOfStreamException)
			{
				this.Close("Connection lost");
			}
			catch(IOException)
			{
				this.Close("Connection lost");
			}
			catch(ObjectDisposedException)
			{
				this.Close("Connection lost");
			}
		}
	}
}
