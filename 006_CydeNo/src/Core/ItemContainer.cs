using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolnoLix.Core.Utilities;
using Wrath;

namespace CydeNo.Core
{
	/// <summary>
	/// A class that represents a container for items.
	/// </summary>
	public sealed class ItemContainer
	{
		#region Properties

		/// <summary>
		/// Gets the slots inside this item container.
		/// </summary>
		public ItemContainerSlot[] Slots
		{
			// Only slots holding an item with a positive quantity are listed. RemoveItem can bring
			// a slot down to 0 without removing it from the list, so that slot is hidden here but
			// still matched by the lookups below. Each read builds a new array. For example,
			// quantities 3, 0 and 5 give two entries.
			get { return slots.Where(slot => slot != null && slot.Item != null && slot.Quantity > 0).ToArray(); }
		}

		/// <summary>
		/// Gets the amount of slots inside this item container.
		/// </summary>
		public int SlotCount
		{
			// This counts visible slots only, not the size of the underlying list. Quantities 3, 0
			// and 5 give 2.
			get { return slots.Where(slot => slot != null && slot.Item != null && slot.Quantity > 0).Count(); }
		}

		#endregion

		#region Instance Fields

		// The slots.
		private List<ItemContainerSlot> slots;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new ItemContainer instance.
		/// </summary>
		public ItemContainer()
		{
			// Set a new list.
			slots = new List<ItemContainerSlot>();
		}

		#endregion

		#region Instance Methods

		/// <summary>
		/// Adds an item to the item container.
		/// </summary>
		/// <param name="item">The item to add.</param>
		/// <param name="quantity">The quantity of the item to add.</param>
		public void AddItem(ItemInstance item, int quantity)
		{
			// Throw exceptions for invalid values.
			if (quantity <= 0)
				Debugging.ThrowInvalidValue(quantity, "quantity");

			// Declare the slot.
			var slot = default(ItemContainerSlot);

			// Find an already existing slot for this item.
			for (int a = 0; a < slots.Count; a++)
			{
				// If the item of this slot is the item we are trying to add, then stop.
				if (slots[a].Item.Equals(item))
				{
					// The match uses ItemInstance.Equals. A slot emptied to 0 is still in the
					// list, so adding the same item again refills it instead of making a new slot.
					slot = slots[a];
					break;
				}
			}

			// If it did not find a slot, create one.
			if (slot == null)
			{
				// Create the slot.
				slot = new ItemContainerSlot();

				// Set the item.
				slot.Item = item;

				// Add the slot.
				slots.Add(slot);
			}

			// Add the quantity.
			slot.Quantity += quantity;
		}

		/// <summary>
		/// Removes an item from this item container.
		/// </summary>
		/// <param name="itemId">The type of item to remove.</param>
		/// <param name="quantity">The quantity to remove.</param>
		public bool RemoveItem(string itemId, int quantity)
		{
			// Throw exceptions for invalid values.
			if (quantity <= 0)
				Debugging.ThrowInvalidValue(quantity, "quantity");

			// Declare the slot.
			var slot = default(ItemContainerSlot);

			// Find an already existing slot for this item.
			for (int a = 0; a < slots.Count; a++)
			{
				// If the item of this slot is the item we are trying to remove, then stop.
				if (slots[a].Item.Data.ItemId == itemId)
				{
					// Lookup is by ItemId, and only the first slot with that id is checked. If two
					// slots share an id with quantities 2 and 3, removing 4 returns false and
					// nothing changes.
					slot = slots[a];
					break;
				}
			}

			// If the item container did not have the specified item, or did not have the amount of the specified item.
			if (slot == null || slot.Quantity < quantity)
				return false;

			// Remove the quantity.
			slot.Quantity -= quantity;

			// Return true.
			return true;
		}

		/// <summary>
		/// Removes an item from this item container.
		/// </summary>
		/// <param name="item">The item to remove.</param>
		/// <param name="quantity">The quantity to remove.</param>
		public bool RemoveItem(Item item, int quantity)
		{
			// Throw exceptions for invalid values.
			Debugging.ThrowIfNull(item, "item");

			// Remove the item.
			return RemoveItem(item.ItemId, quantity);
		}

