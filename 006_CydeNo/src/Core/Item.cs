/*
 * Defines plain data records for status effects and items: names, stat modifiers, flags, assets,
 * and the scripts tied to apply and remove or to obtain, equip, use and unequip. The only
 * behaviour is LateLoad, which uses ItemId to fetch a complete Item through the engine's content
 * manager.
 */
using System;
using SolnoLix.Core.Extensions;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace CydeNo.Core
{
    public sealed class StatusEffect
    {
        public string StatusEffectId{get;set;}
        public string Name{get;set;}
        public float Duration{get;set;}
        public StatSet StatModifiers { get; set; }
        public StatusEffectFlags Flags{get;set;}
        public string ApplyScript{get;set;}
        public string RemoveScript {  get;  set; }
    }

    public sealed class Item
    {
        public string ItemId{get;set;}
        public ItemType ItemType{get;set;}
        public string Name{get;set;}
        public string Description{get;set;}
        public int BaseValue{get;set;}
        public StatSet StatModifiers { get; set; }
        public int WeaponDamage { get; set; }
        public int ArmorDefense { get; set; }
        public EquipmentSlot EquipmentSlot { get; set; }
        public ItemFlags Flags{get;set;}
        public string InventoryIconAssetName{get;set;}
        public Texture2D InventoryIcon {  get;  set; }
        public Rectangle? InventoryIconRegion { get; set; }
        public string UseAnimationAssetName{get;set;}
        public string OnObtainScript { get; set; }
        public string OnEquipScript { get; set; }
        public string OnUseScript{get;set;}
        public string OnUnequipScript { get; set; }

        /// <summary>
        /// Returns a separately loaded Item rather than filling this one in; the asset name is
        /// ItemId passed through EnsurePrefixed with "Data/".
        /// </summary>
        public Item LateLoad(GameEngine engine)
        {
            return engine.Content.Load<Item>(ItemId.EnsurePrefixed("Data/"));
        }
    }
}
