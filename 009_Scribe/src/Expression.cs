using System;
using System.Collections.Generic;
using System.Linq;

namespace Scribe
{
	/// <summary>
	/// Represents an expression in Scribe that contains an expression type,
	/// a keyword, a group of values and debug state information.
	/// </summary>
	public struct Expression
	{
		/// <summary>
		/// The type of this expression.
		/// </summary>
		public ExpressionType ExpressionType;

		/// <summary>
		/// The keyword corresponding to the resulting expression value (where applicable).
		/// </summary>
		public string Keyword;
		
		/// <summary>
		/// A value that is used by some commands. For all keywords other than the ones listed below,
		/// this value contains the arguments being passed to the command.
		/// 
		/// For 'if' and 'else', the number of tokens is 2. This value holds the left and right side
		/// size needed to compare.
		/// 
		/// For 'while" the number of tokens is 2 or 3. When provided with 2, the comparison expression
		/// behaves exactly as it does when used with 'if'. When provided with 3, the 1st argument
		/// is a local script variable name, the 2nd is a mathematical comparison operator
		/// (<, <=, >, >=) and the 3rd is the iteration count.
		/// 
		/// For 'yield', there are either 2 or 3 tokens being used. When there are 2, the 1st value
		/// supplied is a factor and the 2nd value supplied is the output value corresponding to the given
		/// factor. When there are 3, you can optionally use the 1st value to scope the time
		/// to a global script variable. The 2nd and 3rd commands are the same.
		/// </summary>
		public ExpressionValue[] Values;

		/// <summary>
		/// Holds the debug state information for this expression object.
		/// </summary>
		public DebugState DebugState;
		
		/// <summary>
		/// Constructs a new, empty (None) Expression type with no children, parameters, or comment.
		/// </summary>
		public Expression(DebugState debugState)
			: this(ExpressionType.None, string.Empty, ExpressionValue.EmptyArray, debugState)
		{
		}
		
		/// <summary>
		/// Constructs a new Expression type.
		/// </summary>
		public Expression(ExpressionType expressionType, string keyword, ExpressionValue[] values, DebugState debugState)
		{
			ExpressionType = expressionType;
			Keyword = keyword;
			Values = values ?? ExpressionValue.EmptyArray; // Never allow null as part of our expression value arrays
			DebugState = debugState;
		}

		/// <summary>
		/// Processes the current expression. Expects the expression type to be ExpressionType.Set.
		/// </summary>
		/// <param name="virtualMachine">The virtual machine this command interacts with.</param>
		/// <param name="localLiterals">The scope of literals to use when executing the expression.</param>
		/// <returns>
		/// The new value of the literal being set or null if none was given.
		/// </returns>
		private object ProcessLiteralOperation(VirtualMachine virtualMachine, Dictionary<string, object> localLiterals)
		{
			object[] values = ExpressionValue.DefaultCast(virtualMachine, Values, localLiterals);
			string keyword = Keyword;
			
			object sum = null;

			if ((values.Length == 8) && (values[2] is ArithmeticOperator) && (values[4] is string) && (values[6] is string) && ((string)values[4] == "?") && ((string)values[6] == ":"))
			{
				Expression remappedExpression = new Expression(ExpressionType.Conditional, "if", new ExpressionValue[]
				{
					Values [1],
					Values [2],
					Values [3],
				},
				DebugState);
				
				sum = remappedExpression.ProcessComparison(virtualMachine, localLiterals) ? values[5] : values[7];
			}
			
			if (sum == null)
			{
				object literal = virtualMachine.GetLiteral(keyword);
				if ((values.Length != 2) || (literal == null))
				{
					literal = values[1];
				}

				var operator_ = ArithmeticOperator.None;
				sum = literal;
				object nextVal;
				int i = 0;
				if (values.Length == 2)
				{
					if ((localLiterals != null) && localLiterals.ContainsKey(keyword))
					{
						literal = localLiterals[keyword];
					}
					else
					{
						literal = virtualMachine.GetLiteral(keyword);
					}
					
					if (literal != null)
					{
						sum = literal;
					}
					
					i = 0;
				}
				
				else
				{
					sum = values[1];
					i = 2;
				}

				for (; i < values.Length; i += 2)
				{
					operator_ = (ArithmeticOperator)values[i];
					nextVal = values[i + 1];
					sum = ArithmeticOperationHelper.Process(sum, operator_, nextVal, DebugState);
				}
			}

			if (localLiterals != null && localLiterals.ContainsKey(keyword))
			{
				localLiterals[keyword] = sum;
			}
			else
			{
				virtualMachine.SetLiteral(keyword, sum);
			}

			return sum;
		}
		
