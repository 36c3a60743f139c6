/*
 * Declares a post-game screen class with no fields and an empty constructor.
 */
namespace CydeNo.Screens
{
	public sealed class PostGameScreen
	{
		public PostGameScreen()
		{
		}
	}
}
