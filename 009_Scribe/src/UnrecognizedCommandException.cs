using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Scribe
{
#if !PocketEdition	
	[Serializable]
#endif
	public sealed class UnrecognizedCommandException : Exception
	{
		#region Public Properties

		/// <summary>
		/// Gets the name of the command that was unrecognized.
		/// </summary>
		/// <returns>The name of the command that was unrecognized.</returns>
		public string CommandName { get; private set; }

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a new UnrecognizedCommandException and populates the message to use the specified command name string.
		/// </summary>
		/// <param name="commandName">The name of the command.</param>
		public UnrecognizedCommandException(string commandName, DebugState debugState)
			: this(commandName, debugState, null)
		{
		}

		/// <summary>
		/// Constructs a new UnrecognizedCommandException and populates the message to use the specified command name string.
		/// </summary>
		/// <param name="commandName">The name of the command.</param>
		/// <param name="innerException">The inner exception to use in case the UnrecognizedCommandException is wrapping a more detailed exception.</param>
		public UnrecognizedCommandException(string commandName, DebugState debugState, Exception innerException)
			: base(debugState.DebugMessage("The command {0} is not recognized.", commandName), innerException)
		{
			CommandName = commandName;
		}

#if !PocketEdition
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("CommandName", CommandName);
			base.GetObjectData(info, context);
		}
#endif

		#endregion
	}
}