		/// <summary>
		/// Processes a set of comparison operations that contain at least one logical comparison.
		/// </summary>
		/// <param name="virtualMachine">The virtual machine this expression interacts with.</param>
		/// <param name="values">The values to be compared.</param>
		/// <returns>True if the comparison passes, otherwise false.</returns>
		private bool ProcessComplexComparison(VirtualMachine virtualMachine, object[] values)
		{
			int index = 0;
			while (index < values.Length)
			{
				if (values[index] is ArithmeticOperator)
				{
					var oper = (ArithmeticOperator)values[index];
					if ((oper == ArithmeticOperator.LogicalAnd) || (oper == ArithmeticOperator.LogicalOr))
					{
						break;
					}
				}
			
				++index;
			}
			
			object leftSide = null;
			ArithmeticOperator operatorType = ArithmeticOperator.None;
			object rightSide = null;
			int operatorIndex = index;
			
			if (index == 1)
			{
				leftSide = values[0];
				operatorIndex = index - 2;
			}
			
			else
			{
				leftSide = values[0];
				operatorType = (ArithmeticOperator)values[1];
				rightSide = values[2];
				operatorIndex = 1;
			}
			
			bool result = true;
			ArithmeticOperator lastOperator = ArithmeticOperator.None;
			
			while (true)
			{
				// Calculate the two sides
				bool comparisonResult;
				if (operatorType == ArithmeticOperator.None)
				{
					// Just a simple true/false check
					comparisonResult = ArithmeticOperationHelper.EvaluateBooleanValue(leftSide);
				}
				
				else
				{
					// Comparison of some sort
					comparisonResult = (bool)ArithmeticOperationHelper.Process(leftSide, operatorType, rightSide, DebugState);
				}
				
				// Calculate everything we've calculated thus far
				if (lastOperator == ArithmeticOperator.LogicalAnd)
				{
					result = !result ? false : comparisonResult;
				}

				else if (lastOperator == ArithmeticOperator.LogicalOr)
				{
					result = result ? true : comparisonResult;
				}
				
				else
				{
					result = comparisonResult;
				}
				
				// Make sure we have one or more comparisons pending before testing them
				operatorIndex += 2;
				if (!(operatorIndex < values.Length))
				{
					break;
				}
				
				// 'error' is probably the wrong word, reaching this means the expression was gibberish
				// in some form or another.
				bool error = false;
				while (true)
				{
					operatorType = (ArithmeticOperator)values[operatorIndex];
					if ((operatorType == ArithmeticOperator.LogicalAnd) || (operatorType == ArithmeticOperator.LogicalOr))
					{
						index = operatorIndex;
						lastOperator = operatorType;

						operatorIndex += 2;
						if (operatorIndex > values.Length)
						{
							error = true;
							break;
						}
						
						else if (operatorIndex == values.Length)
						{
							leftSide = values[operatorIndex - 1];
							operatorType = ArithmeticOperator.None;
							rightSide = null;
							break;
						}
					}
					
					else
					{
						leftSide = values[operatorIndex - 1];
						operatorType = (ArithmeticOperator)values[operatorIndex];
						rightSide = values[operatorIndex + 1];
						break;
					}
				}
				
				if (error)
				{
					break;
				}
			}
			
			return result;
		}

		/// <summary>
		/// Processes the current expression as a comparison.
		/// </summary>
		/// <param name="virtualMachine">The virtual machine this command interacts with.</param>
		/// <param name="localLiterals">The scope of literals to use when executing the expression.</param>
		/// <returns>
		/// True if the result of the conditional expression evaluates to true, otherwise false.
		/// </returns>
		private bool ProcessComparison(VirtualMachine virtualMachine, Dictionary<string, object> localLiterals)
		{
			object[] values = ExpressionValue.DefaultCast(virtualMachine, Values, localLiterals);

			// Special case for else, which doesn't have a condition but instead just evaluates to true
			if ((values.Length == 0) && (Keyword == "else"))
			{
				return true;
			}
			
			// 1 values to compare
			else if (values.Length == 1)
			{
				return ArithmeticOperationHelper.EvaluateBooleanValue(values [0]);
			}
			
			// 3 values to compare
			else if (values.Length == 3)
			{
				return (bool)ArithmeticOperationHelper.Process(values [0], (ArithmeticOperator)values [1], values [2], this.DebugState);
			}

			// 5 or more values to compare (multiple sets of comparisons [e.g. "while a < 10 && b >= a"])
			else if (values.Length >= 5)
			{
				return ProcessComplexComparison(virtualMachine, values);
			}
			
			// Unexpected expression...
			else
			{
				throw new Exception(string.Format("{0}Attempted to process an invalid comparison expression.", DebugState.IsBlank ? string.Empty : DebugState.ToString() + ": "));
			}
		}

		/// <summary>
		/// Processes the expression.
		/// </summary>
		/// <param name="virtualMachine">The virtual machine against which to evaluate certain commands/functions.</param>
		/// <param name="localLiterals">The scope of literals to use when executing the expression.</param>
		public object Process(VirtualMachine virtualMachine, Dictionary<string, object> localLiterals)
		{
			switch (ExpressionType)
			{
				case ExpressionType.None:
					{
						return null;
					}

				case ExpressionType.Set:
					{
						return ProcessLiteralOperation(virtualMachine, localLiterals);
					}

				case ExpressionType.Command:
					{
						virtualMachine.CallMethod(Keyword, Values, this.DebugState, localLiterals);
						return 0;
					}
				
				case ExpressionType.Conditional:
				case ExpressionType.Loop:
				case ExpressionType.Yield:
					{
						if ((Values == null) || (Values.Length == 0))
						{
							return true;
						}
						
						else
						{
							return ProcessComparison(virtualMachine, localLiterals);
						}
					}
			}

