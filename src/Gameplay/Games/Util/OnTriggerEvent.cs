/*
 * Raises UnityEvents on 2D physics contacts, in one of two modes chosen by OnCollisionEvent. In
 * trigger mode, entering or leaving a trigger with an object named like Trigger raises OnTrigEvent
 * or OnTrigExitEvent. In collision mode, any collision raises OnTrigEvent and no exit event fires.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games.Util
{
    [RequireComponent(typeof(Collider2D))]
    public class OnTriggerEvent : MonoBehaviour
    {
        public UnityEvent OnTrigEvent;
        public UnityEvent OnTrigExitEvent;
        public GameObject Trigger;
        public bool       OnCollisionEvent;
        
        public void Start()
        {
            // Only trigger mode needs a trigger collider, so the check is skipped in collision
            // mode.
            if (OnCollisionEvent) return;
            
            var collider = GetComponent<Collider2D>();
            if (collider == null || !collider.isTrigger)
            {
                Debug.LogError("There is no proper collider or collider isn't trigger!");
            }
        }

        public void OnTriggerEnter2D(Collider2D collision)
        {
            if (OnCollisionEvent) return;
            
            // Matches by name, so any object with the same name counts, not only the referenced
            // one.
            if (collision.name.Equals(Trigger.name) && OnTrigEvent != null)
            {
                OnTrigEvent.Invoke();
            }
        }
        
        public void OnTriggerExit2D(Collider2D collision)
        {
            if (OnCollisionEvent) return;
            
            if (collision.name.Equals(Trigger.name) && OnTrigExitEvent != null)
            {
                OnTrigExitEvent.Invoke();
            }
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (!OnCollisionEvent) return;

            if (OnTrigEvent != null)
                OnTrigEvent.Invoke();
        }
    }
}
