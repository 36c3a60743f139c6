/*
 * Hail packet for joining a server. A Client builds it from its settings and sends the body as
 * Lidgren's hail message. The server side builds it around the sender's NetConnection,
 * deserializes the same three strings and calls Process, which decides the outcome and ends by
 * sending a ConnectResponsePacket.
 */
using System.IO;
using System.Xml.Linq;
using Lidgren.Network;
using System;

namespace Sloth.Packets
{
  public sealed class ConnectPacket : PacketBase
  {
    private NetConnection senderConnection;

    #region Server
    public string Username { get; set; }

    public string ServerPassword { get; set; }

    public string VersionKey { get; set; }

    public ConnectPacket(NetConnection senderConnection)
    {
      this.senderConnection = senderConnection;
    }
    #endregion Server

    #region Client
    public ConnectPacket(string username, string serverPassword, string versionKey)
    {
      Username = username;
      ServerPassword = serverPassword;
      VersionKey = versionKey;
    }
    #endregion Client

    public override void Serialize(BinaryWriter writer)
    {
      writer.Write(Username);
      writer.Write(ServerPassword);
      writer.Write(VersionKey.ToString());
    }

    public override void Deserialize(BinaryReader reader)
    {
      Username = reader.ReadString();
      ServerPassword = reader.ReadString();
      VersionKey = reader.ReadString();
    }

    public override void Process(Server server, Client target, object data)
    {
      ConnectResponsePacket responsePacket = new ConnectResponsePacket();

      // Created before any check so the response can be sent through it whatever the result; it
      // joins ClientConnections only on success.
      var client = new ClientConnection(server, senderConnection);

      // Checks run in order: capacity, version, then password, where an empty or whitespace server
      // password admits anyone.
      if (server.ClientConnections.Count >= server.Settings.MaximumNumberOfConnections) {
        responsePacket.Result = ConnectResult.ServerFull;
      } else if (!server.VersionKey.Equals(VersionKey)) {
        responsePacket.Result = ConnectResult.IncompatibleVersions;
      } else if (string.IsNullOrWhiteSpace(server.Settings.Password) ||
        server.Settings.Password == ServerPassword) {
        // Suffixes start at 2: if "Player" is taken, the loop tries "Player #2", then "Player #3",
        // and so on; the host's own username counts as taken.
        int index = 1;
        string username = Username;

        // Make sure that the username is unique.

        while (server.Settings.HostUsername == username ||
          server.ClientConnections.ClientUsernameExists(username)) {
          index++;
          username = string.Format("{0} #{1}", Username, index);
        }

        client.Username = username;

        // If there is a callback registered with the server that checks for
        // a client rejection or not, invoke it.

        bool check = true;

        if (server.ConnectCheckCallback != null) {
          // The callback sees this packet, whose Username is still the requested name without a
          // suffix.
          check = server.ConnectCheckCallback(this);
        }

        if (!check) {
          responsePacket.Result = ConnectResult.HostDenied;
        } else {
          server.Log("{0} connected from {1} and was assigned the key {2}.",
            client.Username, client.Address, client.Key);

          server.ClientConnections.AddClient(client);

          responsePacket.Username = client.Username;
          responsePacket.Result = ConnectResult.Success;
        }
      } else {
        responsePacket.Result = ConnectResult.InvalidPassword;
      }

        // Approval happens for every outcome so that the response can be delivered; on a failure
        // result the client side disconnects itself.
        senderConnection.Approve();
        server.SendPacket(responsePacket, client, DeliveryMethod.ReliableOrdered);
    }

    protected override void Log(XElement parent)
    {
      parent.Add(
        new XElement("Username", Username),
        new XElement("Password", "<Removed>"),
        new XElement("Version", VersionKey.ToString()));
    }
  }
}
