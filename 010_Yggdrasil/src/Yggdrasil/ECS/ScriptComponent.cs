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

		public override ComponentBase Clone()
		{
			return new ScriptComponent() { Script = new Script(Script.Name, Script.Text) };
		}
	}
}
