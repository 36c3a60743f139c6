/*
 * Holds a recipe's id, name and category, with the items it requires and the items it results in,
 * each as an array of ItemRequirement.
 */
namespace CydeNo.Core
{
	public sealed class Recipe
	{
		#region Properties

		public string Id { get; set; }

		public string Name { get; set; }

		public string Category { get; set; }

		public ItemRequirement[] ItemsRequired { get; set; }

		public ItemRequirement[] Results { get; set; }
		#endregion
	}
}
