/*
 * Holds one item instance and how many of it the slot carries.
 */
namespace CydeNo.Core
{
    public sealed class ItemContainerSlot
    {
        public ItemInstance Item { get; set; }
        public int Quantity { get; set; }
    }
}
