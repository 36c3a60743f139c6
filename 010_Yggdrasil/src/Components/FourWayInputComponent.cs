/*
 * Turns keyboard and gamepad input into position changes on the `Parent` component's X and Y, in
 * one of three modes picked by `MovementType`. `Update` dispatches each frame to the matching
 * per-mode routine, and `MoveUp`, `MoveDown`, `MoveLeft` and `MoveRight` run the same per-mode
 * logic for one direction without reading input. All of these share the `movement` and
 * `previousMovement` fields, so the start and stop notifications depend on what the previous call
 * left behind. The two static callbacks are shared by every instance and receive the moving
 * instance as their first argument.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Wrath;
using Yggdrasil.Core;

namespace Yggdrasil.Components
{
	#region FourWayInputComponent Class

	/// <summary>
	/// Per-entity input component. The tuning fields are written by `Serialize`, read by
	/// `Deserialize` and copied by `Clone`; the in-flight `movement` state is not.
	/// </summary>
	public sealed class FourWayInputComponent : ComponentBase
	{
		#region Static Variable Declarations

		/// <summary>
		/// Static, so one handler serves all instances. It is called with the component, the
		/// current `movement` and the `previousMovement`.
		/// </summary>
		private static Action<FourWayInputComponent, Vector2, Vector2> entityMoving;
		/// <summary>
		/// Called with the component and the last non-zero movement before it stopped.
		/// </summary>
		private static Action<FourWayInputComponent, Vector2> entityStoppedMoving;

		#endregion

		#region Static Variable Accessors

		/// <summary>
		/// Assigning replaces any earlier handler rather than adding to it; setting null turns the
		/// notification off.
		/// </summary>
		public static Action<FourWayInputComponent, Vector2, Vector2> EntityMoving
		{
			get { return entityMoving; }
			set { entityMoving = value; }
		}

		public static Action<FourWayInputComponent, Vector2> EntityStoppedMoving
		{
			get { return entityStoppedMoving; }
			set { entityStoppedMoving = value; }
		}

		#endregion

		#region Variable Declarations

		private MovementType movementType;
		/// <summary>
		/// Distance per unit of `delta`. Each mode multiplies it by the frame's `delta`, or by a
		/// fixed 1/60 in the Move methods, to get the distance for one frame.
		/// </summary>
		private float speed;
		/// <summary>
		/// Size of one tile move in the tile modes. The pixel mode ignores it.
		/// </summary>
		private float step;
		private PlayerIndex playerGamePadIndex;
		/// <summary>
		/// Stick axes must go strictly beyond this magnitude to count, so a reading exactly equal
		/// to it is neutral.
		/// </summary>
		private float thumbstickDeadZone;
		/// <summary>
		/// When false, only the gamepad thumbstick drives pixel mode. The tile modes read the arrow
		/// keys whatever this is set to.
		/// </summary>
		private bool isAssignedToKeyboard;
		/// <summary>
		/// When true, `Update` returns at once, so neither movement nor `base.Update` runs. The
		/// Move methods do not check it.
		/// </summary>
		private bool isLocked;

		#endregion

		#region Variable Accessors

		public MovementType MovementType
		{
			get { return movementType; }
			set { movementType = value; }
		}

		public float Speed
		{
			get { return speed; }
			set { speed = value; }
		}

		public float Step
		{
			get { return step; }
			set { step = value; }
		}

		public PlayerIndex PlayerGamePadIndex
		{
			get { return playerGamePadIndex; }
			set { playerGamePadIndex = value; }
		}

		public float ThumbstickDeadZone
		{
			get { return thumbstickDeadZone; }
			set { thumbstickDeadZone = value; }
		}

		public bool IsAssignedToKeyboard
		{
			get { return isAssignedToKeyboard; }
			set { isAssignedToKeyboard = value; }
		}

		public bool IsLocked
		{
			get { return isLocked; }
			set { isLocked = value; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Pixel mode at speed 128, through the two-argument constructor, so `step` stays 0.
		/// </summary>
		public FourWayInputComponent() : this(MovementType.PixelBased, 128f) { }

		#endregion

		#region Constructors

		/// <summary>
		/// Does not set `step`, so it stays 0. In the tile modes a key then adds 0 and `movement`
		/// stays zero, so nothing moves.
		/// </summary>
		public FourWayInputComponent(MovementType movementType, float speed)
		{
			this.IsAssignedToKeyboard = false;
			this.ThumbstickDeadZone = 0.24f;
			this.PlayerGamePadIndex = PlayerIndex.One;
			this.MovementType = movementType;
			this.Speed = speed;
		}

		#endregion

		#region Constructors

		public FourWayInputComponent(MovementType movementType, float speed, float step)
		{
			this.IsAssignedToKeyboard = false;
			this.ThumbstickDeadZone = 0.24f;
			this.PlayerGamePadIndex = PlayerIndex.One;
			this.MovementType = movementType;
			this.Speed = speed;
			this.Step = step;
		}

		#endregion

		#region OnEntityMoving

		/// <summary>
		/// Reports the current and previous movement. Callers check for a null handler first, and
		/// so does this method.
		/// </summary>
		private void OnEntityMoving()
		{
			if (entityMoving != null) entityMoving(this, movement, previousMovement);
		}

		#endregion

		#region OnEntityStoppedMoving

		/// <summary>
		/// Reports the last movement, then clears `previousMovement`. Callers overwrite it straight
		/// afterwards with their own value.
		/// </summary>
		private void OnEntityStoppedMoving()
		{
			if (entityStoppedMoving != null) entityStoppedMoving(this, previousMovement);
			previousMovement = Vector2.Zero;
		}

		#endregion

		#region Update

		/// <summary>
		/// In smooth tile mode this holds the distance still to travel and persists across frames.
		/// Pixel mode rebuilds it each frame, and tile mode always ends the frame with it at zero.
		/// </summary>
		private Vector2 movement = Vector2.Zero;
		/// <summary>
		/// The movement recorded at the end of the previous call. The moving and stopped checks
		/// compare against it.
		/// </summary>
		private Vector2 previousMovement = Vector2.Zero;

		/// <summary>
		/// Moves a whole `step` in a single frame. With step 16 and Left pressed, `movement`
		/// becomes (-16,0), `Parent.X` drops by 16 and `movement` returns to zero.
		/// </summary>
		private void UpdateTileBased(float delta)
		{
			float movementAsAmountOfPixels = speed * delta;

			// Each key adds only while `movement` is still zero, so the first pressed key in the
			// order Left, Right, Up, Down wins and no diagonal is possible. With Left and Up held,
			// only Left applies.
			if (InputManager.Keyboard.IsKeyPressed(Keys.Left, true)) { if (movement == Vector2.Zero) movement.X -= step; }
			if (InputManager.Keyboard.IsKeyPressed(Keys.Right, true)) { if (movement == Vector2.Zero) movement.X += step; }
			if (InputManager.Keyboard.IsKeyPressed(Keys.Up, true)) { if (movement == Vector2.Zero) movement.Y -= step; }
			if (InputManager.Keyboard.IsKeyPressed(Keys.Down, true)) { if (movement == Vector2.Zero) movement.Y += step; }
			// Snapshot taken before the components are zeroed below. It feeds the stop check and
			// becomes `previousMovement`.
			Vector2 appliedMovement = movement;

			// The moving callback fires only when this frame's step differs from the last one
			// recorded. Two frames in a row stepping left raise it once.
			if (movement != Vector2.Zero)
			{
				//Check for movement
				if (entityMoving != null && movement != previousMovement) OnEntityMoving();

				// A component no larger than `step` is added in full and cleared.
				if (Math.Abs(movement.X) <= step)
				{
					Parent.X += movement.X;
					movement.X = 0f;
				}
				
				if (Math.Abs(movement.Y) <= step)
				{
					Parent.Y += movement.Y;
					movement.Y = 0f;
				}

				// Adds any component still non-zero because it was larger than `step`.
				if(movement.X != 0f) Parent.X += movement.X;
				if(movement.Y != 0f) Parent.Y += movement.Y;
				
			}

			// Stop is reported on the first frame with no step after a frame that stepped.
			if (entityStoppedMoving != null && appliedMovement == Vector2.Zero && previousMovement != Vector2.Zero) OnEntityStoppedMoving();
			
			previousMovement = appliedMovement;
		}

		/// <summary>
		/// Spreads each `step` over several frames at `speed * delta` per frame. A new key is taken
		/// only once the previous step has been fully travelled, so the entity always finishes a
		/// tile before it turns.
		/// </summary>
		private void UpdateSmoothTileBased(float delta)
		{
			float movementAsAmountOfPixels = speed * delta;

			// Same first-key-wins order as tile mode, but this only seeds `movement` when it is
			// zero.
			if (InputManager.Keyboard.IsKeyPressed(Keys.Left, false)) { if (movement == Vector2.Zero) movement.X -= step; }
			if (InputManager.Keyboard.IsKeyPressed(Keys.Right, false)) { if (movement == Vector2.Zero) movement.X += step; }
			if (InputManager.Keyboard.IsKeyPressed(Keys.Up, false)) { if (movement == Vector2.Zero) movement.Y -= step; }
			if (InputManager.Keyboard.IsKeyPressed(Keys.Down, false)) { if (movement == Vector2.Zero) movement.Y += step; }

			if (movement != Vector2.Zero)
			{
				// Snaps a remainder smaller than one frame's distance: the X remainder if it
				// qualifies, otherwise the Y one. With speed 120 and delta 1/60 the frame distance
				// is 2, and step 5 travels 2, 2, then snaps the last 1.
				if (Math.Abs(movement.X) < movementAsAmountOfPixels) { Parent.X += movement.X; movement.X = 0f; }
				else if (Math.Abs(movement.Y) < movementAsAmountOfPixels) { Parent.Y += movement.Y; movement.Y = 0f; }

				// `Math.Sign` keeps the direction. Overshooting is clamped to the remainder;
				// otherwise the remainder shrinks toward zero by the distance moved. If `delta` is
				// 0 the remainder does not change that frame.
				float xMove = Math.Sign(movement.X) * movementAsAmountOfPixels;
				if (Math.Abs(xMove) > Math.Abs(movement.X))
				{
					xMove = movement.X;
					movement.X = 0f;
				}
				else
				{
					if (movement.X < 0f) movement.X += Math.Abs(xMove);
					else movement.X -= Math.Abs(xMove);
				}
				Parent.X += xMove;

				// Same clamp for Y. A zero remainder gives `yMove` 0 and leaves Y unchanged.
				float yMove = Math.Sign(movement.Y) * movementAsAmountOfPixels;
				if (Math.Abs(yMove) > Math.Abs(movement.Y))
				{
					yMove = movement.Y;
					movement.Y = 0f;
				}
				else
				{
					if (movement.Y < 0f) movement.Y += Math.Abs(yMove);
					else movement.Y -= Math.Abs(yMove);
				}
				Parent.Y += yMove;

				//Check for movement
				if (entityMoving != null && movement != previousMovement && movement != Vector2.Zero) OnEntityMoving();
			}

			// Here `movement` is the remaining distance, so it changes every frame and the moving
			// callback fires on each frame of travel except the one that finishes. That finishing
			// frame fires the stop callback with the previous remainder.
			if (entityStoppedMoving != null && movement == Vector2.Zero && previousMovement != Vector2.Zero) OnEntityStoppedMoving();

			// Stores the remainder, not the distance moved, so the next frame's comparisons work
			// on remainders.
			previousMovement = movement;			
		}

		/// <summary>
		/// Free movement. The offset is rebuilt from scratch every frame, so releasing the input
		/// stops the entity at once.
		/// </summary>
		public void UpdatePixelBased(float delta)
		{
			float movementAsAmountOfPixels = speed * delta;

			// Cleared first, so opposing inputs cancel out: holding Left and Right gives X 0.
			movement = Vector2.Zero;

			// `playerGamePadIndex` chooses which pad's left stick to read. It is read even when
			// the keyboard is also assigned, and either source can move each direction.
			Vector2 thumbstickPosition = InputManager.GetGamePadByPlayerIndex(playerGamePadIndex).GetThumbStickPosition(Buttons.LeftStick);

			// Each axis gets the full frame distance independently, so a diagonal is not
			// normalized. With speed 128 and delta 1/60 each axis moves about 2.133, which is
			// about 3.017 along the diagonal.
			if ((isAssignedToKeyboard &&
				InputManager.Keyboard.AreKeysPressed(false, false, Keys.Left, Keys.A)) ||
				thumbstickPosition.X < -thumbstickDeadZone) movement.X -= movementAsAmountOfPixels;

			if ((isAssignedToKeyboard &&
				InputManager.Keyboard.AreKeysPressed(false, false, Keys.Right, Keys.D)) ||
				thumbstickPosition.X > thumbstickDeadZone) movement.X += movementAsAmountOfPixels;

			// Stick Y is positive when pushed up, while screen Y grows downward, so up subtracts.
			if ((isAssignedToKeyboard &&
				InputManager.Keyboard.AreKeysPressed(false, false, Keys.Up, Keys.W)) ||
				thumbstickPosition.Y > thumbstickDeadZone) movement.Y -= movementAsAmountOfPixels;

			if ((isAssignedToKeyboard &&
				InputManager.Keyboard.AreKeysPressed(false, false, Keys.Down, Keys.S)) ||
				thumbstickPosition.Y < -thumbstickDeadZone) movement.Y += movementAsAmountOfPixels;

			// Applied before the notifications, so handlers see the already-moved parent.
			Parent.X += movement.X;
			Parent.Y += movement.Y;

			//Check for movement
			if (entityMoving != null && movement != previousMovement && movement != Vector2.Zero) OnEntityMoving();
			// With a steady `delta`, holding one direction yields the same `movement` each frame,
			// so the moving callback fires only when the direction or the frame length changes.
			if (entityStoppedMoving != null && movement == Vector2.Zero && previousMovement != Vector2.Zero) OnEntityStoppedMoving();

			previousMovement = movement;			
		}

		/// <summary>
		/// Unrecognised `MovementType` values move nothing, but `base.Update` still runs.
		/// </summary>
		public override void Update(float delta)
		{
			if (isLocked) return;

			switch(this.MovementType)
			{
				case MovementType.TileBased :
					UpdateTileBased(delta);
					break;

				case MovementType.SmoothTileBased :
					UpdateSmoothTileBased(delta);
					break;

				case MovementType.PixelBased:
					UpdatePixelBased(delta);
					break;
			}
			
			base.Update(delta);
		}

		#endregion

		#region MoveUp

		/// <summary>
		/// Moves one frame's worth upward without reading input and without checking `isLocked`.
		/// Each mode uses a fixed delta of 1/60 instead of a frame time.
		/// </summary>
		public void MoveUp()
		{
			float movementAsAmountOfPixels;

			switch (this.MovementType)
			{
				case MovementType.TileBased:
					{
						// Overwrites any pending `movement`, then follows the same steps as
						// `UpdateTileBased`: a full `step` up in this one call.
						movementAsAmountOfPixels = speed * (1f / 60f);
						movement = new Vector2(0, -step);

						Vector2 appliedMovement = movement;

						if (movement != Vector2.Zero)
						{
							//Check for movement
							if (entityMoving != null && movement != previousMovement) OnEntityMoving();

							if (Math.Abs(movement.X) <= step)
							{
								Parent.X += movement.X;
								movement.X = 0f;
							}

							if (Math.Abs(movement.Y) <= step)
							{
								Parent.Y += movement.Y;
								movement.Y = 0f;
							}

							if (movement.X != 0f) Parent.X += movement.X;
							if (movement.Y != 0f) Parent.Y += movement.Y;
						}

						if (entityStoppedMoving != null && appliedMovement == Vector2.Zero && previousMovement != Vector2.Zero) OnEntityStoppedMoving();

						previousMovement = appliedMovement;
					}
					break;

				case MovementType.SmoothTileBased:
					{
						movementAsAmountOfPixels = speed * (1f / 60f);
						// Resets the remaining distance to a full step, even if a smooth move is
						// still under way, and travels only the first frame's part of it. `Update`
						// in this mode carries the rest in later frames, since `movement`
						// persists.
						movement = new Vector2(0, -step);

						if (movement != Vector2.Zero)
						{
							if (Math.Abs(movement.X) < movementAsAmountOfPixels) { Parent.X += movement.X; movement.X = 0f; }
							else if (Math.Abs(movement.Y) < movementAsAmountOfPixels) { Parent.Y += movement.Y; movement.Y = 0f; }

							float xMove = Math.Sign(movement.X) * movementAsAmountOfPixels;
							if (Math.Abs(xMove) > Math.Abs(movement.X))
							{
								xMove = movement.X;
								movement.X = 0f;
							}
							else
							{
								if (movement.X < 0f) movement.X += Math.Abs(xMove);
								else movement.X -= Math.Abs(xMove);
							}
							Parent.X += xMove;

							float yMove = Math.Sign(movement.Y) * movementAsAmountOfPixels;
							if (Math.Abs(yMove) > Math.Abs(movement.Y))
							{
								yMove = movement.Y;
								movement.Y = 0f;
							}
							else
							{
								if (movement.Y < 0f) movement.Y += Math.Abs(yMove);
								else movement.Y -= Math.Abs(yMove);
							}
							Parent.Y += yMove;

							//Check for movement
							if (entityMoving != null && movement != previousMovement && movement != Vector2.Zero) OnEntityMoving();
						}

						if (entityStoppedMoving != null && movement == Vector2.Zero && previousMovement != Vector2.Zero) OnEntityStoppedMoving();

						previousMovement = movement;
					}
					break;

				case MovementType.PixelBased:
					{
						movementAsAmountOfPixels = speed * (1f / 60f);

						// One frame's distance up, speed/60. For speed 128 that is about 2.133. A
						// later `UpdatePixelBased` resets `movement`, so nothing carries over.
						movement = new Vector2(0, -movementAsAmountOfPixels);

						Parent.X += movement.X;
						Parent.Y += movement.Y;

						//Check for movement
						if (entityMoving != null && movement != previousMovement && movement != Vector2.Zero) OnEntityMoving();
						if (entityStoppedMoving != null && movement == Vector2.Zero && previousMovement != Vector2.Zero) OnEntityStoppedMoving();

						previousMovement = movement;
					}					
					break;
			}
		}

		#endregion

		#region MoveDown

		/// <summary>
		/// Mirror of `MoveUp` with positive Y: the same three mode branches and the same fixed 1/60
		/// delta.
		/// </summary>
		public void MoveDown()
		{
			float movementAsAmountOfPixels;

			switch (this.MovementType)
			{
				case MovementType.TileBased:
					{
						movementAsAmountOfPixels = speed * (1f / 60f);
						movement = new Vector2(0, step);

						Vector2 appliedMovement = movement;

						if (movement != Vector2.Zero)
						{
							//Check for movement
							if (entityMoving != null && movement != previousMovement) OnEntityMoving();

							if (Math.Abs(movement.X) <= step)
							{
								Parent.X += movement.X;
								movement.X = 0f;
							}

							if (Math.Abs(movement.Y) <= step)
							{
								Parent.Y += movement.Y;
								movement.Y = 0f;
							}

							if (movement.X != 0f) Parent.X += movement.X;
							if (movement.Y != 0f) Parent.Y += movement.Y;
						}

						if (entityStoppedMoving != null && appliedMovement == Vector2.Zero && previousMovement != Vector2.Zero) OnEntityStoppedMoving();

						previousMovement = appliedMovement;
					}
					break;

				case MovementType.SmoothTileBased:
					{
						movementAsAmountOfPixels = speed * (1f / 60f);
						movement = new Vector2(0, step);

						if (movement != Vector2.Zero)
						{
							if (Math.Abs(movement.X) < movementAsAmountOfPixels) { Parent.X += movement.X; movement.X = 0f; }
							else if (Math.Abs(movement.Y) < movementAsAmountOfPixels) { Parent.Y += movement.Y; movement.Y = 0f; }

							float xMove = Math.Sign(movement.X) * movementAsAmountOfPixels;
							if (Math.Abs(xMove) > Math.Abs(movement.X))
							{
								xMove = movement.X;
								movement.X = 0f;
							}
							else
							{
								if (movement.X < 0f) movement.X += Math.Abs(xMove);
								else movement.X -= Math.Abs(xMove);
							}
							Parent.X += xMove;

							float yMove = Math.Sign(movement.Y) * movementAsAmountOfPixels;
							if (Math.Abs(yMove) > Math.Abs(movement.Y))
							{
								yMove = movement.Y;
								movement.Y = 0f;
							}
							else
							{
								if (movement.Y < 0f) movement.Y += Math.Abs(yMove);
								else movement.Y -= Math.Abs(yMove);
							}
							Parent.Y += yMove;

							//Check for movement
							if (entityMoving != null && movement != previousMovement && movement != Vector2.Zero) OnEntityMoving();
						}

						if (entityStoppedMoving != null && movement == Vector2.Zero && previousMovement != Vector2.Zero) OnEntityStoppedMoving();

						previousMovement = movement;
					}
					break;

				case MovementType.PixelBased:
					{
						movementAsAmountOfPixels = speed * (1f / 60f);

						movement = new Vector2(0, movementAsAmountOfPixels);

						Parent.X += movement.X;
						Parent.Y += movement.Y;

						//Check for movement
						if (entityMoving != null && movement != previousMovement && movement != Vector2.Zero) OnEntityMoving();
						if (entityStoppedMoving != null && movement == Vector2.Zero && previousMovement != Vector2.Zero) OnEntityStoppedMoving();

						previousMovement = movement;
					}
					break;
			}
		}

		#endregion

		#region MoveLeft

		/// <summary>
		/// Mirror of `MoveUp` on the X axis with negative X: the same three mode branches.
		/// </summary>
		public void MoveLeft()
		{
			float movementAsAmountOfPixels;

			switch (this.MovementType)
			{
				case MovementType.TileBased:
					{
						movementAsAmountOfPixels = speed * (1f / 60f);
						movement = new Vector2(-step, 0);

						Vector2 appliedMovement = movement;

						if (movement != Vector2.Zero)
						{
							//Check for movement
							if (entityMoving != null && movement != previousMovement) OnEntityMoving();

							if (Math.Abs(movement.X) <= step)
							{
								Parent.X += movement.X;
								movement.X = 0f;
							}

							if (Math.Abs(movement.Y) <= step)
							{
								Parent.Y += movement.Y;
								movement.Y = 0f;
							}

							if (movement.X != 0f) Parent.X += movement.X;
							if (movement.Y != 0f) Parent.Y += movement.Y;
						}

						if (entityStoppedMoving != null && appliedMovement == Vector2.Zero && previousMovement != Vector2.Zero) OnEntityStoppedMoving();

						previousMovement = appliedMovement;
					}
					break;

				case MovementType.SmoothTileBased:
					{
						movementAsAmountOfPixels = speed * (1f / 60f);
						movement = new Vector2(-step, 0);

						if (movement != Vector2.Zero)
						{
							if (Math.Abs(movement.X) < movementAsAmountOfPixels) { Parent.X += movement.X; movement.X = 0f; }
							else if (Math.Abs(movement.Y) < movementAsAmountOfPixels) { Parent.Y += movement.Y; movement.Y = 0f; }

							float xMove = Math.Sign(movement.X) * movementAsAmountOfPixels;
							if (Math.Abs(xMove) > Math.Abs(movement.X))
							{
								xMove = movement.X;
								movement.X = 0f;
							}
							else
							{
								if (movement.X < 0f) movement.X += Math.Abs(xMove);
								else movement.X -= Math.Abs(xMove);
							}
							Parent.X += xMove;

							float yMove = Math.Sign(movement.Y) * movementAsAmountOfPixels;
							if (Math.Abs(yMove) > Math.Abs(movement.Y))
							{
								yMove = movement.Y;
								movement.Y = 0f;
							}
							else
							{
								if (movement.Y < 0f) movement.Y += Math.Abs(yMove);
								else movement.Y -= Math.Abs(yMove);
							}
							Parent.Y += yMove;

							//Check for movement
							if (entityMoving != null && movement != previousMovement && movement != Vector2.Zero) OnEntityMoving();
						}

						if (entityStoppedMoving != null && movement == Vector2.Zero && previousMovement != Vector2.Zero) OnEntityStoppedMoving();

						previousMovement = movement;
					}
					break;

				case MovementType.PixelBased:
					{
						movementAsAmountOfPixels = speed * (1f / 60f);

						movement = new Vector2(-movementAsAmountOfPixels, 0);

						Parent.X += movement.X;
						Parent.Y += movement.Y;

						//Check for movement
						if (entityMoving != null && movement != previousMovement && movement != Vector2.Zero) OnEntityMoving();
						if (entityStoppedMoving != null && movement == Vector2.Zero && previousMovement != Vector2.Zero) OnEntityStoppedMoving();

						previousMovement = movement;
					}
					break;
			}
		}

		#endregion

		#region MoveRight

		/// <summary>
		/// Mirror of `MoveLeft` with positive X: the same three mode branches.
		/// </summary>
		public void MoveRight()
		{
			float movementAsAmountOfPixels;

			switch (this.MovementType)
			{
				case MovementType.TileBased:
					{
						movementAsAmountOfPixels = speed * (1f / 60f);
						movement = new Vector2(step, 0);

						Vector2 appliedMovement = movement;

						if (movement != Vector2.Zero)
						{
							//Check for movement
							if (entityMoving != null && movement != previousMovement) OnEntityMoving();

							if (Math.Abs(movement.X) <= step)
							{
								Parent.X += movement.X;
								movement.X = 0f;
							}

							if (Math.Abs(movement.Y) <= step)
							{
								Parent.Y += movement.Y;
								movement.Y = 0f;
							}

							if (movement.X != 0f) Parent.X += movement.X;
							if (movement.Y != 0f) Parent.Y += movement.Y;
						}

						if (entityStoppedMoving != null && appliedMovement == Vector2.Zero && previousMovement != Vector2.Zero) OnEntityStoppedMoving();

						previousMovement = appliedMovement;
					}
					break;

				case MovementType.SmoothTileBased:
					{
						movementAsAmountOfPixels = speed * (1f / 60f);
						movement = new Vector2(step, 0);

						if (movement != Vector2.Zero)
						{
							if (Math.Abs(movement.X) < movementAsAmountOfPixels) { Parent.X += movement.X; movement.X = 0f; }
							else if (Math.Abs(movement.Y) < movementAsAmountOfPixels) { Parent.Y += movement.Y; movement.Y = 0f; }

							float xMove = Math.Sign(movement.X) * movementAsAmountOfPixels;
							if (Math.Abs(xMove) > Math.Abs(movement.X))
							{
								xMove = movement.X;
								movement.X = 0f;
							}
							else
							{
								if (movement.X < 0f) movement.X += Math.Abs(xMove);
								else movement.X -= Math.Abs(xMove);
							}
							Parent.X += xMove;

							float yMove = Math.Sign(movement.Y) * movementAsAmountOfPixels;
							if (Math.Abs(yMove) > Math.Abs(movement.Y))
							{
								yMove = movement.Y;
								movement.Y = 0f;
							}
							else
							{
								if (movement.Y < 0f) movement.Y += Math.Abs(yMove);
								else movement.Y -= Math.Abs(yMove);
							}
							Parent.Y += yMove;

							//Check for movement
							if (entityMoving != null && movement != previousMovement && movement != Vector2.Zero) OnEntityMoving();
						}

						if (entityStoppedMoving != null && movement == Vector2.Zero && previousMovement != Vector2.Zero) OnEntityStoppedMoving();

						previousMovement = movement;
					}
					break;

				case MovementType.PixelBased:
					{
						movementAsAmountOfPixels = speed * (1f / 60f);

						movement = new Vector2(movementAsAmountOfPixels, 0);

						Parent.X += movement.X;
						Parent.Y += movement.Y;

						//Check for movement
						if (entityMoving != null && movement != previousMovement && movement != Vector2.Zero) OnEntityMoving();
						if (entityStoppedMoving != null && movement == Vector2.Zero && previousMovement != Vector2.Zero) OnEntityStoppedMoving();

						previousMovement = movement;
					}
					break;
			}
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Writes int, float, float, int, float, bool, bool. `Deserialize` must read the same types
		/// in the same order. `movement` and `previousMovement` are not stored.
		/// </summary>
		public override void Serialize(BinaryWriter writer)
		{
			writer.Write((int)movementType);
			writer.Write(speed);
			writer.Write(step);
			writer.Write((int)playerGamePadIndex);
			writer.Write(thumbstickDeadZone);
			writer.Write(isAssignedToKeyboard);
			writer.Write(isLocked);
		}

		/// <summary>
		/// Reads back exactly what `Serialize` wrote, in the same order. The restored component
		/// starts at rest, since `movement` and `previousMovement` keep their initial zero.
		/// </summary>
		public override void Deserialize(BinaryReader reader, GameEngineBase gameEngine)
		{
			movementType = (MovementType)reader.ReadInt32();
			speed = reader.ReadSingle();
			step = reader.ReadSingle();
			playerGamePadIndex = (PlayerIndex)reader.ReadInt32();
			thumbstickDeadZone = reader.ReadSingle();
			isAssignedToKeyboard = reader.ReadBoolean();
			isLocked = reader.ReadBoolean();
		}

		#endregion

		#region Clone

		/// <summary>
		/// Copies the `Parent` reference and every serialized field onto a fresh instance. The copy
		/// starts with zero `movement` and `previousMovement`.
		/// </summary>
		public override ComponentBase Clone()
		{
			return new FourWayInputComponent() { Parent = Parent, MovementType = movementType, Speed = speed, Step = step, PlayerGamePadIndex = playerGamePadIndex, ThumbstickDeadZone = thumbstickDeadZone, IsAssignedToKeyboard = isAssignedToKeyboard, IsLocked = isLocked };
		}

		#endregion
	}

	#endregion
}
