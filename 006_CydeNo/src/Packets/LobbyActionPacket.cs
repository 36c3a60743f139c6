/*
 * Reports a single change of lobby state: a ready toggle, a team choice, the game start or a
 * player leaving. The static factories build the packet. Serialize sends the sender key, the
 * action and a payload only for ready and team changes. Process applies the action to the current
 * lobby. If a server is passed in, it then broadcasts a refreshed LobbyInfoPacket.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CydeNo.Core;
using Sloth;
using System.Xml.Linq;

namespace CydeNo.Packets
{
    public sealed class LobbyActionPacket : PacketBase
    {
        public LobbyAction Action { get; set; }
        public object NewValue { get; set; }


        public LobbyActionPacket() { }

        /// <summary>
        /// Private, so packets carrying a value are made only through the static factories below,
        /// which pair each action with the right payload type.
        /// </summary>
        private LobbyActionPacket(LobbyAction action, object newValue)
        {
            Action = action;
            NewValue = newValue;
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(ClientKey ?? string.Empty); // The player it is about, when the host relays it; empty when sent by that player.
            writer.Write((int)Action);

            // Only these two actions carry a value. StartedGame and LeftLobby write nothing after
            // the action code, and Deserialize reads nothing for them.
            switch (Action)
            { 
                case LobbyAction.IsReadyChanged:
                    writer.Write((bool)NewValue);
                    break;
                case LobbyAction.TeamChanged:
                    writer.Write((int)NewValue);
                    break;
            }
        }

        public override void Deserialize(BinaryReader reader)
        {
            string relayedFor = reader.ReadString();
            // An empty key leaves ClientKey as it already is, so a key already assigned on this
            // packet is kept rather than replaced with an empty one.
            if (relayedFor.Length > 0)
                ClientKey = relayedFor;
            Action = (LobbyAction)reader.ReadInt32();

            switch (Action)
            {
                case LobbyAction.IsReadyChanged:
                    NewValue = reader.ReadBoolean();
                    break;
                case LobbyAction.TeamChanged:
                    // The value is stored as a Team, not an int, because Process unboxes it as
                    // Team.
                    NewValue = (Team)reader.ReadInt32();
                    break;
            }
        }

        public override void Process(Server server, Client target, object data)
        {
            GameEngine gameEngine = data as GameEngine;

            switch (Action)
            {
                case LobbyAction.IsReadyChanged:
                    // ClientKey must name a client in the lobby's Clients collection for this
                    // lookup to find the right player.
                    gameEngine.CurrentLobby.Clients[ClientKey].IsReady = (bool)NewValue;
                    break;
                case LobbyAction.TeamChanged:
                    gameEngine.CurrentLobby.Clients[ClientKey].Team = (Team)NewValue;
                    break;
                case LobbyAction.StartedGame:
                    gameEngine.CurrentLobby.StartGame();
                    break;
                case LobbyAction.LeftLobby:
                    // Abort if the client is not actually in this lobby.
                    if (gameEngine.CurrentLobby == null || gameEngine.CurrentLobby.Host.Id != ClientKey && !gameEngine.CurrentLobby.Clients.Contains(ClientKey))
                        return;

                    LobbyClient lobbyClientWhoLeft = null;

                    if (gameEngine.CurrentLobby.Host.Id == ClientKey)
                        lobbyClientWhoLeft = gameEngine.CurrentLobby.Host;
                    else if (gameEngine.CurrentLobby.Clients.Contains(ClientKey))
                        lobbyClientWhoLeft = gameEngine.CurrentLobby.Clients[ClientKey];

                    if (lobbyClientWhoLeft != null)
                    {
                        // When the host leaves, the lobby ends for everyone on this side. Player
                        // entities are removed, all screens are cleared, the lobby is left, and
                        // the title screen is shown.
                        if (lobbyClientWhoLeft.IsHost) // This is the case if the client who left was the host.
                        {
                            // Kick all remaining clients from the lobby.
                            List<string> playerIds = new List<string>();
                            playerIds.Add(gameEngine.CurrentLobby.Host.Id);
                            playerIds.AddRange(gameEngine.CurrentLobby.Clients.Select(lobbyClient => lobbyClient.Id));

                            // Entities are removed by matching their ids against player ids, since
                            // player entities share their client's id.
                            gameEngine.CurrentLobby.Map.Entities.RemoveAll(entity => playerIds.Contains(entity.Id));
                            gameEngine.ScreenManager.Clear();

                            gameEngine.CurrentLobby.LeaveLobby(); // Disconnects too, so that the host's DisconnectPacket finds no lobby to end.

                            gameEngine.ScreenManager.AddScreen(new Screens.TitleScreen());
                        }
                        else
                        {
                            // A non-host leaver loses its entity and its lobby entry, while the
                            // rest of the lobby continues.
                            gameEngine.CurrentLobby.Map.Entities.Remove(lobbyClientWhoLeft.ControlledEntity);
                            gameEngine.CurrentLobby.Clients.Remove(lobbyClientWhoLeft);

                            if (gameEngine.CurrentLobby.IsHost) // Server also sends the LeftLobby packet back to the client.
                                ((LocalLobby)gameEngine.CurrentLobby).NetServer.Broadcast(this, DeliveryMethod.ReliableOrdered, ClientKey);
                        }
                    }

                    break;
            }

            // This runs for every action that reaches the end of the switch. A LeftLobby that
            // aborts returns earlier and sends no lobby info.
            if(server != null)
                server.Broadcast(new LobbyInfoPacket(gameEngine.CurrentLobby), DeliveryMethod.ReliableOrdered, ClientKey); 
        }

        protected override void Log(XElement parent)
        {
            parent.Add(new XElement("Action", Action));
            // StartedGame and LeftLobby have no value, so they are logged as "null".
            parent.Add(new XElement("NewValue", NewValue == null ? "null" : NewValue.ToString()));
        }

        public static LobbyActionPacket ChangedTeam(Team newTeam)
        {
            return new LobbyActionPacket(LobbyAction.TeamChanged, newTeam);
        }

        /// <summary>
        /// ReadiedUp and CancelledReady share one action and differ only in the boolean they carry.
        /// </summary>
        public static LobbyActionPacket ReadiedUp()
        {
            return new LobbyActionPacket(LobbyAction.IsReadyChanged, true);
        }

        public static LobbyActionPacket CancelledReady()
        {
            return new LobbyActionPacket(LobbyAction.IsReadyChanged, false);
        }

        public static LobbyActionPacket StartedGame()
        {
            return new LobbyActionPacket(LobbyAction.StartedGame, null);
        }

        public static LobbyActionPacket LeftLobby()
        {
            return new LobbyActionPacket(LobbyAction.LeftLobby, null);
        }
    }
}
