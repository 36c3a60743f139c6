/*
 * Holds a 3D position and moves it toward an optional destination. The position can be held inside
 * optional min/max bounds. MoveTo and Move only record a destination, and Update then moves the
 * position toward it. On each call, every axis moves by its remaining distance times delta. Bounds
 * apply only when both MinBounds and MaxBounds are set.
 */
using System;
using Microsoft.Xna.Framework;

namespace Lust
{
	public sealed class Camera2D : ICamera
	{
		#region Private Properties
		private Vector3 position = Vector3.Zero;
		private Vector3? minBounds = null;
		private Vector3? maxBounds = null;
		private Vector3? _destination;
		/// <summary>
		/// Gets the distance (as a <see cref="Vector3?"/>) to the destination, if there is one.
		/// </summary>
		private Vector3? DistanceToDestination
		{
			get { return this.Destination == null ? null : new Vector3?(this.Destination.Value - this.Position); }
		}
		/// <summary>
		/// Gets the (normalized) direction to the destination, if there is one.
		/// </summary>
		private Vector3? DirectionToDestination
		{
			get
			{
				if (Destination == null)
					return null;

				Vector3 direction = DistanceToDestination.Value;
				direction.Normalize();

				return new Vector3?(direction);
			}
		}
		#endregion

		#region Public Properties
		public Vector3 Position
		{
			get { return position; }
			set
			{
				// Clamps only when both bounds exist; a single bound on its own is ignored.
				if (MinBounds == null || MaxBounds == null)
					position = value;
				else
					position = value.Constrain(MinBounds.Value, MaxBounds.Value);
			}
		}
		/// <summary>
		/// X, Y and Z write the field directly and skip the bounds clamp that the Position setter
		/// applies.
		/// </summary>
		public float X
		{
			get { return position.X; }
			set { position.X = value; }
		}
		public float Y
		{
			get { return position.Y; }
			set { position.Y = value; }
		}
		public float Z
		{
			get { return position.Z; }
			set { position.Z = value; }
		}
		public Vector3? MinBounds
		{
			get { return minBounds; }
			set { minBounds = value; }
		}
		public Vector3? MaxBounds
		{
			get { return maxBounds; }
			set { maxBounds = value; }
		}
		public Vector3? Destination { get { return _destination; } set { _destination = value; } }
		#endregion

		#region Public Method(s)
		public void MoveTo(float x, float y, float z)
		{
			this.MoveTo(new Vector3(x, y, z));
		}
		public void MoveTo(Vector3 destination)
		{
			// Nothing moves here; the position changes only on later Update calls.
			this.Destination = destination;
		}
		public void Move(float x, float y, float z)
		{
			// The offset is relative to the current position, not to a pending destination.
			this.MoveTo(this.X + x, this.Y + y, this.Z + z);
		}
		public void Move(Vector3 offset)
		{
			this.MoveTo(this.Position + offset);
		}
		/// <summary>
		/// Updates the camera.
		/// </summary>
		/// <param name="delta">The time elapsed since the previous update.</param>
		public void Update(float delta)
		{
			var distance = DistanceToDestination;

			if (distance != null)
			{
				// Each axis covers distance times delta and moves only while the distance exceeds
				// delta. E.g. distance 10 with delta 0.5 moves 5, then 2.5, and so on. The axis
				// stops once the distance is 0.5 or less. The destination is never cleared.
				if (Math.Abs(distance.Value.X) > delta)
					position.X += distance.Value.X * delta;
				if (Math.Abs(distance.Value.Y) > delta)
					position.Y += distance.Value.Y * delta;
				if (Math.Abs(distance.Value.Z) > delta)
					position.Z += distance.Value.Z * delta;

				if (this.MinBounds != null && this.MaxBounds != null)
					this.Position = this.Position.Constrain(this.MinBounds.Value, this.MaxBounds.Value);
			}
		}
		#endregion
	}
}