			throw new NotImplementedException();
		}

		public override string ToString()
		{
			if (ExpressionType == ExpressionType.None)
			{
				return string.Empty;
			}

			return string.Format("[{0}] {1} ({2})", ExpressionType, Keyword, string.Join(", ", (object[])Values));
		}
		
		public static Expression Parse(string chunkName, LineInformation lineInformation)
		{
			return ParseExpression(chunkName, lineInformation.LineNumber, lineInformation.LineType, lineInformation.Text);
		}
		
		/// <summary>
		/// Parses the given line and creates the corresponding expression.
		/// </summary>
		public static Expression ParseExpression(string chunkName, int lineNumber, LineType lineType, string line)
		{
			// Create our debug state object for this expression
			DebugState debugState = new DebugState(chunkName, lineNumber, line);
			
			// Trim the expression.
			// Blank? Return an empty (None) expression.
			line = line.Trim();
			if (string.IsNullOrWhiteSpace(line))
			{
				return new Expression(debugState);
			}

			// Find the index of the first space and break the keyword off from the
			// rest of the expression we are parsing
			int firstSpaceIndex = line.IndexOf(' ');
			string keyword = line;
			if (firstSpaceIndex != -1)
			{
				keyword = line.Substring(0, firstSpaceIndex);
			}

			// The rest of the line after the keyword; empty when the keyword stands alone
			string arguments = (keyword.Length == line.Length) ? string.Empty : line.Substring(keyword.Length + 1);
			
			// Alias
			if (keyword[0] == '@')
			{
				return new Expression(ExpressionType.Set, keyword.Substring(1), ExpressionValue.Parse(arguments), debugState);
			}

			// Method call
			else if (keyword[0] == '#')
			{
				return new Expression(ExpressionType.Call, keyword.Substring(1), ExpressionValue.Parse(arguments), debugState);
			}

			// If expression is a label
			else if (keyword.Last() == ':')
			{
				// Extract the label name and set values accordingly
				return new Expression(ExpressionType.Label, keyword.Substring(0, keyword.Length - 1), ExpressionValue.EmptyArray, debugState);
			}
			
			// If declaring a function
			else if (keyword == "function")
			{
				int nextSpaceIndex = line.IndexOf(' ', firstSpaceIndex + 1);
				string name = line.Substring(firstSpaceIndex + 1, nextSpaceIndex - firstSpaceIndex - 1);
				List<ExpressionValue> argumentNames = new List<ExpressionValue>(ExpressionValue.Parse(line.Substring(nextSpaceIndex + 1)));
				argumentNames.Insert(0, new ExpressionValue(DataType.String, name));
				
				return new Expression(ExpressionType.Function, keyword, argumentNames.ToArray(), debugState);
			}

			// If expression is a return statement
			else if (keyword == "return")
			{
				if (keyword.Length == line.Length)
				{
					return new Expression(ExpressionType.Return, keyword, ExpressionValue.EmptyArray, debugState);
				}

				return new Expression(ExpressionType.Return, keyword, ExpressionValue.Parse(line.Substring(keyword.Length + 1)), debugState);
			}

			// If expression is a conditional
			else if ((keyword == "if") || (keyword == "elseif"))
			{
				// Legal if or elseif statement, set Values and initialize keyword
				return new Expression(ExpressionType.Conditional, keyword, ExpressionValue.Parse(arguments), debugState);
			}

			// If expression is the 'else' statement
			else if (keyword == "else")
			{
				return new Expression(ExpressionType.Conditional, keyword, null, debugState);
			}
			
			// If expression is a loop
			else if (keyword == "while")
			{
				return new Expression(ExpressionType.Loop, keyword, ExpressionValue.Parse(arguments), debugState);
			}
			
			// If expression is a yield
			else if (keyword == "yield")
			{
				if (keyword.Length == line.Length)
				{
					return new Expression(ExpressionType.Yield, keyword, ExpressionValue.EmptyArray, debugState);
				}
				
				else
				{
					return new Expression(ExpressionType.Yield, keyword, ExpressionValue.Parse(line.Substring(keyword.Length + 1)), debugState);
				}
			}
			
			// If expression is an unconditional jump
			else if (keyword == "goto")
			{
				return new Expression(ExpressionType.Jump, keyword, ExpressionValue.Parse(arguments), debugState);
			}

			// Parameterless method call
			else if (keyword.Length == line.Length)
			{
				return new Expression(ExpressionType.Command, keyword, null, new DebugState(chunkName, lineNumber, line));
			}

			// Method call with parameters
			else
			{
				return new Expression(ExpressionType.Command, keyword, ExpressionValue.Parse(line.Substring(keyword.Length + 1)), debugState);
			}
		}
	}
}
