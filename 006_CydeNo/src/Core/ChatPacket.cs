/*
 * Network packet that carries a chat message and its sender's id as two strings. When it is
 * processed, a hosting lobby relays a new copy to other clients. The local player then sees it as
 * a notification unless the host's team rule filters it out. ToNotification turns the packet into
 * that notification, stamped with the packet's TimeReceived.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Sloth;

namespace CydeNo.Core
{
    public sealed class ChatPacket : PacketBase
    {
        public string Source { get; set; }
        public string Message { get; set; }

        public ChatPacket()
        { }

        public ChatPacket(string source, string message)
        {
            Source = source;
            Message = message;
        }

        public override void Serialize(BinaryWriter writer)
        {
            // The write order must match the read order in Deserialize.
            writer.Write(Source);
            writer.Write(Message);
        }

        public override void Deserialize(BinaryReader reader)
        {
            Source = reader.ReadString();
            Message = reader.ReadString();
        }

        public override void Process(Server server, Client target, object data)
        {
            // The data argument is expected to be the GameEngine; any other object makes the
            // as-cast yield null.
            var gameEngine = data as GameEngine;
            if (gameEngine.CurrentLobby.IsHost)
            {
                var netServer = (gameEngine.CurrentLobby as LocalLobby).NetServer;

                // In team games the host sends the copy to the ids that GetEnemyPlayers returns
                // for the sender's team. Otherwise Broadcast gets Source as its final argument.
                if (gameEngine.CurrentLobby.GameType.SupportsTeams)
                {
                    var source = gameEngine.CurrentLobby.GetClientById(Source);
                    netServer.Broadcast(new ChatPacket(Source, Message), DeliveryMethod.ReliableOrdered,
                        gameEngine.CurrentLobby.GetEnemyPlayers(source.Team).Select(client => client.Id).ToArray());
                }
                else
                    netServer.Broadcast(new ChatPacket(Source, Message), DeliveryMethod.ReliableOrdered, Source);
            }

            // A non-host always shows the message, and so does a host in a game without teams. A
            // host in a team game shows it only when its own client and the sender share a team.
            if (!gameEngine.CurrentLobby.IsHost ||
                !gameEngine.CurrentLobby.GameType.SupportsTeams ||
                gameEngine.CurrentLobby.AreTeamMembers(gameEngine.CurrentLobby.LocalClient.Id, Source))
            {
                gameEngine.NotificationManager.AddNotification(ToNotification());
            }
        }

        protected override void Log(XElement parent)
        {
            parent.Add(new XElement("Message", new XCData(this.Message)));
        }

        public GameNotification ToNotification()
        {
            return new GameNotification() { TimeReceived = TimeReceived, Message = Message, Source = Source };
        }
    }
}
