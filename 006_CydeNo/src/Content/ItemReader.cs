/*
 * Builds an Item from compiled content by reading its fields in a fixed sequence, then loads its
 * inventory icon texture through the same ContentManager. The read order must match the order in
 * which the content was written.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework.Content;
using CydeNo.Core;
using CydeNo.Utilities;
using Microsoft.Xna.Framework.Graphics;
using Yggdrasil.Utilities;
using Yggdrasil.Core;
using SolnoLix.Core.Extensions;
#endregion

namespace CydeNo.Content
{
	public sealed class ItemReader : ContentTypeReader<Item>
	{
		protected override Item Read(ContentReader reader, Item existingInstance)
		{
			// Reuses the instance the content pipeline passes in when there is one; otherwise it
			// creates a new Item.
			existingInstance = existingInstance ?? new Item();

			existingInstance.ItemId = reader.ReadString();
			existingInstance.ItemType = ContentHelper.ReadEnum<ItemType>(reader, ItemType.Junk);
			existingInstance.Name = reader.ReadString();
			existingInstance.Description = reader.ReadString();
			existingInstance.BaseValue = reader.ReadInt32();
			existingInstance.StatModifiers = ContentHelper.DeserializeStatSet(reader);
			existingInstance.WeaponDamage = reader.ReadInt32();
			existingInstance.ArmorDefense = reader.ReadInt32();
			existingInstance.EquipmentSlot = ContentHelper.ReadEnum<EquipmentSlot>(reader, EquipmentSlot.None);
			existingInstance.Flags = ContentHelper.ReadEnum<ItemFlags>(reader, ItemFlags.None);
			existingInstance.InventoryIconAssetName = reader.ReadString();
			existingInstance.InventoryIconRegion = ContentHelper.ReadNullableRectangle(reader, null);
			existingInstance.OnObtainScript = reader.ReadString();
			existingInstance.OnEquipScript = reader.ReadString();
			existingInstance.OnUseScript = reader.ReadString();
			existingInstance.OnUnequipScript = reader.ReadString();

			// Icons are optional. A null, empty or whitespace asset name skips the load and leaves
			// InventoryIcon untouched. Any other name gets the "Textures/" prefix through
			// EnsurePrefixed before loading.
			if (!string.IsNullOrWhiteSpace(existingInstance.InventoryIconAssetName))
			{
				existingInstance.InventoryIcon = reader.ContentManager.Load<Texture2D>(existingInstance.InventoryIconAssetName.EnsurePrefixed("Textures/", false));
			}

			return existingInstance;
		}
	}
}
