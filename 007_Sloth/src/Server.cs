using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Lidgren.Network;
using Sloth.Packets;

namespace Sloth
{
	/// <summary>
	/// Represents a connection server that accepts connections from clients.
	/// </summary>
	public sealed class Server
	{
		private NetServer rawServer = null;
		private Thread thread = null;
		private bool isRunning = false;

		/// <summary>
		/// Callback that gets called directly after a new client gets connected to the server.
		/// </summary>
		public event EventHandler<ClientEventArgs> ClientConnected;

		/// <summary>
		/// Callback that gets called directly before a client gets disconnected from the server.
		/// </summary>
		public event EventHandler<ClientEventArgs> ClientDisconnected;

		private Dictionary<long, Type> packetTypes = null;

		/// <summary>
		/// Gets or sets the unique identifier for this server.
		/// </summary>
		public string Key { get; set; }

		/// <summary>
		/// Gets or sets the settings that the server uses.
		/// </summary>
		public ServerSettings Settings { get; set; }

		/// <summary>
		/// Gets or sets the connections currently connected to this server.
		/// </summary>
		public ClientConnectionManager ClientConnections { get; private set; }

		/// <summary>
		/// Callback that may be set in order to verify whether a client can connect to the server.
		/// </summary>
		public Func<ConnectPacket, bool> ConnectCheckCallback { get; set; }

		/// <summary>
		/// Gets or sets whether the packets the server receives should be logged to a file for debug purposes.
		/// </summary>
		public bool LogPackets { get; set; }

		/// <summary>
		/// Gets or sets the filename that the packet log file should use.
		/// </summary>
		public string PacketLogFileName { get; set; }

		/// <summary>
		/// Gets or sets the version that the server can accept.
		/// </summary>
		public string VersionKey { get; private set; }

		/// <summary>
		/// Creates a new Server with the specified settings.
		/// </summary>
		/// <param name="serverSettings">The <see cref="ServerSettings"/> to use.</param>
		/// <param name="versionKey">The version that the server accepts. Clients that do not use this version will not be able to connect.</param>
		public Server(ServerSettings serverSettings, string versionKey)
		{
			// Only these types are accepted as Data packets. Connect attempts arrive separately
			// through approval.
			this.packetTypes = new Dictionary<long, Type>();
			this.RegisterPacketType<ConnectPacket>();
			this.RegisterPacketType<DisconnectPacket>();
			this.RegisterPacketType<MessagePacket>();
			this.RegisterPacketType<PingPacket>();

			// Null settings fall back to defaults, and in that case the connection limit is 7.
			this.Settings = serverSettings ?? new ServerSettings(string.Empty);
			NetPeerConfiguration config = new NetPeerConfiguration(this.Settings.ApplicationName)
			{
				Port = this.Settings.PortNumber,
				MaximumConnections = serverSettings == null ? 7 : serverSettings.MaximumNumberOfConnections
			};
			// Connection approval is enabled so that connect attempts arrive as ConnectionApproval
			// messages carrying the hail, instead of being accepted outright.
			config.EnableMessageType(NetIncomingMessageType.ConnectionApproval);
			this.rawServer = new NetServer(config);
			this.Key = this.rawServer.UniqueIdentifier.ToString();
			this.ClientConnections = new ClientConnectionManager();
			this.VersionKey = versionKey;

			// The connection manager calls these when clients are added or removed.
			this.ClientConnections.ClientConnected = this.OnClientConnect;
			this.ClientConnections.ClientDisconnected = this.OnClientDisconnect;
		}

		private static void ThreadHandler(object data)
		{
			object[] arguments = (object[])data;
			Server server = (Server)arguments[0];
			object userData = arguments[1];

			// Runs until Stop clears isRunning. ConnectPacket approval is also processed here.
			while(server.isRunning)
			{
				PacketBase packet = null;
				if((packet = server.ReadPacket()) != null)
					packet.Process(server, null, userData);
			}
		}

