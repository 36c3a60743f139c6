/*
 * Carries a snapshot of game state: the map id, the lobby's game stats, and a transform, stats,
 * animation and respawn record for each character. It is built on one side in one of two ways. The
 * engine constructor scans every map entity, which the host sends out to the clients. The
 * single-client constructor captures only that client's controlled entity. Serialize and
 * Deserialize must stay field-for-field symmetric. Process then applies the records to the
 * receiving engine in different ways: a host takes only movement and animation, while a client
 * also takes stats, respawn status and death flags. It finishes by clearing the engine's waiting
 * flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Sloth;
using Yggdrasil.Components;
using System.Xml.Linq;
using CydeNo.Components;
using CydeNo.Core;

namespace CydeNo.Packets
{
    public sealed class GameStatePacket : PacketBase
    {
        #region Nested Type: EntityState

        /// <summary>
        /// The wire form of one entity is its id string followed by nine floats: position, rotation
        /// and scaling, each written X, Y, Z.
        /// </summary>
        public class EntityState
        {
            #region Instance Fields

            public string EntityId;
            public Vector3 Position;
            public Vector3 Rotation;
            public Vector3 Scaling;

            #endregion

            #region Instance Methods

            public virtual void Serialize(BinaryWriter writer)
            {
                // This write throws if EntityId is null, so every record must carry an id before
                // it is serialized.
                writer.Write(EntityId);

                writer.Write(Position.X);
                writer.Write(Position.Y);
                writer.Write(Position.Z);

                writer.Write(Rotation.X);
                writer.Write(Rotation.Y);
                writer.Write(Rotation.Z);

                writer.Write(Scaling.X);
                writer.Write(Scaling.Y);
                writer.Write(Scaling.Z);
            }

            public virtual void Deserialize(BinaryReader reader)
            {
                // Reads must follow exactly the same order as Serialize, or every later field in
                // the stream is misread.
                EntityId = reader.ReadString();

                Position = new Vector3(
                    reader.ReadSingle(),
                    reader.ReadSingle(),
                    reader.ReadSingle());

                Rotation = new Vector3(
                    reader.ReadSingle(),
                    reader.ReadSingle(),
                    reader.ReadSingle());

                Scaling = new Vector3(
                    reader.ReadSingle(),
                    reader.ReadSingle(),
                    reader.ReadSingle());
            }

            #endregion
        }

        #endregion

        #region Nested Type: CharacterState

        /// <summary>
        /// Extends the entity record with combat stats, animation playback and respawn status. Its
        /// fields are appended after the base fields in the stream.
        /// </summary>
        public sealed class CharacterState : EntityState
        {
            #region Instance Fields

            public int Health;
            public int Strength;
            public int Intelligence;
            public int Dexterity;
            public int Endurance;
            public string AnimationName;
            public int CurrentFrameIndex;
            public bool WaitingToRespawn;
            public float SecondsToRespawn;

            #endregion

            #region Instance Methods

            public override void Serialize(BinaryWriter writer)
            {
                // The base fields come first on the wire, and Deserialize reads them first in the
                // same way.
                base.Serialize(writer);

                writer.Write(Health);
                writer.Write(Strength);
                writer.Write(Intelligence);
                writer.Write(Dexterity);
                writer.Write(Endurance);
                // A null animation name is written as an empty string, so after a round trip the
                // receiver sees an empty string, never null.
                writer.Write(AnimationName ?? string.Empty);
                writer.Write(CurrentFrameIndex);
                writer.Write(WaitingToRespawn);
                writer.Write(SecondsToRespawn);
            }

            public override void Deserialize(BinaryReader reader)
            {
                // The base fields are read before the character fields, mirroring Serialize.
                base.Deserialize(reader);

                Health = reader.ReadInt32();
                Strength = reader.ReadInt32();
                Intelligence = reader.ReadInt32();
                Dexterity = reader.ReadInt32();
                Endurance = reader.ReadInt32();
                AnimationName = reader.ReadString();
                CurrentFrameIndex = reader.ReadInt32();
                WaitingToRespawn = reader.ReadBoolean();
                SecondsToRespawn = reader.ReadSingle();
            }

            #endregion
        }

        #endregion

        #region Instance Properties

        public bool ForceState { get; set; }
        public string MapId { get; set; }
        public GameStats Stats { get; set; }
        public List<CharacterState> Characters { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// This constructor is used for receiving. Characters and Stats are created here so that
        /// Deserialize can clear and fill them straight away.
        /// </summary>
        public GameStatePacket()
        {
            Characters = new List<CharacterState>();
            Stats = new GameStats();
        }

        /// <summary>
        /// Builds a full snapshot from the engine's current lobby. ForceState is passed through so
        /// receivers also overwrite their own local character.
        /// </summary>
        public GameStatePacket(GameEngine engine, bool forceState)
        {
            ForceState = forceState;
            Stats = engine.CurrentLobby.Stats;
            MapId = engine.CurrentLobby.MapId;
            Characters = new List<CharacterState>();

            // Only entities that have a StatsComponent and no DummyComponent become character
            // records; all other map entities are left out.
            for (int c = 0; c < engine.CurrentLobby.Map.Entities.Count; c++)
            {
                Entity mapEntity = engine.CurrentLobby.Map.Entities[c];
                // Entity ids are looked up as client ids. A null result means the entity is not a
                // player, and its respawn fields then default to false and 0.
                LobbyClient lobbyClient = engine.CurrentLobby.GetClientById(mapEntity.Id);
                AvatarComponent avatarComponent = mapEntity.GetComponent<AvatarComponent>();
                StatsComponent statsComponent = mapEntity.GetComponent<StatsComponent>();
                if (statsComponent != null && !mapEntity.HasComponent<DummyComponent>())
                    Characters.Add(new CharacterState()
                        {
                            EntityId = mapEntity.Id,
                            Position = mapEntity.Position,
                            Rotation = mapEntity.Rotation,
                            Scaling = mapEntity.Scaling,
                            Health = statsComponent.Health,
                            Strength = statsComponent.Strength,
                            Intelligence = statsComponent.Intelligence,
                            Dexterity = statsComponent.Dexterity,
                            Endurance = statsComponent.Endurance,
                            AnimationName = avatarComponent == null || avatarComponent.AnimationController.CurrentAnimation == null ? string.Empty : avatarComponent.AnimationController.CurrentAnimation.Name,
                            CurrentFrameIndex = avatarComponent == null || avatarComponent.AnimationController.CurrentAnimation == null ? 0 : avatarComponent.AnimationController.CurrentFrameIndex,
                            WaitingToRespawn = lobbyClient == null ? false : lobbyClient.WaitingToSpawn,
                            SecondsToRespawn = lobbyClient == null ? 0 : lobbyClient.SecondsToSpawn
                        });
            }
        }

        /// <summary>
        /// Builds a packet that describes only this client's controlled entity. MapId is left null,
        /// which Serialize writes as an empty string, and ForceState stays false.
        /// </summary>
        public GameStatePacket(LobbyClient client)
        {
            Stats = new GameStats();
            Entity mapEntity = client.ControlledEntity;
            Characters = new List<CharacterState>();

            AvatarComponent avatarComponent = mapEntity.GetComponent<AvatarComponent>();
            StatsComponent statsComponent = mapEntity.GetComponent<StatsComponent>();

            // An entity without a StatsComponent gives a packet with no characters. Unlike the
            // engine constructor, a DummyComponent is not checked for here.
            if (statsComponent != null)
            {
                Characters.Add(new CharacterState()
                    {
                        EntityId = mapEntity.Id,
                        Position = mapEntity.Position,
                        Rotation = mapEntity.Rotation,
                        Scaling = mapEntity.Scaling,
                        Health = statsComponent.Health,
                        Strength = statsComponent.Strength,
                        Intelligence = statsComponent.Intelligence,
                        Dexterity = statsComponent.Dexterity,
                        Endurance = statsComponent.Endurance,
                        AnimationName = avatarComponent == null || avatarComponent.AnimationController.CurrentAnimation == null ? string.Empty : avatarComponent.AnimationController.CurrentAnimation.Name,
                        CurrentFrameIndex = avatarComponent == null || avatarComponent.AnimationController.CurrentAnimation == null ? 0 : avatarComponent.AnimationController.CurrentFrameIndex,
                        WaitingToRespawn = client.WaitingToSpawn,
                        SecondsToRespawn = client.SecondsToSpawn
                    });
            }
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Wire order is ForceState, MapId, Stats, the character count, and then each character.
        /// Deserialize reads these in the same order.
        /// </summary>
        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(ForceState);
            writer.Write(MapId ?? string.Empty);

            Stats.Serialize(writer);

            // The count is written before the records so the reader knows how many CharacterState
            // entries follow.
            writer.Write(Characters.Count);

            foreach (CharacterState characterState in Characters)
                characterState.Serialize(writer);
        }

        /// <summary>
        /// Rebuilds the whole packet from the stream. Characters must already be non-null, which
        /// the parameterless constructor guarantees.
        /// </summary>
        public override void Deserialize(BinaryReader reader)
        {
            ForceState = reader.ReadBoolean();
            MapId = reader.ReadString();

            Stats = new GameStats();
            Stats.Deserialize(reader);

            // Clearing first means a reused packet does not keep characters from an earlier read.
            Characters.Clear();
            int numberOfCharacters = reader.ReadInt32();
            for (int c = 0; c < numberOfCharacters; c++)
            {
                var characterState = new CharacterState();
                characterState.Deserialize(reader);
                Characters.Add(characterState);
            }
        }

        /// <summary>
        /// Expects data to be the GameEngine. Each record is matched to a local entity and then
        /// applied according to whether this side is the host.
        /// </summary>
        public override void Process(Server server, Client target, object data)
        {
            GameEngine gameEngine = data as GameEngine;

            if (gameEngine.CurrentLobby == null || gameEngine.CurrentLobby.Host == null || gameEngine.CurrentLobby.Clients.Count == 0) // Ignore this packet if the lobby was already closed.
                return;

            // Only a non-host takes the stats sent in the packet; the host keeps its own. The cast
            // assumes every non-host lobby is a RemoteLobby.
            if (!gameEngine.CurrentLobby.IsHost)
                ((RemoteLobby)gameEngine.CurrentLobby).Stats = Stats;

            foreach (CharacterState characterState in Characters)
            {
                // First the entity is resolved through the lobby client with the same id, using
                // its controlled entity. Only if no such client exists is the map searched by id.
                string entityId = characterState.EntityId;
                Entity localMapEntity = null;
                LobbyClient lobbyClient = gameEngine.CurrentLobby.GetClientById(entityId); // If entityId is a lobby client's key, this method will return that lobbyClient.

                if (lobbyClient != null)
                    localMapEntity = lobbyClient.ControlledEntity;
                else
                {
                    // Without a map, a non-player record has nothing to match, so it is skipped.
                    if (gameEngine.CurrentLobby.Map == null)
                        continue;
                    else
                        localMapEntity = gameEngine.CurrentLobby.Map.Entities.Find(mapEntity => mapEntity.Id.Equals(entityId));
                }

                // Records whose entity cannot be found are ignored and do not raise an error.
                if (localMapEntity != null)
                {
                    // The host accepts only transform and animation from a record. Stats and
                    // respawn fields in incoming packets are never applied on the host side.
                    if (gameEngine.CurrentLobby.IsHost)
                    {
                        localMapEntity.Position = characterState.Position;

                        localMapEntity.Rotation = characterState.Rotation;
                        localMapEntity.Scaling = characterState.Scaling;

                        AvatarComponent avatarComponent = localMapEntity.GetComponent<AvatarComponent>();
                        if (avatarComponent != null)
                        {
                            // The sprite is indexed by the received animation name, which is an
                            // empty string when the sender had no current animation.
                            avatarComponent.AnimationController.CurrentAnimation = avatarComponent.Sprite[characterState.AnimationName];
                            avatarComponent.AnimationController.CurrentFrameIndex = characterState.CurrentFrameIndex;
                        }
                    }
                    else
                    {
                        // A client without a loaded map skips the record, even one for a player
                        // entity.
                        if (gameEngine.CurrentLobby.Map == null)
                            continue;

                        if (lobbyClient != null)
                        {
                            // Respawn status is copied only onto entities that belong to a lobby
                            // client.
                            lobbyClient.WaitingToSpawn = characterState.WaitingToRespawn;
                            lobbyClient.SecondsToSpawn = characterState.SecondsToRespawn;
                        }

                        AvatarComponent avatarComponent = localMapEntity.GetComponent<AvatarComponent>();

                        // The following code is to keep other clients' characters, local clients' NPCs, and containers in sync.
                        // THe skipping for the local client can cause "lag" as the client needs to await server update before it gets moved.
                        if (ForceState || characterState.EntityId != gameEngine.CurrentLobby.LocalClient.Id)
                        {
                            localMapEntity.Position = characterState.Position;
                            localMapEntity.Rotation = characterState.Rotation;
                            localMapEntity.Scaling = characterState.Scaling;
                            if (avatarComponent != null)
                            {
                                avatarComponent.AnimationController.CurrentAnimation = avatarComponent.Sprite[characterState.AnimationName];
                                avatarComponent.AnimationController.CurrentFrameIndex = characterState.CurrentFrameIndex;
                            }
                        }

                        if (avatarComponent != null)
                        {
                            // IsDead requires WaitingToRespawn. Beyond that, it needs either a
                            // positive number of seconds left or exactly -100; a wait of 0 seconds
                            // counts as not dead.
                            avatarComponent.IsDead = characterState.WaitingToRespawn && (characterState.SecondsToRespawn > 0 || characterState.SecondsToRespawn == -100f);
                            // Every avatar is told whether the local player is dead, not just the
                            // local player's own avatar.
                            avatarComponent.LocalPlayerIsDead = gameEngine.CurrentLobby.LocalClient.IsDead;
                        }

                        // On a client, stats are always overwritten from the packet, including for
                        // the local player's own entity.
                        StatsComponent statsComponent = localMapEntity.GetComponent<StatsComponent>();
                        if (statsComponent != null)
                        {
                            statsComponent.Health = characterState.Health;
                            statsComponent.Strength = characterState.Strength;
                            statsComponent.Intelligence = characterState.Intelligence;
                            statsComponent.Dexterity = characterState.Dexterity;
                            statsComponent.Endurance = characterState.Endurance;
                        }
                    }
                }
            }

            // This is reached after every record has been handled, even when the list was empty.
            // It is not reached when the early lobby check returns.
            gameEngine.WaitingForInformation = false;
        }

        /// <summary>
        /// Writes a readable XML trace of the packet. The Stats object is not included.
        /// </summary>
        protected override void Log(XElement parent)
        {
            parent.Add(new XElement("ForceState", ForceState));
            parent.Add(new XElement("MapId", MapId));
            parent.Add(new XElement("Characters", Characters.Select(characterState => new XElement("Character",
                new XElement("EntityId", characterState.EntityId),
                new XElement("Position",
                    new XAttribute("X", characterState.Position.X),
                    new XAttribute("Y", characterState.Position.Y),
                    new XAttribute("Z", characterState.Position.Z)),
                new XElement("Rotation",
                    new XAttribute("X", characterState.Rotation.X),
                    new XAttribute("Y", characterState.Rotation.Y),
                    new XAttribute("Z", characterState.Rotation.Z)),
                new XElement("Scaling",
                    new XAttribute("X", characterState.Scaling.X),
                    new XAttribute("Y", characterState.Scaling.Y),
                    new XAttribute("Z", characterState.Scaling.Z)),
                new XElement("Health", characterState.Health),
                new XElement("Strength", characterState.Strength),
                new XElement("Intelligence", characterState.Intelligence),
                new XElement("Dexterity", characterState.Dexterity),
                new XElement("Endurance", characterState.Endurance),
                new XElement("AnimationName", characterState.AnimationName),
                new XElement("CurrentFrameIndex", characterState.CurrentFrameIndex),
                new XElement("WaitingToRespawn", characterState.WaitingToRespawn),
                new XElement("SecondsToRespawn", characterState.SecondsToRespawn)))));
        }

        #endregion
    }
}
