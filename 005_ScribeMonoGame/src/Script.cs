/*
 * Holds a script's name, source text and parsed expression tree, and hands that tree to threads
 * that run it on a virtual machine.
 */
namespace Scribe
{
	public sealed class Script
	{
		private string name;
		private string text;
		private ExpressionTree expressionTree;
		
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
		
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}
		
		public ExpressionTree ExpressionTree
		{
			get
			{
				return expressionTree;
			}
			set
			{
				expressionTree = value;
			}
		}
		
		public Script()
		{
		}
		
		public Script(string name, string text)
		{
			Name = name;
			Text = text;
			// The parameterless constructor leaves the tree null until it is assigned, as the
			// content reader does.
			this.ExpressionTree = Parser.Parse(text, name);
		}
		
		public ScriptThread Process(VirtualMachine virtualMachine)
		{
			// Each call makes a new thread over the same shared tree.
			ScriptThread thread = CreateThread();
			thread.Start(virtualMachine);
			
			return thread;
		}
		
		public ScriptThread CreateThread()
		{
			return new ScriptThread(this.ExpressionTree);
		}
	}
}
