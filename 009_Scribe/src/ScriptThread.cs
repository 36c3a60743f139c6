using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Scribe
{
	/// <summary>
	/// Represents a running script that interfaces with a VirtualMachine.
	/// </summary>
	public sealed class ScriptThread : ICloneable
	{
		#region Public Properties

		public bool IsRunning { get; private set; }
		
		#endregion
		
		#region Private Fields
		
		/// <summary>
		/// Holds the current thread.
		/// </summary>
		private Thread thread = null;

		/// <summary>
		/// Holds the expression tree containing our script.
		/// </summary>
		private ExpressionTree expressionTree = null;
		
		/// <summary>
		/// Holds the current node, represents our 'instruction pointer' (IP).
		/// </summary>
		private ExpressionTreeNode currentNode = null;
		
		/// <summary>
		/// Holds a boolean value indicating whether the current script has been requested to stopped..
		/// </summary>
		private bool needToQuit = false;
		
		/// <summary>
		/// Holds a lock object for thread-safety.
		/// </summary>
		private object lockObject = new object();
		
		/// <summary>
		/// Holds literals local to this script thread.
		/// </summary>
		private Dictionary<string, object> localLiterals = null;
		
		/// <summary>
		/// Indicates whether or not this script thread is a function call.
		/// Used to determine whether this thread should simply stop when it gets to the end of the script.
		/// </summary>
		private bool isFunctionCall = false;

		#endregion

		#region Constructor

		/// <summary>
		/// Creates a new ScriptThread with the specified ExpressionTree.
		/// </summary>
		/// <param name="expressionTree">The ExpressionTree this script thread will iterate.</param>
		public ScriptThread(ExpressionTree expressionTree)
		{
			localLiterals = new Dictionary<string, object>();
			this.expressionTree = expressionTree;
		}
		
		#endregion
		
		#region Private Methods
		
		/// <summary>
		/// Starts processing the current expression tree.
		/// </summary>
		private void Process(VirtualMachine virtualMachine)
		{
			// Runs on the worker thread. needToQuit is checked only between nodes, so Stop takes
			// effect after the current node finishes.
			while ((currentNode != null) && (!needToQuit))
			{
				switch (currentNode.Expression.ExpressionType)
				{
					// The definition node becomes the root of a subroutine tree registered by
					// name. Call later starts at its Children[0].
					case ExpressionType.Function:
						{
							// Get the name of the function
							currentNode.Parent.SubRoutines[(string)currentNode.Expression.Values[0].Cast(virtualMachine, DataType.String, localLiterals)] = new ExpressionTree(currentNode);

							// Because we're just declaring the function, skip over everything we just parsed
							currentNode = (currentNode.Children.Length > 0) ? currentNode.Children[1] : null;
							break;
						}
						
					case ExpressionType.Label:
					case ExpressionType.Link:
						{
							// We don't care about labels - move along
							currentNode = (currentNode.Children.Length > 0) ? currentNode.Children[0] : null;
							break;
						}
						
					case ExpressionType.Command:
					case ExpressionType.Set:
						{
							try
							{
								currentNode.Expression.Process(virtualMachine, localLiterals);
							}
							catch (UnrecognizedCommandException)
							{
								// This thread is the script's own, so no caller can catch this: an unknown command ends the script.
								Stop();
							}
							currentNode = (currentNode.Children.Length > 0) ? currentNode.Children[0] : null;
							break;
						}
						
					case ExpressionType.Conditional:
						{
							bool result = (bool)currentNode.Expression.Process(virtualMachine, localLiterals);
							currentNode = currentNode.Children[result ? 0 : 1];
							break;
						}
						
					case ExpressionType.Loop:
						{
							// Children[0] is the body and Children[1] the exit. The body's last
							// node leads back here.
							bool result = (bool)currentNode.Expression.Process(virtualMachine, localLiterals);
							currentNode = currentNode.Children[result ? 0 : 1];
							break;
						}
						
					case ExpressionType.Yield:
						{
							// With no values the condition is always true, so a bare yield holds
							// here until Stop is called. Each pass re-evaluates the condition
							// without waiting.
							bool comparison = (bool)currentNode.Expression.Process(virtualMachine, localLiterals);
							
							// If the comparison returns true we want to stop here, so leave currentNode alone.
							// If it returns false, then continue to whatever the next expression was (if anything).
							if (!comparison)
							{
								currentNode = (currentNode.Children.Length > 0) ? currentNode.Children[0] : null;
							}
							
							break;
						}

					case ExpressionType.Jump:
						{
							if (currentNode.Parent == null)
							{
								currentNode = null;
								break;
							}
							
							if (string.IsNullOrWhiteSpace(currentNode.Expression.Keyword))
							{
								// An empty keyword ends a function call outright, and otherwise
								// steps to the next node.
								if (isFunctionCall || (currentNode.Children == null) || (currentNode.Children.Length == 0))
								{
									currentNode = null;
								}

								else
								{
									currentNode = currentNode.Children[0];
								}
							}
							
							else if (currentNode.Expression.Values[0].DataType != DataType.Number)
							{
								currentNode = currentNode.Parent.FindLabel((string)currentNode.Expression.Values[0].Cast(virtualMachine, DataType.String, localLiterals));
							}
							
							else
							{
								// The value is unboxed as float and truncated to long, so 3.7
								// selects node id 3.
								currentNode = currentNode.Parent.FindNodeById((long)(float)currentNode.Expression.Values[0].Cast(virtualMachine, DataType.Number, localLiterals));
							}
							
							break;
						}

					case ExpressionType.Call:
						{
							if (currentNode.Parent == null)
							{
								currentNode = null;
								break;
							}

							ExpressionTree tree = expressionTree.SubRoutines[currentNode.Expression.Keyword];
							ExpressionTreeNode root = tree.Root;
							
							var childScriptThread = new ScriptThread(tree);

							for (int i = 0; i < currentNode.Expression.Values.Length; ++i)
							{
								// Parameter names start at Values[1] because Values[0] holds the
								// function name. Arguments bind by position, so more arguments
								// than parameters runs past the array.
								var value = root.Expression.Values[i + 1];
								childScriptThread.localLiterals[value.ParsedValue] = currentNode.Expression.Values[i].Cast(virtualMachine, DataType.Literal, localLiterals);
							}

							// All function calls must also merge in the parent's list of sub-routines
							foreach (KeyValuePair<string, ExpressionTree> subRoutine in currentNode.Parent.SubRoutines)
							{
								tree.SubRoutines[subRoutine.Key] = subRoutine.Value;
							}
							
							childScriptThread.isFunctionCall = true;
							// The callee runs on its own thread with only the bound arguments as
							// locals. This thread spins until it finishes, so the call blocks.
							childScriptThread.Call(virtualMachine);
							
							while (childScriptThread.IsRunning)
							{
							}
							
							if ((currentNode.Children == null) || (currentNode.Children.Length == 0))
							{
								currentNode = null;
							}

							else
							{
								currentNode = currentNode.Children[0];
							}
							
							break;
						}
					
					default:
						{
							Stop();
							break;
						}
				}
			}
			
			// Clearing currentNode lets Start or Call run again, since both refuse while it is
			// set. IsRunning is cleared last for callers polling it.
			currentNode = null;
			IsRunning = false;
		}
		
		#endregion
		
		#region Public Methods
		
		/// <summary>
		/// Sets the value of a local script literal.
		/// </summary>
		/// <param name="literalName">The name of the literal to assign a value to (or create).</param>
		/// <param name="newValue">The value of the literal.</param>
		public void SetLiteral(string literalName, object newValue)
		{
			// Null removes the name, so GetLiteral cannot tell a null value from a missing one.
			if (newValue == null)
			{
				localLiterals.Remove(literalName);
			}
			
			else
			{
				localLiterals[literalName] = newValue;
			}
		}

		/// <summary>
		/// Gets the value of a local script literal. Returns null if the value does not exist.
		/// </summary>
		/// <param name="name">The name of the literal to read from.</param>
		/// <returns>The value of a local script literal.</returns>
		public object GetLiteral(string name)
		{
			object value = null;
			if (localLiterals.TryGetValue(name, out value))
			{
				return value;
			}

			else
			{
				return null;
			}
		}

		/// <summary>
		/// Starts a new script thread.
		/// </summary>
		/// <param name="virtualMachine">The virtual machine this script interfaces with.</param>
		public void Start(VirtualMachine virtualMachine)
		{
			// Throw if the thread is already running
			if (currentNode != null)
			{
				throw new InvalidOperationException("The script is already running.");
			}

			// We know we're running - not trying to quit
			currentNode = expressionTree.Root;
			needToQuit = false;
			IsRunning = true;

			thread = new Thread((vm) => Process((VirtualMachine)vm));
			thread.Start(virtualMachine);
		}
		
		/// <summary>
		/// Stops running a script thread.
		/// </summary>
		public void Stop()
		{
			lock (lockObject)
			{
				// Ignore if the script is not running
				if (currentNode == null)
				{
					return;
				}

				// Only flags the request. The worker exits at its next loop check, and this call
				// does not wait for it.
				needToQuit = true;
			}
		}

		/// <summary>
		/// Calls a function.
		/// </summary>
		/// <param name="virtualMachine">The virtual machine this function interfaces with.</param>
		public void Call(VirtualMachine virtualMachine)
		{
			// Throw if the thread is already running
			if (currentNode != null)
			{
				throw new InvalidOperationException("The script is already running.");
			}

			// We know we're running - not trying to quit
			currentNode = expressionTree.Root.Children[0];
			needToQuit = false;
			IsRunning = true;

			thread = new Thread((vm) => Process((VirtualMachine)vm));
			thread.Start(virtualMachine);
		}
		
		#endregion
		
		#region ICloneable Methods
		
		object ICloneable.Clone()
		{
			return Clone();
		}

		public ScriptThread Clone()
		{
			// Only the script tree is shared. Locals and run state start fresh.
			return new ScriptThread(expressionTree);
		}

		#endregion
	}
}
