namespace SolnoLix.Core.Pattern
{
	/// <summary>
	/// Manages integer-based unique identity generation.
	/// </summary>
	public sealed class IntIdentityManager : IdentityManagerBase<int>
	{
		/// <summary>
		/// Gets or sets the increment.
		/// </summary>
		/// 
		/// <value>The increment.</value>
		public int Increment { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="IntIdentityManager"/> class.
		/// </summary>
		/// 
		/// <param name="nextId">The next id that is to be used to generate unique identities.</param>
		/// <param name="increment">The increment.</param>
		public IntIdentityManager(int nextId=1, int increment=1)
		{
			this.NextId = nextId;
			this.Increment = increment;
		}

		/// <summary>
		/// Gets a new, unique id to be used by <see cref="EntityBase"/> or any other class that implements
		/// <see cref="IIdentifiable"/>.
		/// </summary>
		/// 
		/// <returns>A new, unique integer value.</returns>
		public override int GetNewId()
		{
			// The current value is returned before advancing. With nextId 1 and increment 1 the
			// ids are 1, 2, 3. An increment of 0 repeats the same id, and a negative one counts
			// down.
			int newId = NextId;
			NextId += Increment;
			return newId;
		}
	}
}
