/*
 * Carries one username string; Process only logs it through the target client, ignoring the server
 * and data arguments.
 */
using System.IO;
using System.Xml.Linq;

namespace Sloth.Packets
{
  public sealed class ClientConnectedPacket : PacketBase
  {
    public string Username { get; set; }

    public ClientConnectedPacket() { }

    public override void Serialize(BinaryWriter writer)
    {
      // Username must be non-null here, since BinaryWriter.Write(string) rejects null.
      writer.Write(Username);
    }

    public override void Deserialize(BinaryReader reader)
    {
      Username = reader.ReadString();
    }

    public override void Process(Server server, Client target, object data)
    {
      target.Log("{0} connected", Username);
    }

    protected override void Log(XElement parent)
    {
      parent.Add(
        new XElement("Username", Username));
    }
  }
}
