/*
 * Provides team helpers and an equipment set. TeamHelper maps each Team to a display color from a
 * table built once in the static constructor, and steps through teams One to Eight with
 * wrap-around, leaving None fixed. EquipmentSet holds six slot items and an inventory, reads and
 * replaces slots by EquipmentSlot, and writes or reads them in one fixed binary order that both
 * directions must share.
 */
using System;
using SolnoLix.Core.Extensions;
using Yggdrasil.Components;
using Microsoft.Xna.Framework;

namespace CydeNo.Core
{
    /// <summary>
    /// A class that helps provide constants for each team's color.
    /// </summary>
    public static class TeamHelper
    {
        /// <summary>
        /// Indexed by each team's integer value and sized (int)Team.Eight + 1, so Eight's index
        /// fits; GetTeamColor indexes it directly, so a value outside that range throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static Color[] teamColors;

        static TeamHelper()
        {
            teamColors = new Color[(int)Team.Eight+1];
            teamColors[(int)Team.None] = Color.White;
            teamColors[(int)Team.One] = Color.Red;
            teamColors[(int)Team.Two] = Color.Orange;
            teamColors[(int)Team.Three] = Color.Yellow;
            teamColors[(int)Team.Four] = Color.Green;
            teamColors[(int)Team.Five] = Color.Blue;
            teamColors[(int)Team.Six] = Color.Indigo;
            teamColors[(int)Team.Seven] = Color.Violet;
            teamColors[(int)Team.Eight] = Color.Gray;
        }

        public static Color GetTeamColor(this Team team)
        {
            return teamColors[(int)team];
        }

        /// <summary>
        /// None stays None, One wraps to Eight, and any other team steps down one integer value, so
        /// Three gives Two.
        /// </summary>
        public static Team PreviousTeam(this Team team)
        {
            if (team == Team.None)
                return Team.None;
            else if (team == Team.One)
                return Team.Eight;
            else
                return (Team)((int)team - 1);
        }

        /// <summary>
        /// Eight wraps to One and None stays None; any other team steps up one integer value.
        /// </summary>
        public static Team NextTeam(this Team team)
        {
            if (team == Team.None)
                return Team.None;
            else if (team == Team.Eight)
                return Team.One;
            else
                return (Team)((int)team + 1);
        }
    }
    public sealed class EquipmentSet
    {
        public ItemInstance Head { get; set; }
        public ItemInstance Body { get; set; }
        public ItemInstance Accessory1 { get; set; }
        public ItemInstance Accessory2 { get; set; }
        public ItemInstance Weapon { get; set; }
        public ItemInstance Tool { get; set; }
        public ItemContainer Inventory { get; set; }

        /// <summary>
        /// Starts with an empty inventory, so a new set has a non-null Inventory for WriteToFile;
        /// ReadFromFile replaces it with the stored one.
        /// </summary>
        public EquipmentSet()
        {
            this.Inventory = new ItemContainer();
        }

        /// <summary>
        /// Empty slots and unlisted EquipmentSlot values both return null, so null alone does not
        /// tell them apart.
        /// </summary>
        public ItemInstance GetSlot(EquipmentSlot slot)
        {
            switch (slot)
            {
                case EquipmentSlot.Head: return Head;
                case EquipmentSlot.Body: return Body;
                case EquipmentSlot.Accessory1: return Accessory1;
                case EquipmentSlot.Accessory2: return Accessory2;
                case EquipmentSlot.Weapon: return Weapon;
                case EquipmentSlot.Tool: return Tool;
            }

            return null;
        }

        /// <summary>
        /// Returns the item that was in the slot, or null if it was empty; an unlisted slot throws
        /// ArgumentException and changes nothing.
        /// </summary>
        public ItemInstance SetSlot(EquipmentSlot slot, ItemInstance newItem)
        {
            switch (slot)
            {
                case EquipmentSlot.Head:
                    {
                        var oldItem = Head;
                        Head = newItem;
                        return oldItem;
                    }
                case EquipmentSlot.Body:
                    {
                        var oldItem = Body;
                        Body = newItem;
                        return oldItem;
                    }
                case EquipmentSlot.Accessory1:
                    {
                        var oldItem = Accessory1;
                        Accessory1 = newItem;
                        return oldItem;
                    }
                case EquipmentSlot.Accessory2:
                    {
                        var oldItem = Accessory2;
                        Accessory2 = newItem;
                        return oldItem;
                    }
                case EquipmentSlot.Weapon:
                    {
                        var oldItem = Weapon;
                        Weapon = newItem;
                        return oldItem;
                    }
                case EquipmentSlot.Tool:
                    {
                        var oldItem = Tool;
                        Tool = newItem;
                        return oldItem;
                    }
            }

            throw new ArgumentException($"WTF ARE YOU TALKING ABOUT?! {slot} is not a slot.");
        }

        /// <summary>
        /// Each slot is written as a bool presence flag, followed by the item's own data only when
        /// the flag is true.
        /// </summary>
        private static void WriteSlot(ItemInstance item, System.IO.BinaryWriter writer)
        {
            if (item == null)
            {
                writer.Write(false);
                return;
            }

            writer.Write(true);
            item.WriteToFile(writer);
        }

        private static ItemInstance ReadSlot(System.IO.BinaryReader reader)
        {
            if (!reader.ReadBoolean())
                return null;

            return ItemInstance.ReadFromFile(reader);
        }

        /// <summary>
        /// The order is Head, Body, Accessory1, Accessory2, Weapon, Tool, then the inventory.
        /// ReadFromFile relies on object initializer assignments running in written order to read
        /// them back the same way, so reordering either side corrupts every later field.
        /// </summary>
        public void WriteToFile(System.IO.BinaryWriter writer)
        {
            WriteSlot(Head, writer);
            WriteSlot(Body, writer);
            WriteSlot(Accessory1, writer);
            WriteSlot(Accessory2, writer);
            WriteSlot(Weapon, writer);
            WriteSlot(Tool, writer);
            Inventory.WriteToFile(writer);
        }

        public static EquipmentSet ReadFromFile(System.IO.BinaryReader reader)
        {
            return new EquipmentSet()
            {
                Head = ReadSlot(reader),
                Body = ReadSlot(reader),
                Accessory1 = ReadSlot(reader),
                Accessory2 = ReadSlot(reader),
                Weapon = ReadSlot(reader),
                Tool = ReadSlot(reader),
                Inventory = ItemContainer.ReadFromFile(reader)
            };
        }
    }
}
