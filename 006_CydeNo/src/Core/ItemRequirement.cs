/*
 * Pairs an item id with how many of that item are needed.
 */
namespace CydeNo.Core
{
    public struct ItemRequirement
    {
        public string ItemId;
        public int Quantity;

        public ItemRequirement(string itemId, int quantity)
        {
            ItemId = itemId;
            Quantity = quantity;
        }
    }
}
