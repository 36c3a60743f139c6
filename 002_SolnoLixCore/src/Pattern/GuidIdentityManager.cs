using System;

namespace SolnoLix.Core.Pattern
{
	/// <summary>
	/// Manages unique identity generation for Global Unique Identifiers (GUIDs).
	/// </summary>
	public sealed class GuidIdentityManager : IdentityManagerBase<Guid>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GuidIdentityManager"/> class.
		/// </summary>
		public GuidIdentityManager()
		{
			// An id is generated in advance so that NextId always shows the value the next
			// GetNewId call returns.
			NextId = Guid.NewGuid();
		}

		/// <summary>
		/// Gets a new, unique id to be used by <see cref="EntityBase"/> or any other class that implements
		/// <see cref="IIdentifiable"/>.
		/// </summary>
		/// 
		/// <returns>A new, unique GUID value.</returns>
		public override Guid GetNewId()
		{
			// The prepared id is handed out and immediately replaced, keeping NextId one step
			// ahead.
			var newId = NextId;
			NextId = Guid.NewGuid();
			return newId;
		}
	}
}
