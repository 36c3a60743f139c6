using System;
using System.Runtime.Serialization;
namespace Scribe
{
    /// <summary>
    /// The exception that is thrown when attempting to use explicit casting to switch between the LinearScript data types.
    /// </summary>
    [Serializable]
    public sealed class ExplicitCastException : Exception
    {
        /// <summary>
        /// Gets the initial data type involved with this error.
        /// </summary>
        public DataType SourceType { get; private set; }

        /// <summary>
        /// Gets the target data type involved with this error.
        /// </summary>
        public DataType TargetType { get; private set; }

        /// <summary>
        /// Gets the string representing the data in this exception.
        /// </summary>
        public string DataString { get; private set; }

        /// <summary>
        /// Chains with a null inner exception.
        /// </summary>
        public ExplicitCastException(DataType sourceType, DataType targetType, string dataString)
            : this(sourceType, targetType, dataString, null) { }

        /// <summary>
        /// The message shows "&lt;null&gt;" for null or whitespace data, but DataString keeps the
        /// value as passed.
        /// </summary>
        public ExplicitCastException(DataType sourceType, DataType targetType, string dataString, Exception innerException)
            : base(string.Format("Cannot use explicit casting to change the internal type of '{2}' from {0} to {1}; use Cast method.",
                  sourceType, targetType, string.IsNullOrWhiteSpace(dataString) ? "<null>" : dataString), innerException)
        {
            this.SourceType = sourceType;
            this.TargetType = targetType;
            this.DataString = dataString;
        }

        /// <summary>
        /// Serializes this exception.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key names are what a deserializer must read back. The base call then adds the
            // standard Exception fields.
            info.AddValue("SourceType", this.SourceType);
            info.AddValue("TargetType", this.TargetType);
            info.AddValue("DataString", this.DataString);
            base.GetObjectData(info, context);
        }
    }
}
