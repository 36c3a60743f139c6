namespace Yggdrasil.Mechanics.Growth {
	/// <summary>
	/// A growth handler that is used to calculate growth amounts.
	/// </summary>
	public interface IGrowthHandler {
		/// <summary>
		/// Called when a growth amount is requested.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="data">The data.</param>
		int CalculateGrowth(object key, object data);
	}
}
