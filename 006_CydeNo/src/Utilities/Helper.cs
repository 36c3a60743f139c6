/*
 * Static utilities shared across the game: an assembly hash and version lookup, and a name-based
 * generic subclass test. They also switch entity animations from movement, compute rectangles for
 * avatar sprite sheets and on-screen entities, and load input prompt icons from texture atlases.
 * The movement methods look for an AvatarComponent first and fall back to an
 * AnimatedSpriteComponent. They play animations named by a state prefix plus a direction.
 */
#region Using Statements

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using SolnoLix.Core.Extensions;
using Lust;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CydeNo.Components;
using CydeNo.Core;
using Yggdrasil.Components;
using Yggdrasil.Utilities;
using SolnoLix.Core.Math;
using Yggdrasil.UI;
using Wrath;

#endregion

namespace CydeNo.Utilities
{
	/// <summary>
	/// The class is used to hold commonly used utility methods that will be used in many different cases.
	/// </summary>
	public static class Helper
	{
		#region Methods

		/// <summary>
		/// Hashes the assembly file on disk, defaulting to the entry assembly. It returns the
		/// 16-byte MD5 as 32 lowercase hex characters, with the dashes from BitConverter removed.
		/// </summary>
		public static string GetAssemblyMD5(Assembly assembly = null)
		{
			if (assembly == null)
				assembly = Assembly.GetEntryAssembly();
			using (var md5 = MD5.Create())
			{
				using (var stream = File.OpenRead(assembly.Location))
				{
					return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", String.Empty).ToLower();
				}
			}
		}

		public static string GetAssemblyVersion(Assembly assembly = null)
		{
			if (assembly == null)
				assembly = Assembly.GetEntryAssembly();

			var fi = FileVersionInfo.GetVersionInfo(assembly.Location);
			return fi.FileVersion;
		}

		/// <summary>
		/// Walks toCheck's base chain, comparing generic types by their definition, and stops at
		/// null, object or any excluded type. Types match by Name alone, so namespaces are ignored;
		/// for example, List`1 matches any generic type named List`1. If nothing matches, the test
		/// repeats with generic's own base type in place of generic.
		/// </summary>
		public static bool IsSubclassOfRawGeneric(Type generic, Type toCheck, params Type[] excludedTypes)
		{
			var originalType = toCheck;
			while (toCheck != null && toCheck != typeof(object) && !excludedTypes.Contains(toCheck))
			{
				var cur = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
				if (generic.Name == cur.Name)
					return true;
				toCheck = toCheck.BaseType;
			}

			var baseType = generic.BaseType;
			return baseType != null && baseType != typeof(object) && IsSubclassOfRawGeneric(baseType, originalType, excludedTypes);
		}

		public static void EntityMoving(FourWayInputComponent component, Vector2 movementVector, Vector2 previousMovementVector)
		{
			Direction movingDirection = DirectionHelper.FromXY(movementVector.X, movementVector.Y);
			movingDirection = DirectionHelper.ToNSWE(movingDirection, false);

			Direction previousDirection = DirectionHelper.FromXY(previousMovementVector.X, previousMovementVector.Y);
			previousDirection = DirectionHelper.ToNSWE(previousDirection, false);

			// Animation switches only when the direction, after DirectionHelper.ToNSWE, differs
			// from the previous one, so steady movement the same way does not restart the walk
			// animation.
			if (previousDirection != movingDirection)
			{
				Entity entity = component.Parent;
				var avatarComponent = entity.Components.GetComponent<AvatarComponent>();

				if (avatarComponent != null)
				{
					// The animation name is the prefix joined to the Direction value's name, for
					// example "WalkNorth" for North.
					avatarComponent.PlayAnimation("Walk" + movingDirection);
					avatarComponent.Facing = movingDirection;
				}
				else
				{
					var spriteComponent = entity.Components.GetComponent<AnimatedSpriteComponent>();
					if (spriteComponent != null)
						spriteComponent.PlayAnimation("Walk" + movingDirection);
				}
			}
		}

