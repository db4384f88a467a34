/*
 * On Start, and only for the AnnaPosition type, invokes the UnityEvent whose index is
 * Utils.LocationNo minus one.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Logic
{
    public class EventInvoker : MonoBehaviour
    {
        public UnityEvent[] unityEvents;
        public InvokeType type;

        private void Start()
        {
            if (type == InvokeType.AnnaPosition)
            {
                // LocationNo 1 selects element 0.
                var index = Utils.LocationNo - 1;
                if (index < unityEvents.Length)
                {
                    // The ?. skips array entries that are null.
                    unityEvents[index]?.Invoke();
                }
                else
                {
                    Debug.LogWarning("No event to invoke for index : " + index);
                }
            }
        }
    }
}
