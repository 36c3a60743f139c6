/*
 * A dialogue node that picks its next node by a string key from a dictionary of branches.
 */
using System.Collections.Generic;
using System.Linq;

using Yggdrasil.Core;

namespace Yggdrasil.Mechanics.Dialogue
{
	public class BranchingNode : DialogueNodeBase
	{
		protected Dictionary<string, IDialogueNode> Branches
		{
			get; private set;
		}

		public KeyValuePair<string, IDialogueNode>[] BranchNodes
		{
			get
			{
				return Branches.ToArray();
			}
		}

		protected BranchingNode(string speaker) : base(speaker)
		{
			Branches = new Dictionary<string, IDialogueNode>();
		}

		public BranchingNode(string speaker, params KeyValuePair<string, IDialogueNode>[] branchNodes) : base(speaker)
		{
			Branches = new Dictionary<string, IDialogueNode>();

			// A repeated key throws ArgumentException.
			foreach (var node in branchNodes)
				Branches.Add(node.Key, node.Value);
		}

		public override IDialogueNode GetNext(object data)
		{
			// data must be a string key; any other type throws InvalidCastException, and a null or
			// unknown key throws from the dictionary.
			return Branches[(string)data];
		}
	}
}
