/*
 * On mouse up, runs the base press-state toggle, then raises OnClicked. BlockButton disables the
 * Collider2D so that mouse messages stop arriving.
 */
using UnityEngine;

namespace Gameplay.Button
{
    public class Button : ButtonSprite
    {
        public delegate void ClickAction();
        public event ClickAction OnClicked;
        
        public override void OnMouseUp()
        {
            base.OnMouseUp();
            
            if (OnClicked != null)
                OnClicked();
        }

        public void BlockButton(bool block)
        {
            gameObject.GetComponent<Collider2D>().enabled = !block;
        }
    }
}
