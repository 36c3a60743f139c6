using System.Text;

namespace Scribe
{
	public sealed class ExpressionTreeNode
	{
		#region Public Properties

		/// <summary>
		/// Gets or sets the unique ID for identifying this tree node.
		/// </summary>
		/// <returns>The unique ID of this node.</returns>
		public long Id { get; set; }

		/// <summary>
		/// Gets or sets the expression for this tree node.
		/// </summary>
		/// <returns>The expression for this node.</returns>
		public Expression Expression { get; set; }

		/// <summary>
		/// Gets or sets the parent of this node.
		/// </summary>
		/// <returns>The parent for this node.</returns>
		public ExpressionTree Parent { get; set; }

		/// <summary>
		/// Gets or sets the array of children of this node.
		/// </summary>
		/// <returns>The array of children of this node.</returns>
		public ExpressionTreeNode[] Children { get; set; }
		
		#endregion

		#region Public Methods

		/// <summary>
		/// Produces Id, a colon, the expression, then the child count in braces, so Id 3 with two
		/// children ends in "{2}". A null Children leaves the braces empty rather than showing
		/// "{0}".
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(Id);
			builder.Append(": ");
			builder.Append(Expression);
			builder.Append('{');
			
			if (Children != null)
				builder.Append(Children.Length);
			
			builder.Append('}');
			
			return builder.ToString();
		}
		#endregion
	}
}
