/*
 * Carries one game event across the network with a payload whose type depends on the event:
 * PlayerDied uses a two-string array of the killer's Id then the deceased's, and GameEnded uses a
 * GameStats. Serialize writes the event as an int and then the payload, Deserialize reads them
 * back in the same order, and Process applies the event to the receiving engine's lobby. Other
 * event values carry no payload, and the two factories build packets whose payload matches what
 * the switches expect.
 */
using System.IO;
using Sloth;
using System.Xml.Linq;
using SolnoLix.Core.Math;
using CydeNo.Core;
using Yggdrasil.Core;
using Yggdrasil.Components;
using Microsoft.Xna.Framework;
using SolnoLix.Core.Extensions;
using CydeNo.Components;
using Microsoft.Xna.Framework.Graphics;
using CydeNo.Screens;

namespace CydeNo.Packets
{
    public sealed class GameEventPacket : PacketBase
    {
        public GameEvent GameEvent { get; set; }
        public object EventValue { get; set; }

        public GameEventPacket()
        {
        }

        #region Methods

        public override void Serialize(BinaryWriter writer)
        {
            writer.Write((int)GameEvent);

            switch (GameEvent)
            {
                case GameEvent.PlayerDied:
                    {
                        var killerAndDeceasedIds = (string[])EventValue;
                        writer.Write(killerAndDeceasedIds[0]);
                        writer.Write(killerAndDeceasedIds[1]);
                    }
                    break;
                case GameEvent.GameEnded:
                    {
                        ((GameStats)EventValue).Serialize(writer);
                    }
                    break;
            }
        }

        public override void Deserialize(BinaryReader reader)
        {
            GameEvent = (GameEvent)reader.ReadInt32();

            switch (GameEvent)
            {
                case GameEvent.PlayerDied:
                    // Array initializer elements are evaluated left to right, so index 0 gets the
                    // killer Id, which was written first.
                    EventValue = new string[2] { reader.ReadString(), reader.ReadString() };
                    break;
                case GameEvent.GameEnded:
                    EventValue = new GameStats();
                    ((GameStats)EventValue).Deserialize(reader);
                    break;
            }
        }

        public override void Process(Server server, Client target, object data)
        {
            // Both cases dereference engine, so data is expected to be the GameEngine.
            var engine = data as GameEngine;
            
            switch (GameEvent)
            {
                case GameEvent.PlayerDied:
                    {
                        var killerAndDeceasedIds = (string[])EventValue;
                        // OnPlayerDeath takes the deceased Id first and the killer second, the
                        // reverse of the array order.
                        engine.CurrentLobby.OnPlayerDeath(killerAndDeceasedIds[1], killerAndDeceasedIds[0]);
                    }
                    break;
                case GameEvent.GameEnded:
                    {
                        ((RemoteLobby)engine.CurrentLobby).Stats = (GameStats)EventValue;
                        engine.CurrentLobby.OnGameEnd();
                        engine.ScreenManager.AddScreen(new GameStatsScreen((GameStats)EventValue, true));
                    }
                    break;
            }
        }

        /// <summary>
        /// Only PlayerDied adds payload elements; GameEnded logs just the event.
        /// </summary>
        protected override void Log(XElement parent)
        {
            parent.Add(new XElement("GameEvent", GameEvent));
            switch (GameEvent)
            {
                case GameEvent.PlayerDied:
                    parent.Add(new XElement("KillerId", ((string[])EventValue)[0]));
                    parent.Add(new XElement("DeceasedId", ((string[])EventValue)[1]));
                    break;
            }
        }

        #endregion

        #region Factories

        /// <summary>
        /// The killer's Id goes at index 0 and the deceased's at 1, matching what Serialize and
        /// Process expect.
        /// </summary>
        public static GameEventPacket PlayerDied(LobbyClient killer,LobbyClient deceased)
        {
            return new GameEventPacket()
            {
                GameEvent = GameEvent.PlayerDied,
                EventValue = new string[2]{killer.Id,deceased.Id}
            };
        }

        public static GameEventPacket GameEnded(GameStats gameStats)
        {
            return new GameEventPacket()
            {
                GameEvent = GameEvent.GameEnded,
                EventValue = gameStats
            };
        }

        #endregion
    }
}
