/*
 * Compass directions: None is zero, followed by the four cardinal and then the four diagonal
 * directions.
 */
namespace SolnoLix.Core.Math
{
	public enum Direction
	{
		None = 0,
		West, North, East, South,
		NorthWest, NorthEast, SouthEast, SouthWest
	}
}
