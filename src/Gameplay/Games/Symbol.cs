/*
 * Clickable sprite that raises Action with its Id when a click is released over its collider;
 * DisableImage(true) shows its renderer and DisableImage() hides it.
 */
using System;
using UnityEngine;

namespace Gameplay.Games
{
    public class Symbol : MonoBehaviour
    {
        public ushort Id;

        private SpriteRenderer image;

        public event Action<ushort> Action;
        
        private void Start()
        {
            image = GetComponent<SpriteRenderer>();
        }

        private void OnMouseUpAsButton()
        {
            Action?.Invoke(Id);
        }

        public void DisableImage(bool disableFlag = false)
        {
            image.enabled = disableFlag;
        }
    }
}
