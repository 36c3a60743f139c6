namespace SolnoLix.Core.Pattern
{
	/// <summary>
	/// Provides a base implementation for objects that manage identity generation.
	/// </summary>
	public abstract class IdentityManagerBase<TIdentity>
	{
		/// <summary>
		/// Gets or sets the next id.
		/// </summary>
		/// 
		/// <value>The next id.</value>
		public TIdentity NextId { get; set; }

		/// <summary>
		/// Gets a new, unique id to be used by <see cref="EntityBase"/> or any other class that implements
		/// <see cref="IIdentifiable"/>.
		/// </summary>
		/// 
		/// <returns>A new, unique identity value.</returns>
		public abstract TIdentity GetNewId();

		/// <summary>
		/// Initializes a new instance of the <see cref="IdentityManagerBase{TIdentity}"/> class.
		/// </summary>
		protected IdentityManagerBase()
		{
			// This is only a starting value; derived constructors overwrite it with their own
			// first id.
			this.NextId = default(TIdentity);
		}
	}
}
