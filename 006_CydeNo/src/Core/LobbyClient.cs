/*
 * Holds one lobby player's state: identity, host flag, name, team, skin, ready flag, chosen
 * character, controlled map entity and respawn countdown.
 */
using Yggdrasil.Components;

namespace CydeNo.Core
{
    public class LobbyClient
    {
        public string Id { get; set; }
        public bool IsHost { get; set; }
        public string Name { get; set; }
        public Team Team { get; set; }
        public string SkinName { get; set; }
        public bool IsReady { get; set; }
        public ProfileCharacter SelectedCharacter { get; set; }
        public Entity ControlledEntity { get; set; }
        public bool WaitingToSpawn { get; set; }
        public float SecondsToSpawn { get; set; }

        public bool IsDead
        {
            // True only while waiting to spawn with a countdown above zero or set exactly to -100.
            get { return WaitingToSpawn && (SecondsToSpawn > 0 || SecondsToSpawn == -100f); }
        }

    }
}
