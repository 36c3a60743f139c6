/*
 * Stores a Script on a component and round-trips it through binary streams as two strings, name
 * then text; Clone builds a new Script from those strings, so the copy shares no Script instance.
 */
using System.IO;
using Scribe;
using Yggdrasil.Core;

namespace Yggdrasil.Components
{
	public class ScriptComponent : ComponentBase
	{
		public Script Script
		{
			get;
			set;
		}

		public ScriptComponent() : base() { }

		public ScriptComponent(Script script)
			: base()
		{
			Script = script;
		}

		public override void Serialize(BinaryWriter writer)
		{
			writer.Write(Script.Name);
			writer.Write(Script.Text);
		}

		public override void Deserialize(BinaryReader reader, GameEngineBase gameEngine)
		{
			Script = new Script(reader.ReadString(), reader.ReadString());
		}

		public override ComponentBase Clone()
		{
			return new ScriptComponent() { Script = new Script(Script.Name, Script.Text) };
		}
	}
}
