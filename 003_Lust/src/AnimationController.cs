/*
 * Steps through the frames of one Animation and tracks the current frame index and the step
 * direction. A DelayTimer decides when a frame is due. Assigning a different CurrentAnimation
 * calls Reset, which returns to frame 0 moving forward and loads the animation's FrameDelay into
 * the timer. Update advances only after IsPlaying is set true. It clears IsPlaying itself once a
 * non-looping animation reaches its last frame.
 */
using SolnoLix.Core.Utilities;

namespace Lust
{
	public sealed class AnimationController
	{
		#region Private Data
		private Animation currentAnimation = null;
		private DelayTimer frameTimer = new DelayTimer();
		/// <summary>
		/// Step added to the index on each advance: 1 moving forward, -1 while a PingPong animation
		/// runs backward.
		/// </summary>
		private int frameModifier = 1;
		private int currentFrameIndex = 0;
		private bool isPlaying = false;
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets the current <see cref="Animation"/>.
		/// </summary>
		public Animation CurrentAnimation
		{
			get { return currentAnimation; }
			set
			{
				// Assigning the same animation again returns early, so the playback position is
				// kept rather than reset.
				if (currentAnimation == value)
					return;

				currentAnimation = value;
				this.Reset();
			}
		}
		public AnimationFrame CurrentFrame
		{
			// Returns null while no animation is set; otherwise the index goes straight into
			// Frames, so it must be in range.
			get { return currentAnimation == null ? null : currentAnimation.Frames[CurrentFrameIndex]; }
		}
		public int CurrentFrameIndex
		{
			get { return currentFrameIndex; }
			set
			{
				// The value is ignored while no animation is set, and it is not checked against
				// FrameCount.
				if (currentAnimation == null)
					return;

				currentFrameIndex = value;
			}
		}
		/// <summary>
		/// Gets or sets a value determining whether or not the current <see cref="Animation"/> is being played.
		/// </summary>
		public bool IsPlaying
		{
			get { return isPlaying; }
			set { isPlaying = value; }
		}
		public bool HasFinished
		{
			// A non-looping animation finishes on its last frame, e.g. with 3 frames it finishes
			// at index 2; Normal and PingPong animations finish only if no animation is set.
			get { return this.CurrentAnimation == null || this.CurrentAnimation.LoopStyle == LoopStyle.None && CurrentFrameIndex >= this.CurrentAnimation.FrameCount - 1; }
		}
		#endregion

		#region Public Methods
		public void MoveToNextFrame()
		{
			currentFrameIndex += frameModifier;

			if (CurrentAnimation.LoopStyle == LoopStyle.None)
			{
				if (currentFrameIndex >= CurrentAnimation.FrameCount)
					currentFrameIndex = CurrentAnimation.FrameCount - 1;
			}
			else if (CurrentAnimation.LoopStyle == LoopStyle.Normal)
			{
				if (currentFrameIndex >= CurrentAnimation.FrameCount)
					currentFrameIndex = 0;
			}
			else if (CurrentAnimation.LoopStyle == LoopStyle.PingPong)
			{
				// PingPong example with 4 frames: index 3 steps to 4, so the step becomes -1 and
				// the index lands on 2; it then goes to 1 and 0, where the step flips back to 1.
				if (currentFrameIndex >= CurrentAnimation.FrameCount)
				{
					this.frameModifier = -1;
					this.currentFrameIndex = CurrentAnimation.FrameCount > 1 ? CurrentAnimation.FrameCount - 2 : 0;
				}
				else if (currentFrameIndex <= 0)
				{
					this.currentFrameIndex = 0;
					this.frameModifier = 1;
				}
			}
		}
		public void MoveToPreviousFrame()
		{
			currentFrameIndex -= frameModifier;

			if (CurrentAnimation.LoopStyle == LoopStyle.None)
			{
				if (currentFrameIndex < 0)
					currentFrameIndex = 0;
			}
			else if (CurrentAnimation.LoopStyle == LoopStyle.Normal)
			{
				if (currentFrameIndex < 0)
					currentFrameIndex = CurrentAnimation.FrameCount - 1;
			}
			else if (CurrentAnimation.LoopStyle == LoopStyle.PingPong)
			{
				if (currentFrameIndex >= CurrentAnimation.FrameCount)
				{
					this.frameModifier = 1;
					this.currentFrameIndex = CurrentAnimation.FrameCount > 1 ? CurrentAnimation.FrameCount - 2 : 0;
				}
				else if (currentFrameIndex < 0)
				{
					this.currentFrameIndex = 0;
					this.frameModifier = -1;
				}
			}
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="delta">The time elapsed since the previous update.</param>
		public void Update(float delta)
		{
			// Finished or paused controllers do nothing, so the timer does not accumulate time
			// while stopped.
			if (!IsPlaying || this.HasFinished)
				return;

			// Advances at most one frame per call, and only when the timer's Update reports that
			// the delay has passed.
			if (this.frameTimer.Update(delta))
				this.MoveToNextFrame();

			if (this.HasFinished)
				this.IsPlaying = false;
		}
		public void Reset()
		{
			// Restores frame 0 moving forward and restarts the timer's elapsed time at zero; the
			// delay is left unchanged when no animation is set.
			currentFrameIndex = 0;
			frameModifier = 1;
			if (this.CurrentAnimation != null)
				this.frameTimer.Delay = CurrentAnimation.FrameDelay;
			this.frameTimer.TimeElapsed = 0;
		}
		#endregion
	}
}
