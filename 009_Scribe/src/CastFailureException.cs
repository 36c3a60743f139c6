using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Scribe
{
	/// <summary>
	/// Represents a failure in Scribe to cast a variable from one type to another.
	/// </summary>
#if !PocketEdition
	[Serializable]
#endif
	public sealed class CastFailureException : Exception
	{
		#region Public Properties		

		/// <summary>
		/// Gets the value that failed to cast.
		/// Used for debugging purposes.
		/// </summary>
		/// <remarks>If the value is null, the message shows it as <null>.</remarks>
		public object Value { get; private set; }

		/// <summary>
		/// Gets the target type that the value could not be casted to.
		/// Used for debugging purposes.
		/// </summary>
		/// <remarks>This would be what you expected the cast to output.</remarks>
		public DataType TargetType { get; private set; }

		#endregion

		#region Constructors		

		/// <summary>
		/// Constructs a new CastFailureException.
		/// </summary>
		public CastFailureException(DataType targetType, object value)
			: this(targetType, value, null)
		{
		}

		/// <summary>
		/// Constructs a new CastFailureException and initializes all of its members.
		/// </summary>
		public CastFailureException(DataType targetType, object value, Exception innerException)
			: base(string.Format("Failed to cast the value '{0}' to the type {1}.", value == null ? "<null>" : value, targetType), innerException)
		{
			Value = value;
			TargetType = targetType;
		}

		#endregion

#if !PocketEdition
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Value", Value);
			info.AddValue("TargetType", TargetType);
			base.GetObjectData(info, context);
		}
#endif
	}
}
