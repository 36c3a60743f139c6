/*
 * Carries a snapshot of a lobby between peers: the map, the game type with its setting indexes,
 * the host and the other players. Serialize and Deserialize share one field order, so any change
 * must be made in both. On a non-host peer, Process merges the snapshot into the current lobby
 * under a lock. It applies the map, host and game type, and adds or updates each listed player,
 * building their entity through HandleClientEntity. It then drops lobby players missing from the
 * packet, reloads avatar textures whose skin changed, and finally clears the engine's waiting
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CydeNo.Core;
using Sloth;
using SolnoLix.Core.Extensions;
using Microsoft.Xna.Framework;
using Yggdrasil.Components;
using CydeNo.Components;
using Yggdrasil.Utilities;
using Microsoft.Xna.Framework.Graphics;


namespace CydeNo.Packets
{
    public sealed class LobbyInfoPacket : PacketBase
    {
        public string MapId { get; set; }
        public GameType GameType { get; set; }
        public LobbyClient Host { get; set; }
        public LobbyClient[] Clients { get; set; }

        public LobbyInfoPacket()
        { }

        /// <summary>
        /// Copies the lobby's players into a new array, so later additions or removals in the lobby
        /// do not change this packet's Clients.
        /// </summary>
        public LobbyInfoPacket(ILobby lobby)
        {
            this.MapId = lobby.MapId;
            this.GameType = lobby.GameType;
            this.Host = lobby.Host;
            this.Clients = lobby.Clients.ToArray();
        }

        private void SerializeItemInstance(System.IO.BinaryWriter writer, ItemInstance item)
        {
            if (item == null)
                writer.Write(false);
            else
            {
                writer.Write(true);
                writer.Write(item.Data.ItemId);
            }
        }
        private ItemInstance DeserializeItemInstance(System.IO.BinaryReader reader)
        {
            bool hasValue = reader.ReadBoolean();
            if (!hasValue)
                return null;
            string itemId = reader.ReadString();
            return new ItemInstance()
            {
                Data = new Core.Item()
                {
                    ItemId = itemId
                },
            };
        }
        /// <summary>
        /// Writes the id, host flag, name, team as an int, ready flag and skin, then a presence
        /// flag followed by the character when one is chosen. Id and Name must not be null, since
        /// BinaryWriter.Write(string) throws on null.
        /// </summary>
        private void SerializePlayer(System.IO.BinaryWriter writer, LobbyClient client)
        {
            writer.Write(client.Id);
            writer.Write(client.IsHost);
            writer.Write(client.Name);
            writer.Write((int)client.Team);
            writer.Write(client.IsReady);
            // A null skin is sent as "default-skin", so a receiver never reads a null SkinName.
            writer.Write(client.SkinName ?? "default-skin");

            if (client.SelectedCharacter == null)
                writer.Write(false);
            else
            {
                writer.Write(true);
                client.SelectedCharacter.WriteToFile(writer);
            }
        }
        /// <summary>
        /// Reads fields in exactly the order SerializePlayer writes them; ControlledEntity and the
        /// spawn fields are not transmitted and stay at their defaults.
        /// </summary>
        private LobbyClient DeserializePlayer(System.IO.BinaryReader reader)
        {
            LobbyClient client = new LobbyClient();
            client.Id = reader.ReadString();
            client.IsHost = reader.ReadBoolean();
            client.Name = reader.ReadString();
            client.Team = (Team)reader.ReadInt32();
            client.IsReady = reader.ReadBoolean();
            client.SkinName = reader.ReadString();
            if (reader.ReadBoolean())
                client.SelectedCharacter = ProfileCharacter.ReadFromFile(reader);

            return client;
        }
        /// <summary>
        /// Wire layout: map id, game type id, one int per setting in the game type's order, the
        /// host, then the client count and each client.
        /// </summary>
        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(MapId);
            writer.Write(GameType.Id);
            foreach (GameTypeSetting setting in GameType.Settings)
            {
                writer.Write(setting.CurrentIndex);
            }
            SerializePlayer(writer, Host);
            writer.Write(Clients.Length);
            for (int index = 0; index < Clients.Length; index++)
                SerializePlayer(writer, Clients[index]);
        }
        public override void Deserialize(System.IO.BinaryReader reader)
        {
            this.MapId = reader.ReadString();
            string gameTypeId = reader.ReadString();
            // Settings are not tagged on the wire, so the receiver's game type must list the same
            // settings in the same order as the sender's, or indexes land on the wrong settings.
            this.GameType = Data.GameTypes.GetById(gameTypeId);
            foreach (GameTypeSetting setting in GameType.Settings)
            {
                setting.CurrentIndex = reader.ReadInt32();
            }
            this.Host = DeserializePlayer(reader);
            int count = reader.ReadInt32();
            // The array always has seven slots; entries past count stay null, and Process skips
            // null entries.
            this.Clients = new LobbyClient[7];
            for (int index = 0; index < count; index++)
                Clients[index] = DeserializePlayer(reader);
        }

        /// <summary>
        /// Finds the map entity whose Id equals the client's, creating and adding one if absent,
        /// and links it as the client's ControlledEntity. Components are added only when missing,
        /// so repeated packets don't stack duplicates, while stats and equipment are overwritten on
        /// every call from the selected character. SelectedCharacter must be set, since it is
        /// dereferenced throughout.
        /// </summary>
        private void HandleClientEntity(GameEngine engine, LobbyClient client)
        {
            Entity entity = engine.CurrentLobby.Map.Entities.Find(entity2 => entity2.Id == client.Id);

            if (entity == null)
            {
                entity = new Entity(client.Id);
                engine.CurrentLobby.Map.Entities.Add(entity);
            }
            client.ControlledEntity = entity;

            // Add the Avatar component if they don't have it yet.
            if (!entity.HasComponent<AvatarComponent>())
            {
                // The skin name is given the "Textures/" prefix before loading, the same path form
                // Process compares against later.
                entity.Components.Add(new AvatarComponent(engine.Content.Load<Texture2D>(client.SkinName.EnsurePrefixed("Textures/"))));
            }

            // Add the Stats component if they don't have it yet.
            if (!entity.HasComponent<StatsComponent>())
            {
                entity.Components.Add(new StatsComponent(
                    client.SelectedCharacter.ExperienceLevel,
                    client.SelectedCharacter.ExperiencePoints,
                    1, 1677, 40,
                    client.SelectedCharacter.BaseStats));
            }

            // Add the equipment component if they don't have it yet.
            if (!entity.HasComponent<EquipmentComponent>())
            {
                entity.Components.Add(new EquipmentComponent());
            }

            // Add the collision component if they don't have it yet.
            if (!entity.HasComponent<CollisionComponent>())
            {
                // The box is offset -12,-12 and is 24 wide by 20 tall, so it spans x from -12 to
                // 12 and y from -12 to 8.
                entity.Components.Add(new CollisionComponent(new Rectangle(-12, -12, 24, 20)));
            }

            // Update this entity's stats based on the player.
            var stats = entity.GetComponent<StatsComponent>();
            // These values are refreshed on every call, unlike the components above, so character
            // changes reach an entity that already exists.
            stats.Strength = client.SelectedCharacter.BaseStats.Strength;
            stats.Intelligence = client.SelectedCharacter.BaseStats.Intelligence;
            stats.Dexterity = client.SelectedCharacter.BaseStats.Dexterity;
            stats.Endurance = client.SelectedCharacter.BaseStats.Endurance;
            stats.ExperienceLevel = client.SelectedCharacter.ExperienceLevel;
            stats.ExperiencePoints = client.SelectedCharacter.ExperiencePoints;

            // Update this entity's equipment based on the player's.
            var equips = client.ControlledEntity.GetComponent<EquipmentComponent>();
            // Walks every EquipmentSlot except None and mirrors the character's item into it,
            // clearing any slot the character leaves empty.
            foreach (EquipmentSlot slot in Enum.GetValues(typeof(EquipmentSlot)))
            {
                if (slot == EquipmentSlot.None) continue;
                ItemInstance data = client.SelectedCharacter.Equipment.GetSlot(slot);
                if (data == null)
                {
                    equips[slot] = null;
                }
                else
                {
                    // LateLoad runs with the engine before the item is placed in the slot.
                    data.LateLoad(engine);
                    equips[slot] = data;
                }
            }

            // Assign this player to an input component if it is them and they don't already have one.
            if (client.Id == engine.CurrentLobby.LocalClientId && !entity.HasComponent<Yggdrasil.Components.FourWayInputComponent>())
            {
                // Only the local player's entity gets movement input here, bound to keyboard and
                // the first gamepad at speed 160; this method adds none for other players.
                entity.Components.Add(new Yggdrasil.Components.FourWayInputComponent()
                {
                    PlayerGamePadIndex = PlayerIndex.One,
                    ThumbstickDeadZone = 0.5f,
                    IsAssignedToKeyboard = true,
                    Speed = 160
                });
            }
        }

        /// <summary>
        /// The host ignores this packet. Everyone else applies it while holding the lobby object's
        /// lock, so other code locking the same lobby never sees a half-applied update.
        /// </summary>
        public override void Process(Server server, Client target, object userData)
        {
            GameEngine engine = userData as GameEngine;
            if (engine.CurrentLobby.IsHost)
                return;

            lock (engine.CurrentLobby)
            {
                engine.CurrentLobby.MapId = this.MapId;
                
                engine.CurrentLobby.Host = Host;
                HandleClientEntity(engine, engine.CurrentLobby.Host);
                // The host is always registered as a non-local player.
                engine.CurrentLobby.AddPlayer(engine.CurrentLobby.Host, false);
                engine.CurrentLobby.GameType = GameType;
                foreach (LobbyClient client in Clients)
                {
                    if (client == null)
                        continue;
                    LobbyClient existingClient = null;
                    // Players are matched to stored entries by id.
                    if (!engine.CurrentLobby.Clients.TryGetValue(client.Id, out existingClient))
                    {
                        if (client.Id == engine.CurrentLobby.LocalClientId)
                            client.SelectedCharacter = engine.Profile.Characters[0];
                        engine.CurrentLobby.Clients.Add(client);
                        HandleClientEntity(engine, client);
                        engine.CurrentLobby.AddPlayer(client, client.Id == engine.CurrentLobby.LocalClientId);
                    }
                    else
                    {
                        // Update information
                        existingClient.IsReady = client.IsReady;
                        existingClient.Team = client.Team;
                        existingClient.SkinName = client.SkinName;
                        existingClient.SelectedCharacter = client.SelectedCharacter;
                        HandleClientEntity(engine, client);
                        engine.CurrentLobby.AddPlayer(client, client.Id == engine.CurrentLobby.LocalClientId);
                    }

                }
                // Iterates a copy so players can be removed from the lobby collection inside the
                // loop.
                List<LobbyClient> copyList = new List<LobbyClient>(engine.CurrentLobby.Clients);
                foreach (LobbyClient existingClient in copyList)
                {
                    if (existingClient == null)
                        continue;
                    bool exists = false;
                    // A stored player is kept only if some non-null packet entry has the same id;
                    // otherwise its entity is taken off the map and the player leaves the lobby.
                    foreach (LobbyClient client in Clients)
                    {
                        if (client != null && client.Id == existingClient.Id)
                            exists = true;
                    }
                    if (!exists)
                    {
                        if (existingClient.ControlledEntity != null)
                            engine.CurrentLobby.Map.Entities.Remove(existingClient.ControlledEntity);
                        engine.CurrentLobby.Clients.Remove(existingClient);
                    }
                }
                foreach (LobbyClient client in engine.CurrentLobby.Clients)
                {
                    Entity entity = client.ControlledEntity;
                    if (entity == null)
                        continue;
                    AvatarComponent avatar = entity.GetComponent<AvatarComponent>();
                    // Reloads the avatar texture only when the loaded texture's name differs from
                    // the skin's "Textures/"-prefixed path, so an unchanged skin is not reloaded.
                    if (avatar != null && avatar.BaseTexture.Name != client.SkinName.EnsurePrefixed("Textures/"))
                    {
                        avatar.BaseTexture = engine.Content.Load<Texture2D>(client.SkinName.EnsurePrefixed("Textures/"));
                    }
                }
                // Cleared last, only after the whole snapshot has been applied.
                engine.WaitingForInformation = false;
            }
        }

        protected override void Log(System.Xml.Linq.XElement parent)
        { }
    }
}
