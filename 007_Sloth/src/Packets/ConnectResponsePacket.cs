/*
 * Server's answer to a ConnectPacket. Process runs on the client's read thread: on Success it
 * stores the assigned username and marks the client connected, otherwise it marks it disconnected.
 * It then fires ConnectResponse, followed by either Connected or Disconnect.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace Sloth.Packets
{
  public sealed class ConnectResponsePacket : PacketBase
  {
    public ConnectResult Result { get; set; }

    public string Username { get; set; }

    public ConnectResponsePacket()
    {
      Result = ConnectResult.Success;
      Username = string.Empty;
    }

    public override void Serialize(BinaryWriter writer)
    {
      // Sent as a four-byte int; Deserialize casts it back, so unlisted values fall to the default
      // case.
      writer.Write((int)Result);
      writer.Write(Username);
    }

    public override void Deserialize(BinaryReader reader)
    {
      Result = (ConnectResult)reader.ReadInt32();
      Username = reader.ReadString();
    }

    public override void Process(Server server, Client target, object data)
    {
      switch (Result)
      {
        case ConnectResult.Success:
          // The username comes from the server and may carry a "#n" suffix.
          target.Key = target.rawClient.UniqueIdentifier.ToString();
          target.Username = Username;
          target.ConnectionState = ConnectionState.Connected;
          target.LastPingTime = DateTime.Now;

          target.Log("Connected as {0}.", Username);
          break;
        case ConnectResult.InvalidPassword:
          target.ConnectionState = ConnectionState.Disconnected;
          target.Log("The password you entered is invalid.");
          break;
        case ConnectResult.ServerFull:
          target.ConnectionState = ConnectionState.Disconnected;
          target.Log("The server is full.");
          break;
        case ConnectResult.IncompatibleVersions:
          target.ConnectionState = ConnectionState.Disconnected;
          target.Log("The client's version is incompatible with the server's version.");
          break;
        // Covers HostDenied and any other unlisted result.
        default:
          target.ConnectionState = ConnectionState.Disconnected;
          target.Log("An unknown error has occurred.");
          break;
      }

      if (target.ConnectResponse != null) {
        target.ConnectResponse(this);
      }

      if (Result == ConnectResult.Success) {
        if (target.Connected != null) {
          target.Connected(string.Empty);
        }
      } else {
        // Disconnect sends a DisconnectPacket and closes the connection; since the state is
        // already Disconnected, the read loop stops after this packet.
        target.Disconnect();
      }
    }

    protected override void Log(XElement parent)
    {
      parent.Add(
        new XElement("Result", Result),
        new XElement("Username", Username));
    }
  }
}