		/// <summary>
		/// Plays the idle animation for the last direction of movement, so the entity keeps facing
		/// the way it was walking.
		/// </summary>
		public static void EntityStoppedMoving(FourWayInputComponent component, Vector2 previousMovementVector)
		{
			Direction previousDirection = DirectionHelper.FromXY(previousMovementVector.X, previousMovementVector.Y);
			previousDirection = DirectionHelper.ToNSWE(previousDirection, false);

			Entity entity = component.Parent;
			var avatarComponent = entity.Components.GetComponent<AvatarComponent>();

			if (avatarComponent != null)
			{
				avatarComponent.PlayAnimation("Idle" + previousDirection);
				avatarComponent.Facing = previousDirection;
			}
			else
			{
				var spriteComponent = entity.Components.GetComponent<AnimatedSpriteComponent>();
				if (spriteComponent != null)
					spriteComponent.PlayAnimation("Idle" + previousDirection);
			}
		}

		/// <summary>
		/// Places the current frame's region at the entity position minus the frame offset. For
		/// example, an entity at (100,80) with offset (16,40) and a 32 by 48 frame gives
		/// (84,40,32,48). It returns Rectangle.Empty when there is no avatar or no current
		/// animation.
		/// </summary>
		public static Rectangle GetEntityRectangle(Entity entity)
		{
			var avatarComponent = entity.Components.GetComponent<AvatarComponent>();
			if (avatarComponent != null && avatarComponent.AnimationController.CurrentAnimation != null)
			{
				AnimationFrame frame = avatarComponent.AnimationController.CurrentFrame;
				return new Rectangle(
					(int)(entity.X - frame.Offset.X),
					(int)(entity.Y - frame.Offset.Y),
					frame.TextureRegion.Width,
					frame.TextureRegion.Height
					);
			}

			return Rectangle.Empty;
		}

		/// <summary>
		/// Treats the texture as a 4 by 4 grid and returns the first column of the row for the
		/// direction: South row 0, West 1, East 2, North 3. For example, a 128 by 192 sheet has 32
		/// by 48 cells, so West is (0,48,32,48). Any other direction gives Rectangle.Empty.
		/// </summary>
		public static Rectangle GetAvatarRectangle(Texture2D texture, Direction direction)
		{
			int subWidth = texture.Width / 4;
			int subHeight = texture.Height / 4;
			switch (direction)
			{
				case Direction.South:
					return new Rectangle(0, 0, subWidth, subHeight);
				case Direction.West:
					return new Rectangle(0, subHeight, subWidth, subHeight);
				case Direction.East:
					return new Rectangle(0, 2 * subHeight, subWidth, subHeight);
				case Direction.North:
					return new Rectangle(0, 3 * subHeight, subWidth, subHeight);
				default:
					return Rectangle.Empty;
			}
		}

		#region UI

		/// <summary>
		/// Looks up key in the atlas and pairs the loaded texture, prefixed with "Textures/", with
		/// the entry's region.
		/// </summary>
		public static MappedActionLabel<InputDeviceGroup>.ActionMapEntry CreateActionMap(GameEngine engine, string key, TextureAtlas textureAtlas)
		{
			var entry = textureAtlas[key];
			return new MappedActionLabel<InputDeviceGroup>.ActionMapEntry(engine.Content.Load<Texture2D>(entry.TextureAssetName.EnsurePrefixed("Textures/", false)), entry.TextureRegion);
		}

		/// <summary>
		/// Sets both device groups, keyboard and mouse first and then gamepad, overwriting any
		/// existing entries.
		/// </summary>
		public static void SetActionMaps(GameEngine engine, MappedActionLabel<InputDeviceGroup> actionLabel, string pcKey, TextureAtlas pcAtlas, string gamepadKey, TextureAtlas gamepadAtlas)
		{
			actionLabel.ActionMaps[InputDeviceGroup.KeyboardAndMouse] = CreateActionMap(engine, pcKey, pcAtlas);
			actionLabel.ActionMaps[InputDeviceGroup.GamePad] = CreateActionMap(engine, gamepadKey, gamepadAtlas);
		}

		#endregion UI

		#endregion
	}
}
