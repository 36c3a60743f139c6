using System;
using System.Collections.Generic;

namespace Scribe {
	/// <summary>
	/// An expression tree is a sequence of script lines which are processed by a virtual machine.
	/// </summary>
	public sealed class ExpressionTree {
		/// <summary>
		/// Gets or sets the root of the expression tree.
		/// </summary>
		public ExpressionTreeNode Root { get; set; }
		/// <summary>
		/// Gets a collection of sub-routines for this expression tree keyed by sub-routine name.
		/// </summary>
		public Dictionary<string, ExpressionTree> SubRoutines { get; private set; }

		/// <summary>
		/// Ids are pre-incremented, so the first node gets 1 and 0 never names a node.
		/// </summary>
		private long nextTreeNodeId = 0;
		private Dictionary<long, ExpressionTreeNode> treeNodes = new Dictionary<long, ExpressionTreeNode>();

		/// <summary>
		/// Initializes a new expression tree with the optional root node.
		/// </summary>
		/// <param name="root">The root of the tree.</param>
		public ExpressionTree(ExpressionTreeNode root = null) {
			this.Root = root;
			this.SubRoutines = new Dictionary<string, ExpressionTree>();
		}

		#region Helper Methods
		/// <summary>
		/// A null expression leaves the node with default(Expression). Ids come from the counter,
		/// so the Add below never meets a duplicate key.
		/// </summary>
		internal ExpressionTreeNode CreateNode(Expression? expression = null) {
			ExpressionTreeNode node = new ExpressionTreeNode() {
				Id = ++nextTreeNodeId,
				Parent = this,
				Expression = expression == null ? default(Expression) : expression.Value,
				Children = new ExpressionTreeNode[0]
			};

			treeNodes.Add(node.Id, node);
			return node;
		}

		/// <summary>
		/// A passthrough node is a Jump with an empty keyword and no arguments.
		/// </summary>
		internal ExpressionTreeNode CreatePassthroughNode() {
			ExpressionTreeNode node = new ExpressionTreeNode() {
				Id = ++nextTreeNodeId,
				Parent = this,
				Expression = new Expression(ExpressionType.Jump, string.Empty, ExpressionValue.EmptyArray, DebugState.Blank),
				Children = new ExpressionTreeNode[0]
			};

			treeNodes.Add(node.Id, node);
			return node;
		}

		/// <summary>
		/// A missing id throws ArgumentException rather than returning null.
		/// </summary>
		internal ExpressionTreeNode FindNodeById(long nodeId) {
			if(treeNodes.ContainsKey(nodeId))
				return treeNodes[nodeId];
			else
				throw new ArgumentException(string.Format("Could not find a tree node with the ID {0}.", nodeId), "nodeId");
		}
		internal ExpressionTreeNode FindLabel(string label) {
			// Find the first tree node whose expression is a Label and whose label matches the
			// supplied label name.
			foreach(KeyValuePair<long, ExpressionTreeNode> item in treeNodes) {
				// Labels match by case-sensitive ordinal comparison. If several share a name, the
				// first one met while enumerating the dictionary wins.
				if(item.Value.Expression.ExpressionType == ExpressionType.Label &&
					item.Value.Expression.Keyword == label)
					return item.Value;
			}

			throw new ArgumentException(string.Format("Could not find the label {0}.", label), "label");
		}
		#endregion
	}
}
