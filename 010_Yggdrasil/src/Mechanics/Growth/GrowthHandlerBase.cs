namespace Yggdrasil.Mechanics.Growth
{
    /// <summary>
    /// A simple abstract class for generic <see cref="IGrowthHandler"/> implementations.
    /// </summary>
    /// <typeparam name="TKey">The type of the item's key.</typeparam>
    /// <typeparam name="TData">The type of the data.</typeparam>
    public abstract class GrowthHandlerBase<TKey, TData> : IGrowthHandler
    {
        /// <summary>
        /// Returns a growth value for the given item.
        /// </summary>
        /// <param name="key">The item's key.</param>
        /// <param name="data">Any data which may be needed to caluclate the growth of the item.</param>
        /// <returns>A growth value for the given item.</returns>
        public abstract  int CalculateGrowth(TKey key, TData data);

        /// <summary>
        /// Returns a growth value for the given item.
        /// </summary>
        /// <param name="key">The item's key.</param>
        /// <param name="data">Any data which may be needed to caluclate the growth of the item.</param>
        /// <returns>
        /// A growth value for the given item.
        /// </returns>
        int IGrowthHandler.CalculateGrowth(object key, object data)
        {
            // Both casts are unchecked against the runtime types. A key or data of the wrong type
            // throws InvalidCastException, and a null where TKey or TData is a non-nullable value
            // type also throws.
            return CalculateGrowth((TKey)key, (TData)data);
        }
    }
}
