/*
 * Holds an entity's health, experience, level and four core stats, and keeps health tied to the
 * computed maximum. Every stat change that actually alters a value, and every StatSet assignment,
 * refills Health to MaxHealth. MaxHealth depends on Endurance and ExperienceLevel when the
 * component has no Parent, and on the Parent otherwise. Serialize and Deserialize form a binary
 * round trip in a fixed field order, and Clone rebuilds a component through the full constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolnoLix.Core.Extensions;
using Microsoft.Xna.Framework;
using CydeNo.Core;
using Yggdrasil.Components;
using Yggdrasil.Core;
using CydeNo.Utilities;
using System.IO;

namespace CydeNo.Components
{
	public sealed class StatsComponent : ComponentBase
	{
		#region Fields

		private int health;
		private int experiencePoints;
		private int experienceLevel;
		/// <summary>
		/// Created by the default constructor and read by every stat property, so the stat
		/// properties depend on it being set.
		/// </summary>
		private StatSet statSet;

		#endregion Fields

		#region Properties

		public int Health
		{
			get
			{
				return health;
			}
			set
			{
				health = value;
			}
		}

		/// <summary>
		/// With no Parent the formula uses only this component's Endurance and ExperienceLevel;
		/// otherwise the parent entity is handed to the formula instead.
		/// </summary>
		public int MaxHealth
		{
			get
			{
				if (Parent == null)
					return FormulaHelper.CalculateMaxHealth(Endurance, ExperienceLevel);
				else
					return FormulaHelper.CalculateMaxHealth(Parent);
			}
		}

		public int ExperiencePoints
		{
			get
			{
				return experiencePoints;
			}
			set
			{
				experiencePoints = value;
			}
		}

		public int PrimaryExperienceInput
		{
			get;
			set;
		}

		public int SecondaryExperienceInput
		{
			get;
			set;
		}

		public int TertiaryExperienceInput
		{
			get;
			set;
		}

		public int ExperiencePointsNeeded
		{
			get;
			set;
		}

		public int ExperienceLevel
		{
			get
			{
				return experienceLevel;
			}
			set
			{
				experienceLevel = value;
			}
		}

		public int AvailableStatPoints
		{
			get;
			set;
		}

		/// <summary>
		/// Assigning a whole set always refills health, even when the new set holds the same
		/// values.
		/// </summary>
		public StatSet StatSet
		{
			get
			{
				return statSet;
			}
			set
			{
				statSet = value;

				OnStatChange();
			}
		}

		public int Strength
		{
			get
			{
				return statSet.Strength;
			}
			set
			{
				// Comparing first means writing an unchanged value leaves Health alone; only a
				// real change refills it. For example, Strength 5 set to 5 keeps Health at 3,
				// while setting it to 6 resets Health to MaxHealth.
				if (statSet.Strength != value)
				{
					statSet.Strength = value;

					OnStatChange();
				}
			}
		}

		public int Intelligence
		{
			get
			{
				return statSet.Intelligence;
			}
			set
			{
				if (statSet.Intelligence != value)
				{
					statSet.Intelligence = value;

					OnStatChange();
				}
			}
		}

		public int Dexterity
		{
			get
			{
				return statSet.Dexterity;
			}
			set
			{
				if (statSet.Dexterity != value)
				{
					statSet.Dexterity = value;

					OnStatChange();
				}
			}
		}

		public int Endurance
		{
			get
			{
				return statSet.Endurance;
			}
			set
			{
				if (statSet.Endurance != value)
				{
					statSet.Endurance = value;

					OnStatChange();
				}
			}
		}

		public StatusEffectCollection StatusEffects
		{
			get;
			private set;
		}

		#endregion Properties

		#region Constructors

		public StatsComponent()
		{
			statSet = new StatSet();
			StatusEffects = new StatusEffectCollection();
		}

		public StatsComponent(int experienceLevel, int experiencePoints, int primaryExperienceInput, int secondaryExperienceInput, int tertiaryExperienceInput, StatSet baseStats, params StatusEffect[] statusEffects)
			: this(experienceLevel, experiencePoints, primaryExperienceInput, secondaryExperienceInput, tertiaryExperienceInput, baseStats.Strength, baseStats.Intelligence, baseStats.Dexterity, baseStats.Endurance, statusEffects)
		{
		}

		public StatsComponent(int experienceLevel, int experiencePoints, int primaryExperienceInput, int secondaryExperienceInput, int tertiaryExperienceInput, int strength, int intelligence, int dexterity, int endurance, params StatusEffect[] statusEffects)
			: this()
		{
			// Level is assigned before the stats because each stat setter that fires OnStatChange
			// reads MaxHealth, which uses ExperienceLevel.
			this.ExperienceLevel = experienceLevel;
			this.ExperiencePoints = experiencePoints;
			this.PrimaryExperienceInput = primaryExperienceInput;
			this.SecondaryExperienceInput = secondaryExperienceInput;
			this.TertiaryExperienceInput = tertiaryExperienceInput;

			this.Strength = strength;
			this.Intelligence = intelligence;
			this.Dexterity = dexterity;
			this.Endurance = endurance;

			// Needed because a stat setter skips OnStatChange when the value equals the one
			// already in statSet, so without this line Health could stay at 0.
			this.Health = this.MaxHealth;

			StatusEffects.AddRange(statusEffects);
		}

		#endregion Constructors

		#region Private Methods

		private void OnStatChange()
		{
			// Any stat change discards damage taken and sets health back to the maximum.
			Health = MaxHealth;
		}

		#endregion Private Methods

		#region Public Methods

		/// <summary>
		/// Writes health, level, experience points, the four stats, the status effect count, then
		/// each effect's id, and Deserialize reads in this same order. The experience inputs,
		/// points needed and available stat points are not written.
		/// </summary>
		public override void Serialize(BinaryWriter writer)
		{
			writer.Write(this.Health);
			writer.Write(this.experienceLevel);
			writer.Write(this.experiencePoints);
			writer.Write(this.Strength);
			writer.Write(this.Intelligence);
			writer.Write(this.Dexterity);
			writer.Write(this.Endurance);

			writer.Write(StatusEffects.Count);
			for (int x = 0; x < StatusEffects.Count; x++)
			{
				var statusEffect = StatusEffects[x];
				writer.Write(statusEffect.StatusEffectId);
			}
		}

		public override void Deserialize(BinaryReader reader, GameEngineBase gameEngine)
		{
			// Fields are assigned directly instead of through the properties, so OnStatChange does
			// not overwrite the loaded health with MaxHealth.
			health = reader.ReadInt32();
			experienceLevel = reader.ReadInt32();
			experiencePoints = reader.ReadInt32();
			statSet.Strength = reader.ReadInt32();
			statSet.Intelligence = reader.ReadInt32();
			statSet.Dexterity = reader.ReadInt32();
			statSet.Endurance = reader.ReadInt32();

			var statusEffectCount = reader.ReadInt32();
			for (int x = 0; x < statusEffectCount; x++)
			{
				reader.ReadString();
			}
		}

		public override ComponentBase Clone()
		{
			// The copy gets no status effects. Because this constructor sets Health to MaxHealth,
			// the copy's health is the maximum rather than this component's current value.
			return new StatsComponent(ExperienceLevel, ExperiencePoints, PrimaryExperienceInput, SecondaryExperienceInput, TertiaryExperienceInput, Strength, Intelligence, Dexterity, Endurance, new StatusEffect[0]);
		}

		#endregion Public Methods
	}
}
