/*
 * Turns script text into a graph of ExpressionTreeNodes. Parse keeps only expression lines and
 * then walks them in order, linking each node to the one before it through Children[0].
 * Indentation decides which lines form the body of a conditional, loop or function. Each such
 * block gets a passthrough break node, and the block's paths end there, so the lines after the
 * block continue from that node. The Process methods call ProcessLine for every body line,
 * including nested blocks, and each one returns the index of the first line it did not consume.
 */
using System;
using System.Collections.Generic;
namespace Scribe
{
    public static class Parser
    {
        private static int FindBreakNodeIndex(List<LineInformation> lines, int startIndex)
        {
            int scopeId = lines[startIndex].ScopeId;
            int index = (startIndex + 1);
            while (index < lines.Count)
            {
                // Just check expressions for break conditions
                if (lines[index].LineType != LineType.Expression) { index++; continue; }
                if (lines[index].ScopeId <= scopeId
                    && !(lines[index].TreeNode.Expression.ExpressionType == ExpressionType.Conditional
                        && lines[index].TreeNode.Expression.Keyword != "if"))
                        return index;
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Children[0] is the branch into the body and Children[1] the alternative. The return
        /// value is the index of the first line outside the whole if/elseif/else chain.
        /// </summary>
        public static int ProcessConditional(string chunkName, List<LineInformation> lines, int conditionalLineIndex, ExpressionTreeNode breakNode)
        {
            LineInformation lineInformation = lines[conditionalLineIndex];
            ExpressionTreeNode treeNode = lineInformation.TreeNode;
            // Both children start at breakNode, so an empty body or a chain without else falls
            // through to the code after the block.
            treeNode.Children = new ExpressionTreeNode[] { breakNode, breakNode };
            ExpressionTreeNode currentNode = treeNode;
            int index = (conditionalLineIndex + 1);
            while (index < lines.Count)
            {
                LineInformation newLineInformation = lines[index];
                ExpressionTreeNode newTreeNode = newLineInformation.TreeNode;
                Expression newExpression = newTreeNode.Expression;
                if (newLineInformation.ScopeId <= lineInformation.ScopeId)
                {
                    // A body that gained lines has its last node rejoin at breakNode. With an
                    // empty body, Children[0] still points at breakNode.
                    if (currentNode != treeNode)
                        currentNode.Children = new ExpressionTreeNode[] { breakNode };
                    // Only elseif or else at exactly the same indentation continues the chain. The
                    // rest of the chain shares this breakNode and becomes Children[1]. Example:
                    // "if a", "\tb", "else", "\tc", "d" gives if.Children = {b, else}; b and c
                    // both lead to the break node, and d follows it.
                    if (newLineInformation.ScopeId == lineInformation.ScopeId && (newExpression.Keyword == "elseif" || newExpression.Keyword == "else"))
                    {
                        index = ProcessConditional(chunkName, lines, index, breakNode);
                        treeNode.Children[1] = newTreeNode;
                    }
                    return index;
                }
                else
                {
                    // ProcessLine returns the next index and the node the next body line must hang
                    // from. After a nested block, that node is the nested block's break node.
                    Tuple<int, ExpressionTreeNode> info = ProcessLine(chunkName, lines, index, currentNode);
                    index = info.Item1;
                    currentNode = info.Item2;
                }
            }
            // At the very least, the empty node will always find its way to the root of the conditional chain
            currentNode.Children = new ExpressionTreeNode[] { breakNode };
            return lines.Count;
        }

        /// <summary>
        /// Works like ProcessConditional, except that the body's last node links back to the loop
        /// node, making a cycle. Children[1], the breakNode, is the way out of the loop.
        /// </summary>
        private static int ProcessLoop(string chunkName, List<LineInformation> lines, int conditionalLineIndex, ExpressionTreeNode breakNode)
        {
            LineInformation lineInformation = lines[conditionalLineIndex];
            ExpressionTreeNode treeNode = lineInformation.TreeNode;
            treeNode.Children = new ExpressionTreeNode[] { breakNode, breakNode };
            ExpressionTreeNode currentNode = treeNode;
            int index = (conditionalLineIndex + 1);
            while (index < lines.Count)
            {
                LineInformation newLineInformation = lines[index];
                ExpressionTreeNode newTreeNode = newLineInformation.TreeNode;
                if (newLineInformation.ScopeId <= lineInformation.ScopeId)
                {
                    // Example: "while x", "\ty", "z" gives while.Children = {y, break}, y.Children
                    // = {while}, and z follows the break node.
                    currentNode.Children = new ExpressionTreeNode[] { treeNode };
                    return index;
                }
                else
                {
                    Tuple<int, ExpressionTreeNode> info = ProcessLine(chunkName, lines, index, currentNode);
                    index = info.Item1;
                    currentNode = info.Item2;
                }
            }
            currentNode.Children = new ExpressionTreeNode[] { treeNode };
            return lines.Count;
        }

        /// <summary>
        /// The body runs until the first line indented no deeper than the definition. Children[1]
        /// stays breakNode, so the path past the definition skips the body.
        /// </summary>
        private static int ProcessFunction(string chunkName, List<LineInformation> lines, int definitionLineIndex,
            ExpressionTreeNode breakNode)
        {
            LineInformation lineInformation = lines[definitionLineIndex];
            ExpressionTreeNode treeNode = lineInformation.TreeNode;
            treeNode.Children = new ExpressionTreeNode[] { breakNode, breakNode };
            ExpressionTreeNode currentNode = treeNode;
            int index = (definitionLineIndex + 1);
            while (index < lines.Count)
            {
                LineInformation newLineInformation = lines[index];
                ExpressionTreeNode newTreeNode = newLineInformation.TreeNode;
                Expression newExpression = newTreeNode.Expression;
                // A "return" at the definition's own indentation ends the body. Its index is
                // handed back unconsumed, so the caller processes that line next and chains it
                // after breakNode.
                if (newLineInformation.ScopeId == lineInformation.ScopeId && newExpression.Keyword == "return")
                {
                    currentNode.Children = new ExpressionTreeNode[] { breakNode };
                    return index;
                }
                else
                if (newLineInformation.ScopeId <= lineInformation.ScopeId)
                {
                    currentNode.Children = new ExpressionTreeNode[] { breakNode };
                    return index;
                }
                else
                {
                    Tuple<int, ExpressionTreeNode> info = ProcessLine(chunkName, lines, index, currentNode);
                    currentNode = info.Item2;
                    index = info.Item1;
                }
            }
            currentNode.Children = new ExpressionTreeNode[] { breakNode };
            return lines.Count;
        }

        /// <summary>
        /// Attaches the line at currentIndex as Children[0] of previousNode. For a block line, the
        /// whole block is consumed first and the node handed back is the block's break node, made
        /// through previousNode.Parent. Lines after the block therefore attach after it, not inside
        /// it. A plain line advances the index by one and becomes the new previousNode.
        /// </summary>
        private static Tuple<int, ExpressionTreeNode> ProcessLine(string chunkName, List<LineInformation> lines, int currentIndex, ExpressionTreeNode previousNode)
        {
            LineInformation lineInformation = lines[currentIndex];
            ExpressionTreeNode treeNode = lineInformation.TreeNode;
            Expression expression = treeNode.Expression;
            ExpressionTreeNode breakNode;
            switch (expression.ExpressionType)
            {
                case ExpressionType.Conditional:
                    breakNode = previousNode.Parent.CreatePassthroughNode();
                    currentIndex = ProcessConditional(chunkName, lines, currentIndex, breakNode);
                    // An existing children array is kept. For a block head, which starts with two
                    // children, only slot 0 (the body) is filled and slot 1 is left alone.
                    if (previousNode.Children == null || previousNode.Children.Length == 0)
                        previousNode.Children = new ExpressionTreeNode[1];
                    previousNode.Children[0] = treeNode;
                    previousNode = breakNode;
                    break;
                case ExpressionType.Loop:
                    breakNode = previousNode.Parent.CreatePassthroughNode();
                    currentIndex = ProcessLoop(chunkName, lines, currentIndex, breakNode);
                    if (previousNode.Children == null || previousNode.Children.Length == 0)
                        previousNode.Children = new ExpressionTreeNode[1];
                    previousNode.Children[0] = treeNode;
                    previousNode = breakNode;
                    break;
                case ExpressionType.Function:
                    breakNode = previousNode.Parent.CreatePassthroughNode();
                    currentIndex = ProcessFunction(chunkName, lines, currentIndex, breakNode);
                    if (previousNode.Children == null || previousNode.Children.Length == 0)
                        previousNode.Children = new ExpressionTreeNode[1];
                    previousNode.Children[0] = treeNode;
                    previousNode = breakNode;
                    break;
                default:
                    if (previousNode.Children == null || previousNode.Children.Length == 0)
                        previousNode.Children = new ExpressionTreeNode[1];
                    previousNode.Children[0] = treeNode;
                    previousNode = treeNode;
                    currentIndex++;
                    break;
            }
            return new Tuple<int, ExpressionTreeNode>(currentIndex, previousNode);
        }

        public static ExpressionTree Parse(string chunk, string chunkName = "chunk")
        {
            // Split and build lines
            string[] inputLines = chunk.Split('\n');
            List<LineInformation> lines = new List<LineInformation>(inputLines.Length);
            // The root passthrough node gives the first line a node to hang from. With no
            // expression lines, the root ends up with no children.
            ExpressionTree expressionTree = new ExpressionTree(null);
            expressionTree.Root = expressionTree.CreatePassthroughNode();
            for (int i = 0; i < inputLines.Length; i++)
            {
                // Line numbers are 1-based and count blank and comment lines too, so debug
                // positions match the source even though those lines are not added to the list.
                LineInformation lineInformation = LineInformation.Parse(i + 1, inputLines[i]);
                if (lineInformation.LineType == LineType.Expression)
                {
                    Expression expression = Expression.Parse(chunkName, lineInformation);
                    lineInformation.TreeNode = expressionTree.CreateNode(expression);
                    lines.Add(lineInformation);
                }
            }

            ExpressionTreeNode previousNode = expressionTree.Root;
            // The index is advanced only by ProcessLine. Each call consumes at least one line, so
            // the loop always ends.
            for (int i = 0; i < lines.Count; )
            {
                Tuple<int, ExpressionTreeNode> info = ProcessLine(chunkName, lines, i, previousNode);
                i = info.Item1;
                previousNode = info.Item2;
            }
            return expressionTree;
        }
    }
}
