using System.IO;
using System.Xml.Linq;
using CydeNo.Core;
using Sloth;

namespace CydeNo.Packets
{
  /// <summary>
  /// Contains the script to run for the client.
  /// </summary>
  public sealed class ScriptPacket : PacketBase
  {
    /// <summary>
    /// Gets or sets the script text.
    /// </summary>
    /// <value>
    /// The script text.
    /// </value>
    public string ScriptText { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ScriptPacket" /> class.
    /// </summary>
    public ScriptPacket()
    {
    }

    /// <summary>
    /// Serializes the packet's data.
    /// </summary>
    /// <param name="writer">The binary writer.</param>
    public override void Serialize(BinaryWriter writer)
    {
      writer.Write(this.ScriptText);
    }

    /// <summary>
    /// Deserializes the packet's data.
    /// </summary>
    /// <param name="reader">The binary reader.</param>
    public override void Deserialize(BinaryReader reader)
    {
      this.ScriptText = reader.ReadString();
    }

    /// <summary>
    /// Processes the packet.
    /// </summary>
    /// <param name="server">The server.</param>
    /// <param name="target">The target client.</param>
    /// <param name="data">The packet's custom data.</param>
    public override void Process(Server server, Client target, object data)
    {
      var gameEngine = data as GameEngine;

      // Only the remote commands that the players send each other run, and the host runs a client's only for its own player.
      int ownerQuote = this.ScriptText.IndexOf('\'');
      if (!this.ScriptText.StartsWith("Remote_") || this.ScriptText.Contains("\n")
        || (server != null && !this.ScriptText.Substring(ownerQuote + 1).StartsWith(this.ClientKey + "'")))
        return;

      gameEngine.ScriptVM.RunChunk(this.ScriptText);
    }

    protected override void Log(XElement parent)
    {
      parent.Add(new XElement("ScriptText", new XCData(this.ScriptText)));
    }
  }
}
