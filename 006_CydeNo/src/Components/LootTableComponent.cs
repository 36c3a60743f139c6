/*
 * Holds an experience point amount and a loot table as a component that can be attached to an
 * entity.
 */
using System.IO;
using Yggdrasil.Components;
using Yggdrasil.Core;
using Yggdrasil.Mechanics.Loot;

namespace CydeNo.Components
{
	public sealed class LootTableComponent : ComponentBase
	{
		#region <Properties>

		public int ExperiencePoints { get; set; }
		public LootTable LootTable { get; set; }
		#endregion

		#region <Constructors>

		public LootTableComponent() {}

		public LootTableComponent(int experiencePoints, LootTable lootTable)
		{
			ExperiencePoints = experiencePoints;
			LootTable = lootTable;
		}
		#endregion

		#region <Methods>

		public override void Serialize(BinaryWriter writer)
		{
		}

		public override void Deserialize(BinaryReader reader, GameEngineBase gameEngine)
		{
		}

		/// <summary>
		/// Builds a new component through the two-argument constructor, passing the current
		/// experience value and loot table.
		/// </summary>
		public override ComponentBase Clone()
		{
			return new LootTableComponent(ExperiencePoints, LootTable);
		}
		#endregion
	}
}
