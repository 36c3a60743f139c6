using System;
using System.Runtime.Serialization;
namespace Scribe
{
    /// <summary>
    /// The exception that is thrown when an unsupported arithmetic operator is used.
    /// </summary>
    [Serializable]
    public sealed class InvalidArithmeticOperatorException : Exception
    {
        /// <summary>
        /// Gets the arithmetic operator that was unsupported.
        /// </summary>
        public ArithmeticOperator Operator { get; private set; }

        /// <summary>
        /// Gets the name of the data type this error occurred with. Empty if the error was not type-specific.
        /// </summary>
        public string DataType { get; private set; }

        /// <summary>
        /// The operator text goes through ArithmeticOperationHelper.Parse with the same debug state
        /// before this exception's message is built.
        /// </summary>
        public InvalidArithmeticOperatorException(string arithmeticOperator, DebugState debugState)
            : this(ArithmeticOperationHelper.Parse(arithmeticOperator, debugState), debugState)
        {
        }

        public InvalidArithmeticOperatorException(ArithmeticOperator arithmeticOperator, DebugState debugState)
            : base(debugState.DebugMessage("{0} is not a supported arithmetic operator.", arithmeticOperator))
        {
            this.Operator = arithmeticOperator;
            // An empty DataType marks an error that is not type-specific.
            this.DataType = string.Empty;
        }

        public InvalidArithmeticOperatorException(ArithmeticOperator arithmeticOperator, string dataType, DebugState debugState)
            : base(debugState.DebugMessage("{0} is not a supported arithmetic operator for {1}.", arithmeticOperator, dataType))
        {
            this.Operator = arithmeticOperator;
            this.DataType = dataType;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key names are what a deserializer must read back.
            info.AddValue("Operator", this.Operator);
            info.AddValue("DataType", this.DataType);
            base.GetObjectData(info, context);
        }
    }
}
