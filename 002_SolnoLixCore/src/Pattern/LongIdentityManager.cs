namespace SolnoLix.Core.Pattern
{
	/// <summary>
	/// Manages unique identity generation for long-type identities.
	/// </summary>
	public sealed class LongIdentityManager : IdentityManagerBase<long>
	{
		/// <summary>
		/// Gets or sets the increment.
		/// </summary>
		/// <value>The increment.</value>
		public long Increment { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="LongIdentityManager"/> class.
		/// </summary>
		/// 
		/// <param name="nextId">The next id that is to be used to generate unique identities.</param>
		/// <param name="increment">The increment.</param>
		public LongIdentityManager(long nextId = 1L, long increment = 1L)
		{
			this.NextId = nextId;
			this.Increment = increment;
		}

		/// <summary>
		/// Gets a new, unique id to be used by <see cref="EntityBase"/> or any other class that implements
		/// <see cref="IIdentifiable"/>.
		/// </summary>
		/// 
		/// <returns>A new, unique long-type value.</returns>
		public override long GetNewId()
		{
			// The current value is returned before advancing. With nextId 100 and increment 10 the
			// ids are 100, 110, 120. Reading and advancing are separate steps, so calls must not
			// overlap.
			long newId = NextId;
			NextId += Increment;
			return newId;
		}
	}
}
