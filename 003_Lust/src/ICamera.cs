/*
 * Contract for a camera that has a position, optional bounds and a destination it moves toward on
 * each Update.
 */
using Microsoft.Xna.Framework;

namespace Lust
{
	public interface ICamera
	{
		Vector3 Position { get; set; }
		float X { get; set; }
		float Y { get; set; }
		float Z { get; set; }
		Vector3? MinBounds { get; set; }
		Vector3? MaxBounds { get; set; }
		Vector3? Destination { get; set; }
		void MoveTo(float x, float y, float z);
		void MoveTo(Vector3 destination);
		void Move(float x, float y, float z);
		void Move(Vector3 offset);
		void Update(float delta);
	}
}
