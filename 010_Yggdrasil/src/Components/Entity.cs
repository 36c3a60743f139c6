/*
 * Models a scene object with a position, rotation and scale, a set of components that it updates
 * and draws, and an optional list of child entities. Serialize and Deserialize write and read the
 * id, then nine transform floats, then each component preceded by its assembly-qualified type
 * name, so the two methods must keep the same field order. Clone makes a deep copy of the
 * components and the children.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Microsoft.Xna.Framework;

using Lust;

using Yggdrasil.Core;
using Yggdrasil.Utilities;
using System;

namespace Yggdrasil.Components
{
	public sealed class Entity : AnimatedObjectBase<Entity>
	{
		/// <summary>
		/// Vector3 is a struct, so Position returns a copy; the per-axis properties such as X and
		/// Pitch change these fields in place.
		/// </summary>
		private Vector3 position = Vector3.Zero, scaling = Vector3.One, rotation = Vector3.Zero;
		/// <summary>
		/// Allocated on first access through Children.
		/// </summary>
		private List<Entity> children = null;

		public string Id
		{
			get; private set;
		}

		public List<Entity> Children
		{
			get
			{
				if (children == null)
					children = new List<Entity>();

				return children;
			}
		}

		public ComponentCollection Components
		{
			get; private set;
		}

		public Vector3 Position
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}

		public float X
		{
			get
			{
				return position.X;
			}
			set
			{
				position.X = value;
			}
		}

		public float Y
		{
			get
			{
				return position.Y;
			}
			set
			{
				position.Y = value;
			}
		}


		public float Z
		{
			get
			{
				return position.Z;
			}
			set
			{
				position.Z = value;
			}
		}

		public Vector3 Rotation
		{
			get
			{
				return rotation;
			}
			set
			{
				rotation = value;
			}
		}

		public float Pitch
		{
			get
			{
				return rotation.X;
			}
			set
			{
				rotation.X = value;
			}
		}

		public float Yaw
		{
			get
			{
				return rotation.Y;
			}
			set
			{
				rotation.Y = value;
			}
		}

		public float Roll
		{
			get
			{
				return rotation.Z;
			}
			set
			{
				rotation.Z = value;
			}
		}

		public Vector3 Scaling
		{
			get
			{
				return scaling;
			}
			set
			{
				scaling = value;
			}
		}

		public float ScaleX
		{
			get
			{
				return scaling.X;
			}
			set
			{
				scaling.X = value;
			}
		}

		public float ScaleY
		{
			get
			{
				return scaling.Y;
			}
			set
			{
				scaling.Y = value;
			}
		}

		public float ScaleZ
		{
			get
			{
				return scaling.Z;
			}
			set
			{
				scaling.Z = value;
			}
		}

		public bool NeedsToBeDeleted
		{
			get; set;
		}

		public Entity(string id)
		{
			Id = id;
			Components = new ComponentCollection(this);
		}

		#region Core methods
		public override void Update(float delta)
		{
			base.Update(delta);
			foreach (var component in Components)
				component.Update(delta);
		}

		/// <summary>
		/// Children are not part of this format; only the transform and the components are written.
		/// </summary>
		public void Serialize(BinaryWriter writer)
		{
			writer.Write(Id);
			writer.Write(X);
			writer.Write(Y);
			writer.Write(Z);
			writer.Write(Pitch);
			writer.Write(Yaw);
			writer.Write(Roll);
			writer.Write(ScaleX);
			writer.Write(ScaleY);
			writer.Write(ScaleZ);

			writer.Write(Components.Count);

			foreach (var component in Components)
			{
				writer.Write(component.GetType().AssemblyQualifiedName);
				component.Serialize(writer);
			}
		}

		public void Deserialize(BinaryReader reader, GameEngineBase gameEngine)
		{
			Id = reader.ReadString();
			X = reader.ReadSingle();
			Y = reader.ReadSingle();
			Z = reader.ReadSingle();
			Pitch = reader.ReadSingle();
			Yaw = reader.ReadSingle();
			Roll = reader.ReadSingle();
			ScaleX = reader.ReadSingle();
			ScaleY = reader.ReadSingle();
			ScaleZ = reader.ReadSingle();

			var componentCount = reader.ReadInt32();

			for (var i = 0; i < componentCount; i++)
			{
				var componentTypeString = reader.ReadString();
				// Type.GetType returns null for a name it cannot resolve, which reaches the
				// FormatException below, as does a type not derived from ComponentBase.
				var componentType = Type.GetType(componentTypeString);

				if (componentType == null || !typeof(ComponentBase).IsAssignableFrom(componentType))
					throw new FormatException(string.Format("The type {0} is not a valid component type.", componentTypeString));

				// Needs a public parameterless constructor; the component reads its own data
				// before it is appended to any components already present.
				var component = (ComponentBase)Activator.CreateInstance(componentType);

				component.Deserialize(reader, gameEngine);
				Components.Add(component);
			}
		}

		public Vector3 Face(float x, float y, float z)
		{
			var delta = new Vector3(x, y, z) - new Vector3(X, Y, Z);

			// A target equal to the current position normalizes a zero vector, which gives NaN
			// components.
			delta.Normalize();

			// For a target straight along +Z the unit direction is (0, 0, 1), giving Pitch =
			// Atan2(0, 1) = 0, Yaw = Atan2(1, 0) = π/2 and Roll = Atan2(0, 0) = 0.
			Pitch = (float)Math.Atan2(delta.X, delta.Z);
			Yaw = (float)Math.Atan2(delta.Z, delta.Y);
			Roll = (float)Math.Atan2(delta.Y, delta.X);
			return delta;
		}

		/// <summary>
		/// Axis 0, 1 and 2 turn Pitch, Yaw or Roll into (cos, sin, 0), so Yaw = π/2 gives about (0,
		/// 1, 0); any other axis gives Vector3.Zero.
		/// </summary>
		public Vector3 GetFacing(int axis)
		{
			if (axis == 0)
				return new Vector3((float)Math.Cos(Pitch), (float)Math.Sin(Pitch), 0);
			else if (axis == 1)
				return new Vector3((float)Math.Cos(Yaw), (float)Math.Sin(Yaw), 0);
			else if (axis == 2)
				return new Vector3((float)Math.Cos(Roll), (float)Math.Sin(Roll), 0);

			return Vector3.Zero;
		}

		public void Draw(Renderer renderer)
		{
			foreach (var component in Components)
				component.Draw(renderer);
		}

		public TComponent GetComponent<TComponent>() where TComponent : ComponentBase
		{
			return Components.GetComponent<TComponent>();
		}

		public bool HasComponent<TComponent>() where TComponent : ComponentBase
		{
			return Components.HasComponent<TComponent>();
		}

		public Entity Clone(string newEntityId)
		{
			// A null id gives the source id plus _clone, so door becomes door_clone; cloned
			// children keep their own ids.
			var retVal = new Entity(newEntityId ?? string.Format("{0}_clone", Id))
			{
				Position = Position,
				Scaling = Scaling,
				Rotation = Rotation,
				NeedsToBeDeleted = NeedsToBeDeleted,
			};

			foreach (var component in Components)
				retVal.Components.Add(component.Clone());

			foreach (var child in Children)
				retVal.Children.Add(child.Clone(child.Id));

			return retVal;
		}

		/// <summary>
		/// Replaces the id from outside the class, because its setter is private.
		/// </summary>
		public static void OverrideId(Entity entity, string newId)
		{
			entity.Id = newId;
		}
		#endregion
	}
}
