/*
 * Provides the game's combat and stat formulas. Each entity overload collects base stats from
 * StatsComponent and adds bonuses from EquipmentComponent, then passes the sums to a pure integer
 * overload that does the arithmetic. Entities without a StatsComponent get 0 from the stat-based
 * overloads. The CalculateStatTotal overloads reduce item modifications to one flat sum and one
 * percentage sum, then apply the percentage to the base plus the flat bonus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CydeNo.Components;
using CydeNo.Core;
using Yggdrasil.Components;
using Yggdrasil.Core;
using Yggdrasil.UI;
using SolnoLix.Core.Math;

namespace CydeNo.Utilities
{
    public static class FormulaHelper
    {
        public static int CalculateMaxHealth(Entity entity)
        {
            StatsComponent statsComponent = entity.GetComponent<StatsComponent>();

            if (statsComponent == null)
                return 0;

            EquipmentComponent equipmentComponent = entity.GetComponent<EquipmentComponent>();

            int equipmentEndurance = 0;
            if (equipmentComponent != null)
                equipmentEndurance = equipmentComponent.FinalEndurance;

            // The equipment bonus to endurance is added to the base value before the level scaling
            // is applied.
            return CalculateMaxHealth(equipmentEndurance + statsComponent.Endurance, statsComponent.ExperienceLevel);
        }

        public static int CalculateMaxHealth(int stat, int level)
        {
            // Example: a stat of 10 at level 2 gives 10 * 5 * 3 = 150. At level 0 the result is
            // still stat * 5.
            return stat * 5 * (level + 1);
        }

        public static int CalculateDamage(Entity attacker, Entity target)
        {
            StatsComponent attackerStatsComponent = attacker.GetComponent<StatsComponent>();

            if (attackerStatsComponent == null)
                return 0;

            EquipmentComponent attackerEquipmentComponent = attacker.GetComponent<EquipmentComponent>();

            // Without a weapon, or without equipment, the weapon damage is taken as 1.
            int weaponDamage = 1;
            int attackerEquipmentStrength = 0;
            if (attackerEquipmentComponent != null)
            {
                attackerEquipmentStrength = attackerEquipmentComponent.FinalStrength;

                if (attackerEquipmentComponent[EquipmentSlot.Weapon] != null)
                    weaponDamage = attackerEquipmentComponent[EquipmentSlot.Weapon].Data.WeaponDamage;
            }

            StatsComponent targetStatsComponent = target.GetComponent<StatsComponent>();
            EquipmentComponent targetEquipmentComponent = target.GetComponent<EquipmentComponent>();

            int targetEquipmentDefense = 0;
            if (targetEquipmentComponent != null)
                targetEquipmentDefense = targetEquipmentComponent.FinalDefense;


            int damageBeforeResistance = CalculateDamage(weaponDamage, attackerStatsComponent.Strength + attackerEquipmentStrength);
            // Resistance compares the target's equipment defense with the attacker's level, not
            // the target's. The 0.5 cap and truncation of the resisted part mean at least half the
            // damage always lands. Example: weapon 4 with strength 25 gives 4 * (1 + 2) = 12.
            // Defense 3 against level 4 gives 0.75, capped to 0.5, so 6 is resisted and 6 is
            // dealt.
            int resistedDamage = (int)(damageBeforeResistance * CalculateDamageResistance(targetEquipmentDefense, Math.Max(1, attackerStatsComponent.ExperienceLevel))); // The max is also required to prevent divisions by zero.

            return damageBeforeResistance - resistedDamage;
        }

        public static int CalculateDamage(int weaponDamage, int stat)
        {
            // Integer division steps the multiplier every 10 points of stat. Stats 0 to 9 give ×1,
            // 10 to 19 give ×2, and so on.
            return weaponDamage * (1 + stat / 10);
        }

        public static float CalculateDamageResistance(int armorValue, int enemyLevel)
        {
            // The result is capped at 0.5, so no amount of armor removes more than half the
            // damage.
            return Math.Min(0.5f, (float)armorValue / (float)enemyLevel);
        }

        public static int CalculateEvasion(Entity entity)
        {
            StatsComponent statsComponent = entity.GetComponent<StatsComponent>();

            if (statsComponent == null)
                return 0;

            EquipmentComponent equipmentComponent = entity.GetComponent<EquipmentComponent>();

            int equipmentDexterity = 0;
            if (equipmentComponent != null)
                equipmentDexterity = equipmentComponent.FinalDexterity;

            return CalculateEvasion(statsComponent.Dexterity + equipmentDexterity);
        }

        public static int CalculateEvasion(int stat)
        {
            // Halves the stat with truncation, so 7 gives 3.
            return stat / 2;
        }

        public static int CalculateMagicResistance(Entity entity)
        {
            StatsComponent statsComponent = entity.GetComponent<StatsComponent>();

            if (statsComponent == null)
                return 0;

            EquipmentComponent equipmentComponent = entity.GetComponent<EquipmentComponent>();

            int equipmentIntelligence = 0;
            if (equipmentComponent != null)
                equipmentIntelligence = equipmentComponent.FinalIntelligence;

            return CalculateMagicResistance(statsComponent.Intelligence + equipmentIntelligence);
        }

        public static int CalculateMagicResistance(int stat)
        {
            return stat / 2;
        }

        /// <summary>
        /// Defense comes only from equipment. An entity without an EquipmentComponent gets 0, and a
        /// StatsComponent is not required.
        /// </summary>
        public static int CalculateDefense(Entity entity)
        {
            EquipmentComponent equipmentComponent = entity.GetComponent<EquipmentComponent>();

            int defense = 0;
            if (equipmentComponent != null)
                defense = equipmentComponent.FinalDefense; 

            return defense;
        }

        public static int CalculateStatTotal(CharacterStat stat, int baseValue, ItemModificationSlot[] slots, ItemModification[] modifications)
        {
            var itemModificationList = new List<ItemModification>();
            // Modifications held in slots and loose modifications are merged into one list. Order
            // does not matter because they are only summed.
            itemModificationList.AddRange(slots.Select(slot => slot.Modification));
            itemModificationList.AddRange(modifications);
            return CalculateStatTotal(stat, baseValue, itemModificationList.ToArray());
        }

        public static int CalculateStatTotal(CharacterStat stat, int baseValue, ItemModification[] modifications)
        {
            int numericModifier = 0;
            int percentageModifier = 0;

            foreach (ItemModification itemModification in modifications)
            {
                StatModifier statModifier = null;

                switch (stat)
                {
                    case CharacterStat.Strength:
                        statModifier = itemModification.StatModifiers.Strength;
                        break;
                    case CharacterStat.Intelligence:
                        statModifier = itemModification.StatModifiers.Intelligence;
                        break;
                    case CharacterStat.Dexterity:
                        statModifier = itemModification.StatModifiers.Dexterity;
                        break;
                    case CharacterStat.Endurance:
                        statModifier = itemModification.StatModifiers.Endurance;
                        break;
                    case CharacterStat.Attack:
                        statModifier = itemModification.AttackModifier;
                        break;
                    case CharacterStat.Defense:
                        statModifier = itemModification.DefenseModifier;
                        break;
                }

                // Numeric modifiers add a flat amount; every other modifier type is counted as a
                // percentage.
                if (statModifier.ModifierType == StatModifierType.Numeric)
                    numericModifier += statModifier.Value;
                else
                    percentageModifier += statModifier.Value;
            }

            return CalculateStatTotal(stat, baseValue, numericModifier, percentageModifier);
        }

        public static int CalculateStatTotal(CharacterStat stat, int baseValue, int numericModifier, int percentageModifier)
        {
            int calculatedValue = baseValue + numericModifier;
            // The summed percentage is constrained to 0 through 100, so negative totals add
            // nothing and the value can at most double.
            percentageModifier = Range<int>.Constrain(percentageModifier, 0, 100);
            // The percentage applies to the base plus the flat bonus, and the fraction is
            // truncated. Example: base 20, numeric 5 and 30% give 25 + (int)7.5 = 32.
            return calculatedValue + (int)(calculatedValue * ((float)percentageModifier / 100));
        }
    }
}