		private void OnClientConnect(ClientConnection client)
		{
			string message = string.Format("{0} connected", client.Username);
			this.Log("{0}", message);

			MessagePacket response = new MessagePacket();
			// An empty ClientKey marks a message sent by the server itself.
			response.ClientKey = string.Empty;
			response.Message = message;
			// The joining client is excluded from its own announcement.
			this.Broadcast(response, DeliveryMethod.ReliableOrdered, client.Key);

			if(this.ClientConnected != null)
				this.ClientConnected(this, new ClientEventArgs(client));
		}

		private void OnClientDisconnect(ClientConnection client)
		{
			string message = string.Format("{0} disconnected", client.Username);
			this.Log("{0}", message);

			MessagePacket response = new MessagePacket();
			response.ClientKey = string.Empty;
			response.Message = message;
			// The leaving client is excluded from the broadcast.
			this.Broadcast(response, DeliveryMethod.ReliableOrdered, client.Key);

			if(this.ClientDisconnected != null)
				this.ClientDisconnected(this, new ClientEventArgs(client));
		}

		/// <summary>
		/// Starts the server and begins accepting incoming connections.
		/// </summary>
		/// <param name="userData">Object that gets passed in to packet processing callbacks. May be null.</param>
		public void Start(object userData)
		{
			// Stop never clears thread, so a stopped Server cannot be started again.
			if(this.isRunning || this.thread != null)
				throw new InvalidOperationException("Cannot start a server when it is already running.");

			this.rawServer.Start();
			this.isRunning = true;
			this.thread = new Thread(new ParameterizedThreadStart(ThreadHandler));
			this.thread.Start(new object[] { this, userData });
			// Key is read again after the peer has started.
			this.Key = this.rawServer.UniqueIdentifier.ToString();
		}

		/// <summary>
		/// Stops the server from accepting incoming connections.
		/// </summary>
		public void Stop()
		{
			if(this.isRunning)
			{
				// Clients are sent the reason before the peer shuts down. isRunning is cleared
				// last, which ends the read loop.
				this.Broadcast(new DisconnectPacket() { Reason = "Server stopped" }, DeliveryMethod.ReliableOrdered);
				this.rawServer.Shutdown("Server stopped");
				this.isRunning = false;
			}
		}

		/// <summary>
		/// Logs a message to Console.
		/// </summary>
		/// <param name="message">The message to log</param>
		/// <param name="values">The values to inert into the message. If this parameter does not exist, the string specified as message will be used instead.</param>
		public void Log(string message, params object[] values)
		{
			// Callers pass free text as a value, as in Log("{0}", text), because braces in a bare
			// message would be read as format items.
			Console.WriteLine(string.Format(message, values));
		}

		/// <summary>
		/// Registers a new packet type so that the server may serialize and deserialize instances of that type.
		/// </summary>
		/// <param name="packetType"></param>
		public void RegisterPacketType(Type packetType)
		{
			this.packetTypes.Add(Helper.GetPacketTypeValue(packetType), packetType);
		}

		/// <summary>
		/// Registers a new packet type so that the server may serialize and deserialize instances of that type.
		/// </summary>
		/// <typeparam name="TPacket">The type of the packet.</typeparam>
		public void RegisterPacketType<TPacket>()
		{
			this.RegisterPacketType(typeof(TPacket));
		}

		/// <summary>
		/// Sends a <see cref="PacketBase">packet</see> to a connection.
		/// </summary>
		/// <param name="packet">The packet to send.</param>
		/// <param name="target">The connection to send the packet to.</param>
		/// <param name="deliveryMethod">The <see cref="DeliveryMethod">sending method</see> to use when sending the packet.</param>
		public void SendPacket(PacketBase packet, ClientConnection target, DeliveryMethod deliveryMethod = DeliveryMethod.ReliableOrdered)
		{
			NetOutgoingMessage message = this.rawServer.CreateMessage();
			// The type id is written first, matching the Int64 that the client reads.
			message.Write(packet.PacketType);
			packet.Serialize(new MessageWriter(message));
			this.rawServer.SendMessage(message, target.rawConnection, (NetDeliveryMethod)deliveryMethod);
		}

