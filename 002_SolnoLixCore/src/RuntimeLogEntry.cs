using System;
using SolnoLix.Core.Pattern;

namespace SolnoLix.Core
{
	/// <summary>
	/// Represents a single entry of the runtime log.
	/// </summary>
	public sealed class RuntimeLogEntry : EventArgs
	{
		/// <summary>
		/// One id sequence is shared by every entry and starts at 1. Reading and advancing it are
		/// separate steps, so concurrent construction must not overlap.
		/// </summary>
		static LongIdentityManager idManager = new LongIdentityManager();

		#region Properties
        
		/// <summary>
		/// Gets or sets the entry id.
		/// </summary>
		/// 
		/// <value>The entry id.</value>
		public Int64 EntryId { get; private set; }

		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// 
		/// <value>The type.</value>
		public RuntimeLogEntryType Type { get; private set; }

		/// <summary>
		/// Gets or sets the message.
		/// </summary>
		/// 
		/// <value>The message.</value>
		public String Message { get; private set; }
		
		/// <summary>
		/// Gets or sets the date time logged.
		/// </summary>
		/// 
		/// <value>The date time logged.</value>
		public DateTime DateTimeLogged { get; private set; }		

		/// <summary>
		/// Gets or sets an optional user-supplied tag.
		/// </summary>
		/// 
		/// <value>The tag.</value>
		public String Tag { get; private set; }

		#endregion // Properties

		/// <summary>
		/// Initializes a new instance of the <see cref="RuntimeLogEntry"/> class.
		/// </summary>
		public RuntimeLogEntry(RuntimeLogEntryType type, String message, DateTime dateTimeLogged, String tag)
			: this(idManager.GetNewId(), type, message, dateTimeLogged, tag)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="RuntimeLogEntry"/> class.
		/// </summary>
		/// <param name="entryId">The entry id.</param>
		/// <param name="type">The type.</param>
		/// <param name="message">The message.</param>
		/// <param name="dateTimeLogged">The date time logged.</param>
		/// <param name="tag">The tag.</param>
		public RuntimeLogEntry(Int64 entryId, RuntimeLogEntryType type, String message, DateTime dateTimeLogged, String tag)
		{
			EntryId = entryId;
			Type = type;
			Message = message;
			DateTimeLogged = dateTimeLogged;
			Tag = tag;

			// This keeps the shared sequence ahead of any explicitly supplied id. After an entry
			// is built with id 41, the next generated id is at least 42. NextId is only ever
			// raised, never lowered.
			idManager.NextId = System.Math.Max(idManager.NextId, entryId + 1);
		}
	}
}
