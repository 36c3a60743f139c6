/*
 * Horizontal or vertical, with Horizontal as the zero default.
 */
namespace SolnoLix.Core.Math
{
	public enum Orientation
	{
		Horizontal = 0, Vertical
	}
}
