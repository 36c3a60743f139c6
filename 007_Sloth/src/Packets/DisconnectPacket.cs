using System.IO;
using System.Xml.Linq;

namespace Sloth.Packets
{
  public sealed class DisconnectPacket : PacketBase
  {
    public string Reason { get; set; }

    public DisconnectPacket() { }

    public override void Serialize(BinaryWriter writer)
    {
      // A null reason goes out as an empty string, so the receiver gets "" rather than null.
      writer.Write(Reason ?? string.Empty);
    }

    public override void Deserialize(BinaryReader reader)
    {
      Reason = reader.ReadString();
    }

    public override void Process(Server server, Client target, object data)
    {
      // This method can be called on multiple targets from both sides of the
      // client/server connection.  We need to take the appropriate action
      // depending on what the target is.

      if (server != null) {
        // The packet's ClientKey identifies the client to remove; an unknown key does nothing.
        server.ClientConnections.RemoveClient(ClientKey);
      } else {
        target.ConnectionState = ConnectionState.Disconnected;

        if (target.Disconnected != null) {
          // The client side reports the reason to its handler after marking itself disconnected.
          target.Disconnected(Reason);
        }
      }
    }

    protected override void Log(XElement parent)
    {
      parent.Add(new XElement("Reason", Reason));
    }
  }
}
