using System;
using System.Linq;
using System.Text;

namespace Scribe {
	/// <summary>
	/// Provides helper methods to work with ArithmeticOperator instances
	/// </summary>
	public static class ArithmeticOperationHelper {
		/// <summary>
		/// Attempts to parse the given operator (as a string) into a
		/// <see cref="ArithmeticOperator"/>.
		/// </summary>
		/// <param name="value">The string value to parse.</param>
		/// <param name="output">The parsed operator if successful, otherwise ArithmeticOperator.None.</param>
		/// <returns>True if parsing was successful, otherwise false.</returns>
		public static bool TryParse(string value, out ArithmeticOperator output) {
			// Matching is exact and case-sensitive with no trimming, so " +" fails. A null value
			// matches no case and also yields None and false. "<>" is accepted as an alias for
			// "!=".
			switch(value) {
				case "=": output = ArithmeticOperator.Assign; return true;
				case "+": output = ArithmeticOperator.Add; return true;
				case "+=": output = ArithmeticOperator.AddAssign; return true;
				case "-": output = ArithmeticOperator.Subtract; return true;
				case "-=": output = ArithmeticOperator.SubtractAssign; return true;
				case "*": output = ArithmeticOperator.Multiply; return true;
				case "*=": output = ArithmeticOperator.MultiplyAssign; return true;
				case "/": output = ArithmeticOperator.Divide; return true;
				case "/=": output = ArithmeticOperator.DivideAssign; return true;
				case "%": output = ArithmeticOperator.Modulus; return true;
				case "%=": output = ArithmeticOperator.ModulusAssign; return true;
				case "^": output = ArithmeticOperator.Raise; return true;
				case "^=": output = ArithmeticOperator.RaiseAssign; return true;
				case "<": output = ArithmeticOperator.LessThan; return true;
				case "<=": output = ArithmeticOperator.LessThanEqual; return true;
				case "==": output = ArithmeticOperator.Equal; return true;
				case "!=": case "<>": output = ArithmeticOperator.NotEqual; return true;
				case ">": output = ArithmeticOperator.GreaterThan; return true;
				case ">=": output = ArithmeticOperator.GreaterThanEqual; return true;
				case "&&": output = ArithmeticOperator.LogicalAnd; return true;
				case "||": output = ArithmeticOperator.LogicalOr; return true;
			}

			// output is set on the failing path too, so callers can always read it.
			output = ArithmeticOperator.None;
			return false;
		}

		/// <summary>
		/// Parses the given operator (as a string) into a <see cref="ArithmeticOperator"/>.
		/// </summary>
		/// <param name="value">The string value to parse.</param>
		/// <param name="debugState"><see cref="DebugState"/> The debug state to use if an exception must be thrown.</param>
		/// <returns>The parsed operator.</returns>
		public static ArithmeticOperator Parse(string value, DebugState debugState) {
			ArithmeticOperator op = ArithmeticOperator.None;

			if(!TryParse(value, out op))
				throw new InvalidArithmeticOperatorException(value, debugState);

			return op;
		}

