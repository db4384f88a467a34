/*
 * Raises OnEnterEvent when the pointer enters this object's collider and OnExitEvent when it
 * leaves; an event that is null is skipped.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Logic
{
    public class StateOnEnter : MonoBehaviour
    {
        public UnityEvent OnEnterEvent;
        public UnityEvent OnExitEvent;
        
        private void OnMouseEnter()
        {
            if (OnEnterEvent == null)
            {
                return;
            }
            OnEnterEvent.Invoke();
        }

        private void OnMouseExit()
        {
            if (OnExitEvent == null)
            {
                return;
            }
            OnExitEvent.Invoke();
        }
    }
}
