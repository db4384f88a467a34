/*
 * Flips an on/off state on each full click. It invokes ActiveEvent or InActiveEvent, plays a UI
 * sound, and disables the BoxCollider2D for DiasabledTime seconds so that rapid clicks cannot
 * toggle again. Deactivate forces the state off with the same lockout but without InActiveEvent.
 * SetBool saves the flag under ToogleBool's name unless ToogleBool is its zero value.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Button
{
    public class ButtonToggle : ButtonSprite
    {
        public float DiasabledTime = 1.2f;
        public UnityEvent ActiveEvent;
        public UnityEvent InActiveEvent;
        public SaveKey ToogleBool;
        public UISound overrideOnClickUISound;

        private bool _isActive;
        private BoxCollider2D _collider;
        
        private void Start()
        {
            // The collider is fetched in Start, and both the click handler and Deactivate use it.
            _collider = GetComponent<BoxCollider2D>();
        }
        
        void OnMouseUpAsButton()
        {
            _collider.enabled = false;
            _isActive = !_isActive;
            if (_isActive)
            {
                ActiveEvent.Invoke();
            }
            else
            {
                InActiveEvent.Invoke();
            }

            StartCoroutine(WaitAndEnable(DiasabledTime));
            GameManager.PlayUISound(overrideOnClickUISound != 0 ? overrideOnClickUISound : UISound.ButtonHighlight);
        }

        public void SetBool(bool flag)
        {
            if (ToogleBool != 0)
                Utils.SetBool(ToogleBool.ToString(), flag);
        }

        public void Deactivate()
        {
            if (!_isActive)
                return;

            _collider.enabled = false;
            _isActive = false;

            StartCoroutine(WaitAndEnable(DiasabledTime));
        }

        IEnumerator WaitAndEnable(float time)
        {
            yield return new WaitForSeconds(time);
            _collider.enabled = true;
        }
    }
}