		/// <summary>
		/// Evaluates the given value into a boolean based on its underlying value.
		/// </summary>
		/// <param name="value">The value to evaluate.</param>
		/// <returns>True or false based on the given value.</returns>
		public static bool EvaluateBooleanValue(object value) {
			// Only bool and float are inspected by value. Any other non-null object, including an
			// int 0 or an empty string, counts as true, and a NaN float counts as true because NaN
			// != 0.
			if(value is bool)
				return (bool)value;
			else if(value is float)
				return ((float)value) != 0;
			else
				return (value != null);
		}
		/// <summary>
		/// Processes a logical operation (&lt; &gt; &lt;= &gt;= == != &amp;&amp; ||) on the supplied lhs and rhs values.
		/// </summary>
		/// <param name="lhs">The left hand side to evaluate.</param>
		/// <param name="op">The logical operator to use.</param>
		/// <param name="rhs">The right hand side to evaluate.</param>
		/// <param name="debugState"><see cref="DebugState"/> The debug state to use if an exception must be thrown.</param>
		/// <returns>True if the conditional succeeded, otherwise false.</returns>
		private static bool ProcessComparison(object lhs, ArithmeticOperator op, object rhs, DebugState debugState) {
			// Equal, NotEqual, && and || accept nulls, but the four ordering operators do not. &&
			// and || receive both operands already evaluated, so only the truthiness test of rhs
			// is skipped.
			bool result = false;

			// Handle the equality here as it is defined on System.Object itself.
			if(op == ArithmeticOperator.Equal) {
				// If lhs is null (which is allowed) then we just need to check to see if rhs is also null.
				if(lhs == null)
					result = (rhs == null);
				// If rhs is null (which is allowed) and we got to this point we know that lhs is not null thus
				// we can return false immediatley.
				else if(rhs == null)
					result = false;
				else {
					// lhs, rhs, and op are all defined, so make sure they are the same type (so we can check equality using a rhs value.)
					if(lhs.GetType().TypeHandle.Value != rhs.GetType().TypeHandle.Value)
						lhs = TypeConverter.Convert(rhs.GetType(), lhs);

					// Finally we can do the equals comparison!
					result = lhs.Equals(rhs);
				}
			}
			// Otherwise NotEqual!
			else if(op == ArithmeticOperator.NotEqual) {
				// This mirrors Equal: null on exactly one side is unequal, and null on both sides
				// is equal.
				if(lhs == null)
					result = (rhs != null);
				else if(rhs == null)
					result = true;
				else {
					// As with Equal, conversion always goes toward the rhs type, so a == b and b
					// == a can differ when converting the lhs changes its value.
					if(lhs.GetType().TypeHandle.Value != rhs.GetType().TypeHandle.Value)
						lhs = TypeConverter.Convert(rhs.GetType(), lhs);

					result = !lhs.Equals(rhs);
				}
			}
			// Handle logical AND here since it also defined on System.Object itself.
			else if(op == ArithmeticOperator.LogicalAnd)
				result = EvaluateBooleanValue(lhs) && EvaluateBooleanValue(rhs);
			// Logical OR too!
			else if(op == ArithmeticOperator.LogicalOr)
				result = EvaluateBooleanValue(lhs) || EvaluateBooleanValue(rhs);
			else {
				// We need to make sure the types are equal also. Convert the lhs to the rhs type
				// before comparing.
				IComparable comparable = null;

				// Ordering comparisons need both sides non-null, since GetType is called on each.
				// Only lhs is converted, and CompareTo then receives rhs unchanged, which by then
				// shares the converted lhs type.
				if(lhs.GetType().TypeHandle.Value != rhs.GetType().TypeHandle.Value) {
					object newLhs = TypeConverter.Convert(rhs.GetType(), lhs);
					comparable = newLhs as IComparable;
				} else
					comparable = lhs as IComparable;

				// The check applies to the converted value, so lhs only has to be IComparable once
				// it has the rhs type.
				if(comparable == null)
					throw new Exception(debugState.DebugMessage("{0} is only supported if both objects derive from IComparable.", op));

				// This will be negative if comparable is less than rhs, 0 if they are equal,
				// or positive if comparable is greater than rhs.
				int comparison = comparable.CompareTo(rhs);

				switch(op) {
					case ArithmeticOperator.LessThan: result = comparison < 0; break;
					case ArithmeticOperator.LessThanEqual: result = comparison <= 0; break;
					case ArithmeticOperator.GreaterThan: result = comparison > 0; break;
					case ArithmeticOperator.GreaterThanEqual: result = comparison >= 0; break;
					default: throw new InvalidArithmeticOperatorException(op, debugState);
				}
			}

			return result;
		}
		/// <summary>
		/// Strings only support + and +=, and every other operator throws.
		/// </summary>
		private static string ProcessBasicStringOperations(string lhs, ArithmeticOperator op, string rhs, DebugState debugState) {
			// Handle addition. Do not support subtraction, multiplication, division, or modulus as they don't make any sense.
			if(op == ArithmeticOperator.Add || op == ArithmeticOperator.AddAssign)
				return lhs + rhs;
			else
				throw new InvalidArithmeticOperatorException(op, "strings", debugState);
		}
		/// <summary>
		/// Float arithmetic never throws: 1/0 gives infinity and 0/0 gives NaN. Modulus keeps the
		/// sign of lhs, so -7 % 3 is -1. Raise goes through Math.Pow in double and narrows the
		/// result, so 2^10 gives 1024. The Assign forms return the same value as their plain forms,
		/// and storing it is left to the caller.
		/// </summary>
		private static float ProcessBasicNumberOperations(float lhs, ArithmeticOperator op, float rhs, DebugState debugState) {
			// Handle addition.
			if(op == ArithmeticOperator.Add || op == ArithmeticOperator.AddAssign)
				return lhs + rhs;
			// Handle subtraction.
			else if(op == ArithmeticOperator.Subtract || op == ArithmeticOperator.SubtractAssign)
				return lhs - rhs;
			// Handle multiplication.
			else if(op == ArithmeticOperator.Multiply || op == ArithmeticOperator.MultiplyAssign)
				return lhs * rhs;
			// Handle division.
			else if(op == ArithmeticOperator.Divide || op == ArithmeticOperator.DivideAssign)
				return lhs / rhs;
			// Handle modulus.
			else if(op == ArithmeticOperator.Modulus || op == ArithmeticOperator.ModulusAssign)
				return lhs % rhs;
			// Handle raise operations (i.e. x^y).
			else if(op == ArithmeticOperator.Raise || op == ArithmeticOperator.RaiseAssign)
				return (float)Math.Pow(lhs, rhs);
			else
				throw new InvalidArithmeticOperatorException(op, "numbers", debugState);
		}