		/// <summary>
		/// Gets if this item container contains the specified item, and quantity of that item.
		/// </summary>
		/// <param name="itemId">The type of item to check for.</param>
		/// <param name="quantity">The quantity to check for.</param>
		/// <returns>True if the item container contained the item and quantity; otherwise, false.</returns>
		public bool ContainsItem(string itemId, int quantity)
		{
			// Throw exceptions for invalid values.
			if (quantity <= 0)
				Debugging.ThrowInvalidValue(quantity, "quantity");

			// Declare the slot.
			var slot = default(ItemContainerSlot);

			// Find an already existing slot for this item.
			for (int a = 0; a < slots.Count; a++)
			{
				// If the item of this slot is the item we are trying to check for, then stop.
				if (slots[a].Item.Data.ItemId == itemId)
				{
					// This uses the same first-match-by-ItemId rule as RemoveItem. Quantities in
					// later slots with the same id are not counted.
					slot = slots[a];
					break;
				}
			}

			// If the item container did not contain the item, or the amount of the item.
			if (slot == null || slot.Quantity < quantity)
				return false;

			// Return true, it does have the item.
			return true;
		}


		/// <summary>
		/// Gets if this item container contains the specified item, and quantity of that item.
		/// </summary>
		/// <param name="item">The item to check for.</param>
		/// <param name="quantity">The quantity to check for.</param>
		/// <returns>True if the item container contained the item and quantity; otherwise, false.</returns>
		public bool ContainsItem(Item item, int quantity)
		{
			// Throw exceptions for invalid values.
			Debugging.ThrowIfNull(item, "item");

			// Check for the item.
			return ContainsItem(item.ItemId, quantity);
		}

		/// <summary>
		/// Gets the quantity of the specified item in this item container.
		/// </summary>
		/// <param name="itemId">The type of item to check.</param>
		/// <returns>The quantity of the specified item in this container.</returns>
		public int GetQuantity(string itemId)
		{
			// Declare the slot.
			var slot = default(ItemContainerSlot);

			// Find an already existing slot for this item.
			for (int a = 0; a < slots.Count; a++)
			{
				// If the item of this slot is the item we are trying to check for, then stop.
				if (slots[a].Item.Data.ItemId == itemId)
				{
					// This returns the first matching slot's quantity. A negative quantity reads
					// as 0.
					slot = slots[a];
					break;
				}
			}

			// If the slot was not null, then return its quantity, and if it was not negative.
			if (slot != null && slot.Quantity >= 0)
				return slot.Quantity;

			// Return 0 quantity.
			return 0;
		}

		/// <summary>
		/// Gets the quantity of the specified item in this item container.
		/// </summary>
		/// <param name="item">The item to check.</param>
		/// <returns>The quantity of the specified item in this container.</returns>
		public int GetQuantity(Item item)
		{
			// Throw exceptions for invalid values.
			Debugging.ThrowIfNull(item, "item");

			// Check for the item.
			return GetQuantity(item.ItemId);
		}

		/// <summary>
		/// Writes this item container to the specified file writer.
		/// </summary>
		/// <param name="writer">The writer to write to.</param>
		public void WriteToFile(BinaryWriter writer)
		{
			// Write the count of slots.
			writer.Write(Slots.Length);

			// Iterate through each slot.
			for (int a = 0; a < Slots.Length; a++)
			{
				// Get the slot.
				var slot = Slots[a];

				// Write the file.
				slot.Item.WriteToFile(writer);
				// The format is an int count, then for each slot the item followed by an int
				// quantity. ReadFromFile reads in exactly this order. Because the count and loop
				// use Slots, zero-quantity slots are not written.
				writer.Write(slot.Quantity);
			}
		}

		#endregion

		#region Static Methods

		/// <summary>
		/// Reads a item container from the specified file reader.
		/// </summary>
		/// <param name="reader">The reader to read from.</param>
		/// <returns>The ItemContainer instance read.</returns>
		public static ItemContainer ReadFromFile(BinaryReader reader)
		{
			// Declare the container.
			var container = new ItemContainer();

			// Get the amount of slots.
			var count = reader.ReadInt32();

			// Iterate through each slot.
			for (int a = 0; a < count; a++)
			{
				// Get the slot.
				var slot = new ItemContainerSlot();

				// Read data.
				slot.Item = ItemInstance.ReadFromFile(reader);
				// Fields are read in the order WriteToFile writes them. Slots are added directly,
				// so the quantity is not checked and duplicate items are not merged.
				slot.Quantity = reader.ReadInt32();

				// Add the slot.
				container.slots.Add(slot);
			}

			// Return the container.
			return container;
		}

		#endregion
	}
}
