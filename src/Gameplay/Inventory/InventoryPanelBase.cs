/*
 * Tracks whether the mouse is over a panel collider; the flag is static, so every instance reads
 * and writes the same value.
 */
using UnityEngine;

namespace Gameplay.Inventory
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class InventoryPanelBase : MonoBehaviour
    {
        private static bool _isMouseOver;

        public void OnMouseExit()
        {
            _isMouseOver = false;
        }

        public void OnMouseEnter()
        {
            _isMouseOver = true;
        }

        public bool IsMouseOver
        {
            get => _isMouseOver;
            set => _isMouseOver = value;
        }
    }
}
