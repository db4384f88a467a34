/*
 * Slot state read by the inventory: whether it is occupied and by which item name.
 */
using UnityEngine;

namespace Gameplay.Inventory
{
    public class InventorySlot : MonoBehaviour
    {
        public bool IsOccupied { get; set; }
        public string ItemName { get; set; }
    }
}
