using Lust.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Lust
{
	/// <summary>
	/// Represents an animation.
	/// </summary>
	public sealed class Animation
	{
		/// <summary>
		/// Gets or sets the animation's name.
		/// </summary>
		public String Name { get; set; }

		/// <summary>
		/// Gets or sets the animation's frames.
		/// </summary>
		public AnimationFrame[] Frames { get; set; }
		/// <summary>
		/// Gets the number of animation frames in the animation.
		/// </summary>
		public Int32 FrameCount { get { return Frames.Length; } }

		/// <summary>
		/// Gets or sets the amount of time (in milliseconds) to display a given frame before advancing to the next.
		/// </summary>
		public Single FrameDelay { get; set; }

		/// <summary>
		/// Gets or sets the animation's loop style.
		/// </summary>
		public LoopStyle LoopStyle { get; set; }

		/// <summary>
		/// Gets the specified frame in the animation.
		/// </summary>
		/// <param name="FrameIndex">Index of the frame.</param>
		/// <returns>The frame at the specified index.</returns>
		public AnimationFrame this[Int32 FrameIndex]
		{
			// Frames must be set, and the index must be between 0 and FrameCount - 1. FrameCount
			// has the same requirement that Frames is set.
			get { return Frames[FrameIndex]; }
			// This writes into the array held by Frames, so any other holder of that array sees
			// the change.
			set { Frames[FrameIndex] = value; }
		}
	}
}
