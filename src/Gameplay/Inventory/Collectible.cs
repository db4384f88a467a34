/*
 * Shows a counter such as "3 / 5" in a TextMesh drawn just above a sprite, and switches the text
 * to a fixed color once the current value reaches the target.
 */
using UnityEngine;

namespace Gameplay.Inventory
{
    public class Collectible : MonoBehaviour
    {
        private TextMesh _text;

        public void Init(SpriteRenderer coreRenderer, int startValue, int endValue)
        {
            var textMeshRenderer = GetComponent<MeshRenderer>();
            textMeshRenderer.sortingLayerID = coreRenderer.sortingLayerID;
            // The sorting order is set one above the sprite's, in the same layer, so the text
            // draws over it.
            textMeshRenderer.sortingOrder = coreRenderer.sortingOrder + 1;
            _text = GetComponent<TextMesh>();
            RefreshValue(startValue, endValue);
        }

        public void RefreshValue(int currValue, int endValue)
        {
            // RefreshValue does nothing if it is called before Init.
            if (_text == null)
            {
                return;
            }
            // The color is only set here, never reset, so a value that drops back below the target
            // keeps it.
            if (currValue >= endValue)
            {
                _text.color = new Color(0.25f, 1, 0.59f);
            }
            _text.text = $"{currValue} / {endValue}";
        }
    }
}
