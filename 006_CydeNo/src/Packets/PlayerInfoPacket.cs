/*
 * Carries a player's chosen skin name and character between host and clients and applies them to
 * that player's lobby entry. The wire order is the client key, then the skin name, then the
 * character data, and Deserialize reads the same order. When processed on a server, the packet is
 * broadcast onward before it is applied locally. It then copies the character's base stats, skin
 * texture and equipment onto the player's controlled entity.
 */
using SolnoLix.Core.Extensions;
using Microsoft.Xna.Framework.Graphics;
using CydeNo.Components;
using CydeNo.Core;
using Sloth;
using System;
using System.IO;
using System.Xml.Linq;
using Wrath;
using Yggdrasil.Core;

namespace CydeNo.Packets
{
    public sealed class PlayerInfoPacket : PacketBase
    {
        public string SkinName { get; set; }
        public ProfileCharacter SelectedCharacter { get; set; }

        public PlayerInfoPacket()
        {
        }

        public PlayerInfoPacket(string skinName, ProfileCharacter selectedCharacter)
        {
            this.SkinName = skinName;
            this.SelectedCharacter = selectedCharacter;
        }

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(this.ClientKey ?? string.Empty); // The player it is about, when the host relays it; empty when sent by that player.
            // SkinName must not be null, because BinaryWriter.Write(string) throws on null.
            writer.Write(this.SkinName);
            this.SelectedCharacter.WriteToFile(writer);
        }

        public override void Deserialize(BinaryReader reader)
        {
            // An empty key leaves ClientKey as it was before reading, so a value set earlier is
            // kept.
            string relayedFor = reader.ReadString();
            if (relayedFor.Length > 0)
                this.ClientKey = relayedFor;
            this.SkinName = reader.ReadString();
            this.SelectedCharacter = ProfileCharacter.ReadFromFile(reader);
        }

        /// <summary>
        /// data must be the GameEngine. A ClientKey that matches neither the host nor a listed
        /// client is relayed on a server but otherwise ignored.
        /// </summary>
        public override void Process(Server server, Client target, object data)
        {
            if (server != null)
            {
                server.Broadcast(this, DeliveryMethod.ReliableOrdered, new string[] { this.ClientKey });
            }

            var engine = data as GameEngine;
            if (engine.CurrentLobby.Host.Id == this.ClientKey ||
                engine.CurrentLobby.Clients.Contains(this.ClientKey))
            {
                // The host is held apart from the Clients collection, so both are checked for the
                // key.
                LobbyClient client = engine.CurrentLobby.Host.Id == this.ClientKey ?
                    engine.CurrentLobby.Host :
                    engine.CurrentLobby.Clients[this.ClientKey];

                // applies all of the settings for the selected character.
                client.SkinName = this.SkinName;
                // The stat copies below read from client.SelectedCharacter, so this assignment
                // must come first.
                client.SelectedCharacter = this.SelectedCharacter;
                // stats
                StatsComponent stats = client.ControlledEntity.GetComponent<StatsComponent>();
                stats.Strength = client.SelectedCharacter.BaseStats.Strength;
                stats.Intelligence = client.SelectedCharacter.BaseStats.Intelligence;
                stats.Dexterity = client.SelectedCharacter.BaseStats.Dexterity;
                stats.Endurance = client.SelectedCharacter.BaseStats.Endurance;
                stats.ExperienceLevel = client.SelectedCharacter.ExperienceLevel;
                stats.ExperiencePoints = client.SelectedCharacter.ExperiencePoints;
                stats.ExperiencePointsNeeded = 9999;
                // Health is set after the other stats and filled to MaxHealth.
                stats.Health = stats.MaxHealth;

                // skin
                AvatarComponent avatar = client.ControlledEntity.GetComponent<AvatarComponent>();

                // The skin name is passed through EnsurePrefixed with "Textures/" before it is
                // loaded as a texture.
                avatar.BaseTexture = engine.Content.Load<Texture2D>(client.SkinName.EnsurePrefixed("Textures/", false));

                // equipment
                EquipmentComponent equipment = client.ControlledEntity.GetComponent<EquipmentComponent>();
                // Walks every EquipmentSlot value except None. Slots that are empty on the
                // character are set to null, so items from an earlier selection do not stay
                // equipped.
                foreach (EquipmentSlot slot in (EquipmentSlot[])Enum.GetValues(typeof(EquipmentSlot)))
                {
                    if (slot == EquipmentSlot.None) { continue; }

                    ItemInstance item = client.SelectedCharacter.Equipment.GetSlot(slot);
                    if (item == null)
                    {
                        equipment[slot] = null;
                        continue;
                    }
                    // LateLoad runs with the engine before the item is placed in the slot.
                    item.LateLoad(engine);
                    equipment[slot] = item;
                }
            }
        }

        /// <summary>
        /// Only the skin name is logged; the character data is left out.
        /// </summary>
        protected override void Log(XElement parent)
        {
            parent.Add(new XElement("SkinInfo",
                // Skin Name
                new XElement("SkinName", this.SkinName)
            ));
        }
    }
}
