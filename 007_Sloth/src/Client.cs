/*
 * Client side of a server connection. Connect starts a Lidgren NetClient, sends a ConnectPacket as
 * the hail message and starts a thread that keeps calling ReadPacket until ConnectionState becomes
 * Disconnected. ReadPacket turns each data message into a registered packet, and the thread runs
 * that packet's Process against this client; that is how ConnectResponsePacket and
 * DisconnectPacket change its state and fire the Connected, ConnectResponse and Disconnected
 * callbacks. SendPacket writes a type ID before the packet body, the layout ReadPacket expects.
 * Disconnect can run on the owner's thread and on the read thread, so it is serialized by a lock
 * and clears rawClient.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Lidgren.Network;
using Sloth.Packets;

namespace Sloth
{
  public sealed class Client
  {
    /// <summary>
    /// Null until Connect creates it and again after Disconnect; ReadPacket takes a local copy
    /// because of this.
    /// </summary>
    internal NetClient rawClient = null;

    private Dictionary<long, Type> packetTypes = null;

    private Thread thread = null;

    private readonly object disconnectLock = new object();

    public ClientSettings Settings { get; set; }

    public string Key { get; set; }

    public string Username { get; set; }

    public IPAddress Address
    {
      get
      {
        // Null while the NetClient has no server connection.
        return rawClient.ServerConnection == null ? null : rawClient.ServerConnection.RemoteEndpoint.Address;
      }
    }

    public ConnectionState ConnectionState { get; set; }

    public DateTime LastPingTime { get; set; }

    public object Tag { get; set; }

    public Action<string> Connected { get; set; }

    public Action<ConnectResponsePacket> ConnectResponse { get; set; }

    public Action<string> Disconnected { get; set; }

    public bool LogPackets { get; set; }

    public string PacketLogFileName { get; set; }

    public string VersionKey { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="Client"/> class.
    /// </summary>
    /// <param name="versionKey">
    /// The version key that must match the server's version key.
    /// </param>
    public Client(string versionKey)
    {
      // Every packet type the server may send must be registered here, or ReadPacket throws when
      // it arrives.
      packetTypes = new Dictionary<long, Type>();
      RegisterPacketType<ConnectResponsePacket>();
      RegisterPacketType<DisconnectPacket>();
      RegisterPacketType<MessagePacket>();
      RegisterPacketType<PingPacket>();
      RegisterPacketType<ClientConnectedPacket>();

      rawClient = null;

      Settings = new ClientSettings(string.Empty);

      Key = string.Empty;
      Username = string.Empty;

      ConnectionState = ConnectionState.Unknown;
      LastPingTime = DateTime.Now;
      VersionKey = versionKey;
    }

    /// <summary>
    /// Logs a message to the console.
    /// </summary>
    public void Log(string message, params object[] values)
    {
      Console.WriteLine(string.Format(message, values));
    }

    /// <summary>
    /// Runs on the thread started by Connect; data is the two-element array built there, holding
    /// this client and the caller's user data.
    /// </summary>
    private static void ThreadHandler(object data)
    {
      object[] param = (object[])data;
      Client client = (Client)param[0];
      object userData = param[1];

      // Polls continuously; the loop ends once a processed packet or Disconnect sets the state to
      // Disconnected.
      while (client.ConnectionState != ConnectionState.Disconnected)
      {
        PacketBase packet = null;
        if ((packet = client.ReadPacket()) != null) {
          // Server is passed as null, which packet Process methods use to tell that they are
          // running on the client.
          packet.Process(null, client, userData);
        }
      }
    }

    public void RegisterPacketType(Type packetType)
    {
      // Dictionary.Add throws if the same type, or another name giving the same ID, is registered
      // twice.
      packetTypes.Add(Helper.GetPacketTypeValue(packetType), packetType);
    }

    public void RegisterPacketType<TPacket>()
    {
      RegisterPacketType(typeof(TPacket));
    }

    public void SendPacket(PacketBase packet,
      DeliveryMethod deliveryMethod = DeliveryMethod.ReliableOrdered)
    {
      NetOutgoingMessage msg = rawClient.CreateMessage();

      using (MessageWriter writer = new MessageWriter(msg))
      {
        // The eight-byte type ID goes first so ReadPacket can pick the class with ReadInt64 before
        // the body is deserialized.
        writer.Write(packet.PacketType);
        packet.Serialize(writer);
      }

      rawClient.SendMessage(msg, (NetDeliveryMethod)(byte)deliveryMethod);
    }

    public PacketBase ReadPacket()
    {
      // Disconnect() may clear rawClient from another thread while this one reads.
      NetClient raw = rawClient;
      NetIncomingMessage msg = raw == null ? null : raw.ReadMessage();

      if (msg == null)
      {
        return null;
      }

      switch (msg.MessageType)
      {
        case NetIncomingMessageType.Error:
        case NetIncomingMessageType.VerboseDebugMessage:
        case NetIncomingMessageType.DebugMessage:
        case NetIncomingMessageType.WarningMessage:
        case NetIncomingMessageType.ErrorMessage:
          Log(msg.ReadString());
          break;
        case NetIncomingMessageType.StatusChanged:
          byte statusByte = msg.ReadByte();
          string reason = msg.ReadString();

          NetConnectionStatus status = (NetConnectionStatus)statusByte;

          switch (status)
          {
            case NetConnectionStatus.Disconnected:
              Log("Status changed to {0} - \"{1}\".", status, reason);
              // The guard keeps Disconnected from firing twice when a DisconnectPacket has already
              // set the state.
              if (ConnectionState != ConnectionState.Disconnected) {
                ConnectionState = ConnectionState.Disconnected;
                if (Disconnected != null) {
                  Disconnected(reason);
                }
              }
              break;
            default:
              Log("Status changed to {0} - \"{1}\".", status, reason);
              break;
          }
          break;
        case NetIncomingMessageType.Data:
          long packetType = msg.ReadInt64();

          // Unregistered IDs raise an exception on the read thread instead of being skipped.
          if (!packetTypes.ContainsKey(packetType)) {
            throw new InvalidOperationException(
              string.Format(
                "The packet type '{0}', received from {1}, is not valid.",
                packetType, msg.SenderConnection.RemoteUniqueIdentifier));
          }

          PacketBase packet = (PacketBase)Activator.CreateInstance(
            packetTypes[packetType]);

          packet.ClientKey = msg.SenderConnection.RemoteUniqueIdentifier.ToString();
          packet.Deserialize(new MessageReader(msg));
          packet.TimeReceived = DateTime.Now;

          if (LogPackets) {
            packet.Log(PacketLogFileName);
          }

            // The message goes back to Lidgren's pool only after the packet has read everything it
            // needs from it.
            raw.Recycle(msg);

          return packet;
        default:
          Log("Unknown message type: {0}", msg.MessageType);
          break;
      }

      // Log and status messages yield null, so callers see them the same way as an empty queue.
      return null;
    }

    /// <summary>
    /// Connects this <see cref="Client"/> to the <see cref="Server"/> (host)
    /// specified in <see cref="ClientSettings"/>.
    /// </summary>
    /// <param name="userData">
    /// Data that will be passed to the internal read thread.
    /// </param>
    public void Connect(object userData)
    {
      // Each Connect builds a fresh NetClient from the current Settings, so changes to the
      // settings apply only on the next call.
      rawClient = new NetClient(new NetPeerConfiguration(Settings.ApplicationName));
      rawClient.Start();

      NetOutgoingMessage hailMessage = rawClient.CreateMessage();
      ConnectPacket hail = new ConnectPacket(Settings.Username, Settings.ServerPassword, VersionKey);
      // The hail carries only the ConnectPacket body, with no type ID in front, unlike packets
      // sent through SendPacket.
      hail.Serialize(new MessageWriter(hailMessage));

      rawClient.Connect(Settings.HostAddress, Settings.PortNumber, hailMessage);

      Key = rawClient.UniqueIdentifier.ToString();

      // Any state but Disconnected lets the read loop run until a ConnectResponsePacket settles
      // the state.
      ConnectionState = ConnectionState.Unknown;

      thread = new Thread(ThreadHandler);
      thread.Start(new object[] { this, userData });
    }

    /// <summary>
    /// Disconnects from the host, if already connected.
    /// </summary>
    /// <param name="reason">
    /// The reason why the client has disconnected from the server.
    /// </param>
    public void Disconnect(string reason = null)
    {
      // A refused connect disconnects from the read thread; the owner may disconnect at the same time.
      lock (disconnectLock) {
        if (rawClient != null) {
          // The DisconnectPacket is queued while the connection is still open, before Lidgren's
          // own disconnect.
          SendPacket(new DisconnectPacket() { Reason = reason ?? string.Empty },
            DeliveryMethod.ReliableOrdered);

          ConnectionState = ConnectionState.Disconnected;

            rawClient.Disconnect(reason ?? string.Empty);
          // Clearing rawClient makes later calls no-ops and makes ReadPacket return null.
          rawClient = null;
        }
      }
    }
  }
}
