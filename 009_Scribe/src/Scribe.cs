using System;

namespace Scribe
{
    /// <summary>
    /// Valid operators for an EXPRESSION
    /// </summary>
    public enum ArithmeticOperator
    {
        None,
        Assign,
        Add, AddAssign,
        Subtract, SubtractAssign,
        Multiply, MultiplyAssign,
        Divide, DivideAssign,
        Modulus, ModulusAssign,
        Raise, RaiseAssign,
        LessThan, LessThanEqual,
        Equal, NotEqual,
        GreaterThan, GreaterThanEqual,
        LogicalAnd, LogicalOr
    }

    /// <summary>
    /// True type of an ARGUMENT in a script
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// BIO writes these values as Int32 tags, so Null=2, Boolean=3, Number=4 and String=5.
        /// Inserting or reordering members breaks files already written.
        /// </summary>
        None,
        Operator,   // Also an ARGUMENT, can be both
        Null,
        Boolean,
        Number,
        String,
        Literal     // LHS of assignment ONLY!
    }

    /// <summary>
    /// True type of an EXPRESSION (single line)
    /// </summary>
    public enum ExpressionType
    {
        None,
        Command,
        Set,
        Conditional,
        Loop,
        Yield,
        Label,
        Jump,
        Function,
        Call,
        Return,
        Link
    }

    public delegate ExpressionTree
        ImportFunction(string file);

    public delegate void
        PrintFunction(params object[] args);

    /// <summary>
    /// A single line of a script, e.g. a Comment, Empty or Expression
    /// </summary>
    public enum LineType
    {
        Unknown,
        Empty,
        Comment,
        Expression
    }
}
