/*
 * Invokes the UnityEvent at a given list index, for example from an animation event. Indexes
 * outside the list do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Animation
{
    public class AnimationStateControl : MonoBehaviour
    {
        public List<UnityEvent> UnityEventList;

        public void InvokeEvent(int index)
        {
            if (index < UnityEventList.Count && index >= 0)
            {
                UnityEventList[index].Invoke();
            }
        }
    }
}
