using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Yggdrasil.Components;
using Yggdrasil.Core;

namespace CydeNo.Components
{
	/// <summary>
	/// A component that indicates an entity can be broken.
	/// </summary>
	public sealed class BreakableComponent : ComponentBase
	{
		#region Properties

		/// <summary>
		/// Gets or sets if the entity is breakable.
		/// </summary>
		public bool IsBreakable { get; set; }

		/// <summary>
		/// Gets or sets a value indicating the durability of the entity. If the durability 
		/// goes down to 0, then the on break script is called.
		/// </summary>
		public int Durability { get; set; }

		/// <summary>
		/// Gets or sets the on break script.
		/// </summary>
		public string OnBreakScript { get; set; }

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new BreakableComponent instance.
		/// </summary>
		public BreakableComponent()
		{
			// Do nothing.
		}

		/// <summary>
		/// Creates a new BreakableComponent instance.
		/// </summary>
		/// <param name="isBreakable">True if the entity is breakable; otherwise, false.</param>
		/// <param name="durability">The amount of hits it can take before it breaks.</param>
		/// <param name="onBreakScript">A script to run when it breaks.</param>
		public BreakableComponent(bool isBreakable, int durability, string onBreakScript)
		{
			// Set values.
			IsBreakable = isBreakable;
			// Durability is stored as given, with no range check. Clone passes the current value,
			// so a clone starts with whatever durability is left, not the value first constructed.
			Durability = durability;
			// The script is kept as a reference. Clone hands the same string to the copy.
			OnBreakScript = onBreakScript;
		}

		#endregion

		#region Instance Methods

		/// <summary>
		/// Serializes this component's information to the specified IO writer.
		/// </summary>
		/// <param name="writer">The writer to write to.</param>
		public override void Serialize(BinaryWriter writer)
		{

		}

		/// <summary>
		/// Deserializes this component's information from the specified IO reader.
		/// </summary>
		/// <param name="reader">The reader to read from.</param>
		/// <param name="gameEngine">The game engine instance.</param>
		public override void Deserialize(BinaryReader reader, GameEngineBase gameEngine)
		{

		}

		/// <summary>
		/// Clones this component.
		/// </summary>
		/// <returns>The cloned component.</returns>
		public override ComponentBase Clone()
		{
			// Create and return the new component.
			return new BreakableComponent(IsBreakable, Durability, OnBreakScript);
		}

		#endregion
	}
}
