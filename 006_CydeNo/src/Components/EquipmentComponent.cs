/*
 * Wraps an EquipmentSet so an entity can have items in slots, with slot access, summed item
 * bonuses, binary save and load, and cloning. The indexer setter is the only code here that raises
 * EquipmentChanged; loading and cloning change the set directly and raise nothing. Every summing
 * property and both serialization methods walk the EquipmentSlot values in the order
 * Enum.GetValues returns them, which is ascending by underlying value, and skip None. For each
 * slot, the writer emits an int slot id, a bool that is true when the slot is empty, and then the
 * item if there is one. The reader consumes exactly that layout.
 */
using System;
using System.IO;
using CydeNo.Core;
using CydeNo.Utilities;
using Yggdrasil.Components;
using Yggdrasil.Core;

namespace CydeNo.Components
{
     /// <summary>
     /// Component that holds the equipped items of an entity.
     /// </summary>
     public sealed class EquipmentComponent : ComponentBase
     {
          /// <summary>
          /// The EquipmentSet used by this component.
          /// </summary>
          private EquipmentSet equipment;

          /// <summary>
          /// Gets or sets the action executed every time equipment slot changes.
          /// </summary>
          public Action<Entity, EquipmentSlot, ItemInstance, ItemInstance> EquipmentChanged { get; set; }

          /// <summary>
          /// Gets or sets the equipped item in the given EquipmentSlot.
          /// </summary>
          public ItemInstance this[EquipmentSlot slot]
          {
               // Reads straight from the wrapped set, so this shows items loaded by Deserialize or
               // placed through the constructor-supplied set.
               get { return this.equipment.GetSlot(slot); }
               set
               {
                    // SetSlot hands back the item that was replaced, and that item becomes the
                    // handler's old argument. The set is updated before the handler runs, so a
                    // handler that reads this indexer already sees the new value. Nothing compares
                    // old with value, so putting the same item back still raises the event.
                    ItemInstance old = this.equipment.SetSlot(slot, value);
                    if(this.EquipmentChanged != null)
                         this.EquipmentChanged(this.Parent, slot, old, value);
               }
          }

          /// <summary>
          /// Gets the strength from all equipment combined.
          /// </summary>
          public int FinalStrength
          {
               get
               {
                    int res = 0;
                    // A slot with no item adds nothing. For example, a Strength 3 item and a
                    // Strength 5 item give 8, and no items give 0. The other summing properties
                    // follow the same pattern.
                    foreach(EquipmentSlot slot in Enum.GetValues(typeof(EquipmentSlot)))
                    {
                         // None is not a real slot, so it is never read or summed.
                         if(slot == EquipmentSlot.None)
                              continue;
                         ItemInstance item = this.equipment.GetSlot(slot);
                         if(item != null)
                              res += item.GetTotalStatModifications().Strength;
                    }
                    return res;
               }
          }

          /// <summary>
          /// Gets the intelligence from all equipment combined.
          /// </summary>
          public int FinalIntelligence
          {
               get
               {
                    int res = 0;
                    foreach(EquipmentSlot slot in Enum.GetValues(typeof(EquipmentSlot)))
                    {
                         if(slot == EquipmentSlot.None)
                              continue;
                         ItemInstance item = this.equipment.GetSlot(slot);
                         if(item != null)
                              res += item.GetTotalStatModifications().Intelligence;
                    }
                    return res;
               }
          }

          /// <summary>
          /// Gets the dexterity from all equipment combined.
          /// </summary>
          public int FinalDexterity
          {
               get
               {
                    int res = 0;
                    foreach(EquipmentSlot slot in Enum.GetValues(typeof(EquipmentSlot)))
                    {
                         if(slot == EquipmentSlot.None)
                              continue;
                         ItemInstance item = this.equipment.GetSlot(slot);
                         if(item != null)
                              res += item.GetTotalStatModifications().Dexterity;
                    }
                    return res;
               }
          }

          /// <summary>
          /// Gets the endurance from all equipment combined.
          /// </summary>
          public int FinalEndurance
          {
               get
               {
                    int res = 0;
                    foreach(EquipmentSlot slot in Enum.GetValues(typeof(EquipmentSlot)))
                    {
                         if(slot == EquipmentSlot.None)
                              continue;
                         ItemInstance item = this.equipment.GetSlot(slot);
                         if(item != null)
                              res += item.GetTotalStatModifications().Endurance;
                    }
                    return res;
               }
          }

          /// <summary>
          /// Gets the attack from all equipment combined.
          /// </summary>
          public int FinalAttack
          {
               get
               {
                    int res = 0;
                    foreach(EquipmentSlot slot in Enum.GetValues(typeof(EquipmentSlot)))
                    {
                         if(slot == EquipmentSlot.None)
                              continue;
                         ItemInstance item = this.equipment.GetSlot(slot);
                         // Attack comes from GetTotalAttack, not from the stat modifications the
                         // four attribute properties use.
                         if(item != null)
                              res += item.GetTotalAttack();
                    }
                    return res;
               }
          }

