/*
 * Base for every packet: subclasses supply binary serialization, the Process logic run on the
 * server or the client, and XML log content, while the base derives the type ID and appends log
 * entries.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace Sloth
{
  public abstract class PacketBase
  {
    public string ClientKey { get; set; }

    /// <summary>
    /// Recomputed from the runtime type name on each read, matching the IDs that receivers register
    /// through Helper.
    /// </summary>
    public long PacketType
    {
      get
      {
        // Computes an integer value that identifies the packet's type.
        return Helper.GetPacketTypeValue(GetType());
      }
    }

    public DateTime TimeReceived { get; set; }

    protected PacketBase()
    {
      // Intentionally left blank.
    }

    public abstract void Serialize(BinaryWriter writer);

    public abstract void Deserialize(BinaryReader reader);

    public abstract void Process(Server server, Client target, object data);

    protected abstract void Log(XElement parent);

    public void Log(string logPath)
    {
      XDocument document = null;

      // Each call reads the whole log, adds one Packet element and rewrites the file.
      if (!File.Exists(logPath)) {
        document = new XDocument(
          new XDeclaration("1.0", null, null),
          new XElement("Packets"));
      } else {
        document = XDocument.Load(logPath);
      }

      XElement parent = document.Root;

      XElement packet = new XElement("Packet");
      packet.Add(
        new XAttribute("ClientKey", ClientKey),
        new XAttribute("PacketType", PacketType),
        new XAttribute("TypeName", GetType().Name),
        new XAttribute("Timestamp", DateTime.Now.ToString()));
      Log(packet);

      parent.Add(packet);

      document.Save(logPath);
    }
  }
}
