/*
 * Draws the text over its background by copying the sprite's sorting layer and using the next
 * sorting order, once in Awake.
 */
using UnityEngine;

namespace Gameplay.GameText
{
    public class TextOnTop : MonoBehaviour
    {
        public MeshRenderer Text;
        public SpriteRenderer TextBg;
        
        private void Awake()
        {
            Text.sortingLayerID = TextBg.sortingLayerID;
            Text.sortingOrder = TextBg.sortingOrder + 1;
        }
    }
}