          /// <summary>
          /// Gets the defense from all equipment combined.
          /// </summary>
          public int FinalDefense
          {
               get
               {
                    int res = 0;
                    foreach(EquipmentSlot slot in Enum.GetValues(typeof(EquipmentSlot)))
                    {
                         if(slot == EquipmentSlot.None)
                              continue;
                         ItemInstance item = this.equipment.GetSlot(slot);
                         // Defense is also a separate item total, and FinalStats does not include
                         // it.
                         if(item != null)
                              res += item.GetTotalDefense();
                    }
                    return res;
               }
          }

          /// <summary>
          /// Gets the full stats received from all equipment.
          /// </summary>
          public StatSet FinalStats
          {
               get
               {
                    // Only the four attributes are accumulated, so attack and defense keep
                    // whatever default a new StatSet has. Each item is asked for its modifications
                    // once, instead of walking every slot four times through the single-stat
                    // properties.
                    StatSet stats = new StatSet();
                    foreach(EquipmentSlot slot in Enum.GetValues(typeof(EquipmentSlot)))
                    {
                         if(slot == EquipmentSlot.None)
                              continue;
                         ItemInstance item = this.equipment.GetSlot(slot);
                         if(item != null)
                         {
                              StatSet item_stats = item.GetTotalStatModifications();
                              stats.Strength += item_stats.Strength;
                              stats.Intelligence += item_stats.Intelligence;
                              stats.Dexterity += item_stats.Dexterity;
                              stats.Endurance += item_stats.Endurance;
                         }
                    }
                    return stats;
               }
          }

          /// <summary>
          /// Creates a new EquipmentComponent.
          /// </summary>
          public EquipmentComponent()
          {
               // A new component starts with every slot empty.
               this.equipment = new EquipmentSet();
          }

          /// <summary>
          /// Creates a new EquipmentComponent with the given equipment set.
          /// </summary>
          public EquipmentComponent(EquipmentSet equipmentSet)
          {
               // The set is stored as given, with no null check. A null set would make every
               // accessor, Serialize and Deserialize fail with a NullReferenceException.
               this.equipment = equipmentSet;
          }

          /// <summary>
          /// Creates a new EquipmentComponent with the given equipmentChanged action.
          /// </summary>
          public EquipmentComponent(Action<Entity, EquipmentSlot, ItemInstance, ItemInstance> equipmentChanged)
               : this()
          {
               // The chained this() call runs first and creates the empty set, so only the handler
               // needs assigning here.
               this.EquipmentChanged = equipmentChanged;
          }

          /// <summary>
          /// Writes the data needed by this component.
          /// </summary>
          public override void Serialize(BinaryWriter writer)
          {
               foreach(EquipmentSlot slot in Enum.GetValues(typeof(EquipmentSlot)))
               {
                    if(slot == EquipmentSlot.None)
                         continue;
                    ItemInstance item = this.equipment.GetSlot(slot);
                    // The slot id is written even for empty slots, so each slot takes at least 5
                    // bytes: a 4-byte int plus a 1-byte bool. Three empty slots, for example, take
                    // 15 bytes.
                    writer.Write((int)slot);
                    // A true flag means empty, so the reader must stop after the flag and expect
                    // no item data.
                    if(item == null)
                         writer.Write(true);
                    else
                    {
                         writer.Write(false);
                         ContentHelper.Serialize(writer, item);
                    }
               }
          }

          /// <summary>
          /// Reads the data needed by this component.
          /// </summary>
          public override void Deserialize(BinaryReader reader, GameEngineBase gameEngine)
          {
               foreach(EquipmentSlot slot in Enum.GetValues(typeof(EquipmentSlot)))
               {
                    if(slot == EquipmentSlot.None)
                         continue;
                    // The slot stored in the stream decides where the item goes; the loop variable
                    // only sets how many records are read. The number of non-None slots must
                    // therefore be the same as when the data was written, or reading falls out of
                    // step.
                    EquipmentSlot storedSlot = (EquipmentSlot)reader.ReadInt32();
                    bool isNull = reader.ReadBoolean();
                    // A slot marked empty is left as it already is, not cleared, so loading into a
                    // component that already holds items keeps those items.
                    if(!isNull)
                    {
                         ItemInstance item = ContentHelper.DeserializeItemInstance(reader, gameEngine.Content);
                         // SetSlot is called directly, so loading never raises EquipmentChanged.
                         this.equipment.SetSlot(storedSlot, item);
                    }
               }
          }

          /// <summary>
          /// Creates a copy of this component with an empty equipment set.
          /// </summary>
          public override ComponentBase Clone()
          {
               // The clone shares the same handler delegate but gets a new empty set, so no items
               // are copied. The initializer can assign the private field because it runs inside
               // this class.
               return new EquipmentComponent()
               {
                    EquipmentChanged = this.EquipmentChanged,
                    equipment = new EquipmentSet()
               };
          }
     }
}