		/// <summary>
		/// Reads the first available <see cref="PacketBase">packet</see> that the server has received.
		/// </summary>
		/// <returns>The first available packet, or null if no packet is available.</returns>
		public PacketBase ReadPacket()
		{
			NetIncomingMessage message = this.rawServer.ReadMessage();
			if(message == null)
				return null;

			switch(message.MessageType)
			{
				case NetIncomingMessageType.Error:
				case NetIncomingMessageType.DebugMessage:
				case NetIncomingMessageType.WarningMessage:
				case NetIncomingMessageType.VerboseDebugMessage:
				case NetIncomingMessageType.ErrorMessage:
					Log(message.ReadString());
					break;
				case NetIncomingMessageType.StatusChanged:
					byte statusByte = message.ReadByte();
					string statusString = message.ReadString();
					NetConnectionStatus status = (NetConnectionStatus)statusByte;
					string clientKey = message.SenderConnection.RemoteUniqueIdentifier.ToString();
					// Either status may arrive for a connection. The key check makes sure it is
					// removed only once, and skips connections that were never added.
					if((status == NetConnectionStatus.Disconnected || status == NetConnectionStatus.Disconnecting)
						&& this.ClientConnections.ClientKeyExists(clientKey))
						this.ClientConnections.RemoveClient(clientKey);
					this.Log("Status changed to {0} - \"{1}\".", status, statusString);
					break;
				case NetIncomingMessageType.ConnectionApproval:
					// Approval becomes a ConnectPacket holding the sender connection, built from
					// the hail that Client.Connect wrote.
					clientKey = message.SenderConnection.RemoteUniqueIdentifier.ToString();
					ConnectPacket connectPacket = new ConnectPacket(message.SenderConnection);
					connectPacket.ClientKey = clientKey;
					connectPacket.Deserialize(new MessageReader(message));
					return connectPacket;
				case NetIncomingMessageType.Data:
					clientKey = message.SenderConnection.RemoteUniqueIdentifier.ToString();

					var packetType = message.ReadInt64();
					if(!this.packetTypes.ContainsKey(packetType))
					{
						// Unknown types are logged and dropped here, whereas Client throws.
						this.Log("The packet type '{0}', received from {1}, is not valid.", packetType, clientKey);
						break;
					}

					PacketBase packet = (PacketBase)Activator.CreateInstance(this.packetTypes[packetType]);
					packet.ClientKey = clientKey;
					packet.Deserialize(new MessageReader(message));

					packet.TimeReceived = DateTime.Now;
					if(this.LogPackets) packet.Log(this.PacketLogFileName);

					return packet;
				default:
					this.Log("Unknown message type: {0}", message.MessageType);
					break;
			}
			return null;
		}

		/// <summary>
		/// Broadcasts a <see cref="PacketBase">packet</see> to all clients connected to the server.
		/// </summary>
		/// <param name="packet">The packet to broadcast.</param>
		/// <param name="deliveryMethod">The <see cref="DeliveryMethod">sending method</see> to use when sending the packet.</param>
		/// <param name="excludedClients">An array of keys, with each key specifying a client that should not receive the packet.</param>
		public void Broadcast(PacketBase packet, DeliveryMethod deliveryMethod, params string[] excludedClients)
		{
			// One message is built and sent to every connection whose Key is not in
			// excludedClients.
			NetOutgoingMessage message = this.rawServer.CreateMessage();
			using(MessageWriter writer = new MessageWriter(message))
			{
				writer.Write(packet.PacketType);
				packet.Serialize(writer);
			}
			this.rawServer.SendMessage(message,
									   this.ClientConnections
										   .Where(connection => !excludedClients.Contains(connection.Key))
										   .Select(connection => connection.rawConnection)
										   .ToList(),
									   (NetDeliveryMethod)deliveryMethod,
									   0);
		}
	}
}