		/// <summary>
		/// Processes a basic operation (+ - * / % with a possible assignment (i.e += etc) the supplied LHS and RHS values.
		/// </summary>
		/// <param name="lhs">The left hand side of the expression.</param>
		/// <param name="op">The type of operation to use when processing the values.</param>
		/// <param name="rhs">The right hand side of the expression.</param>
		/// <param name="debugState"><see cref="DebugState"/> The debug state to use if an exception must be thrown.</param>
		/// <returns>The result of the expression.</returns>
		public static object Process(object lhs, ArithmeticOperator op, object rhs, DebugState debugState) {
			// Handle obvious assignments.
			if(op == ArithmeticOperator.Assign)
				return rhs;

			// Handle logical conditionals...they act as normal operations but have a different
			// return type.
			if(op == ArithmeticOperator.Equal ||
				op == ArithmeticOperator.NotEqual ||
				op == ArithmeticOperator.LessThan ||
				op == ArithmeticOperator.LessThanEqual ||
				op == ArithmeticOperator.GreaterThan ||
				op == ArithmeticOperator.GreaterThanEqual ||
				op == ArithmeticOperator.LogicalAnd ||
				op == ArithmeticOperator.LogicalOr)
				return ProcessComparison(lhs, op, rhs, debugState);

			// Int32 and double operands are narrowed to float, so integers above 2^24 lose
			// precision: 16777217 becomes 16777216. Other numeric types, such as long, are not
			// recognised here.
			Nullable<float> lhsNum = null;
			Nullable<float> rhsNum = null;
			string lhsStr = null;
			string rhsStr = null;

			// See if either side is a number or a string.
			if(lhs is float) lhsNum = (float)lhs;
			else if(lhs is Int32) lhsNum = (Single)(Int32)lhs;
			else if(lhs is double) lhsNum = (Single)(double)lhs;
			else if(lhs is string) lhsStr = (string)lhs;

			if(rhs is float) rhsNum = (float)rhs;
			else if(rhs is Int32) rhsNum = (Single)(Int32)rhs;
			else if(rhs is double) rhsNum = (Single)(double)rhs;
			else if(rhs is string) rhsStr = (string)rhs;

			// The lhs decides the kind of operation: a number lhs converts rhs to float, and a
			// string lhs converts rhs to string. Swapping the operands can therefore switch
			// between arithmetic and concatenation.
			if(lhsNum != null) {
				if(rhsNum == null)
					rhsNum = (float)TypeConverter.Convert(typeof(float), rhs);

				if(rhsNum != null)
					return ProcessBasicNumberOperations(lhsNum.Value, op, rhsNum.Value, debugState);
			} else if(lhsStr != null) {
				if(rhsStr == null)
					rhsStr = (string)TypeConverter.Convert(typeof(string), rhs);

				if(rhsStr != null)
					return ProcessBasicStringOperations(lhsStr, op, rhsStr, debugState);
			}

			// This is reached when lhs is neither a number nor a string, or when a string lhs
			// meets an rhs that converts to null. Building the message calls GetType on both
			// sides.
			throw new Exception(debugState.DebugMessage("To process the operation the supplied values must be of the same type (lhs is {0} and rhs is {1}.)", lhs.GetType().Name, rhs.GetType().Name));
		}
		/// <summary>
		/// Processes a basic operation (+ - * / % with a possible assignment (i.e += etc) the supplied LHS and RHS values.
		/// </summary>
		/// <param name="lhs">The left hand side of the expression.</param>
		/// <param name="op">The type of operation to use when processing the values.</param>
		/// <param name="rhs">The right hand side of the expression.</param>
		/// <param name="debugState"><see cref="DebugState"/> The debug state to use if an exception must be thrown.</param>
		/// <returns>The result of the expression.</returns>
		public static object Process(object lhs, string op, object rhs, DebugState debugState) {
			// An unknown operator string throws here before either value is examined.
			return Process(lhs, Parse(op, debugState), rhs, debugState);
		}
	}
}
