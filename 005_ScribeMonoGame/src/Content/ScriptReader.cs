/*
 * Rebuilds a Script from a binary stream by reading its name and then a pre-order tree of
 * expression nodes, each with an id, an expression (type, keyword, values) and a child count.
 * ReadTreeNode records every node by id in a shared dictionary. UpdateNode then replaces the
 * children of each Link node with the node whose id its first value holds. Read runs the two
 * passes in that order because a link may point to a node stored later in the stream.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Scribe;

namespace Scribe.Content
{
    public sealed class ScriptReader : ContentTypeReader<Script>
    {
		private ExpressionValue ReadExpressionValue(BinaryReader reader)
		{
			DataType dataType = (DataType) reader.ReadInt32();
			string data = reader.ReadString();
			
			// Null-typed values still consume their string from the stream, so the layout stays
			// fixed, but that data is dropped.
			return new ExpressionValue(dataType, dataType == DataType.Null ? null : data);
		}
		
		private Expression ReadExpression(BinaryReader reader)
		{
			Expression expression = default(Expression);
			expression.ExpressionType = (ExpressionType) reader.ReadInt32();
			expression.Keyword = reader.ReadString();
			expression.Values = new ExpressionValue[reader.ReadInt32()];
			
			for(int i = 0; i < expression.Values.Length; i++)
				expression.Values[i] = ReadExpressionValue(reader);
			
			return expression;
		}
		
		private ExpressionTreeNode ReadTreeNode(BinaryReader reader, ref Dictionary<long, ExpressionTreeNode> allNodes)
		{
			ExpressionTreeNode treeNode = new ExpressionTreeNode();
			treeNode.Id = reader.ReadInt64();
			treeNode.Expression = ReadExpression(reader);
			treeNode.Children = new ExpressionTreeNode[reader.ReadInt32()];
			
			for(int i = 0; i < treeNode.Children.Length; i++)
				treeNode.Children[i] = ReadTreeNode(reader, ref allNodes);
				
			// Nodes are added after their children, so with duplicate ids the first node completed
			// is the one links resolve to.
			if(!allNodes.ContainsKey(treeNode.Id))
				allNodes.Add(treeNode.Id, treeNode);
			
			return treeNode;
		}
		
		private void UpdateNode(ExpressionTreeNode node, Dictionary<long, ExpressionTreeNode> allNodes)
		{
			if(node.Expression.ExpressionType == ExpressionType.Link)
			{
				// The first value must parse as a long and name a recorded id, or this throws;
				// recursion stops here, so anything under a link node is not visited.
				node.Children = new ExpressionTreeNode[] { allNodes[long.Parse(node.Expression.Values[0].ParsedValue)] };
			}
			else
			{
				for(int i = 0; i < node.Children.Length; i++)
					UpdateNode(node.Children[i], allNodes);
			}
		}
		
        protected override Script Read(ContentReader reader, Script existingInstance)
        {
            // ContentReader derives from BinaryReader, so the cast lets the pipeline and plain
            // streams share one reader.
            return Read((BinaryReader) reader, existingInstance);
        }
		
		public Script Read(BinaryReader reader, Script existingInstance)
		{
			Dictionary<long, ExpressionTreeNode> nodes = new Dictionary<long, ExpressionTreeNode>();
            existingInstance = existingInstance ?? new Script();
			existingInstance.Name = reader.ReadString();
			ExpressionTreeNode root = ReadTreeNode(reader, ref nodes);
			UpdateNode(root, nodes);
			existingInstance.ExpressionTree = new ExpressionTree(root);
			foreach(ExpressionTreeNode node in nodes.Values)
				node.Parent = existingInstance.ExpressionTree;
			return existingInstance;
		}
    }
}
