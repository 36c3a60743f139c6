/*
 * Holds three script strings, for spawn, step and death, and only stores them. Clone copies all
 * three into a new instance. Serialize and Deserialize are empty, so nothing of this component is
 * written to or read from the stream.
 */
using System.IO;
using Yggdrasil.Components;
using Yggdrasil.Core;

namespace CydeNo.Components
{
    public sealed class ScriptComponent : ComponentBase
    {
        public string SpawnScript { get; set; }
        public string StepScript { get; set; }
        public string DeathScript { get; set; }

        public ScriptComponent()
        {

        }

        public ScriptComponent(string spawnScript, string stepScript, string deathScript)
        {
            SpawnScript = spawnScript;
            StepScript = stepScript;
            DeathScript = deathScript;
        }

        public override void Serialize(BinaryWriter writer)
        {

        }

        public override void Deserialize(BinaryReader reader, GameEngineBase gameEngine)
        {

        }

        public override ComponentBase Clone()
        {
            return new ScriptComponent(SpawnScript, StepScript, DeathScript);
        }
    }
}
