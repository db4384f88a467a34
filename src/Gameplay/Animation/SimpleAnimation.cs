/*
 * Moves its local position between StartPosition and EndPosition, either instantly or through
 * Utils.MoveFromTo.
 */
using UnityEngine;

namespace Gameplay.Animation
{
    public class SimpleAnimation : MonoBehaviour
    {
        public Vector3 StartPosition;
        public Vector3 EndPosition;

        public MyEvent OnBackwardEvent;

        public void MoveForward(bool instancyFlag = false)
        {
            // Uses an exact Vector3 comparison, so a call made while already at EndPosition does
            // nothing.
            if (transform.localPosition.Equals(EndPosition))
                return;
            if (instancyFlag)
            {
                transform.localPosition = EndPosition;
                return;
            }

            // Starts from StartPosition, not from the current position.
            StartCoroutine(Utils.MoveFromTo(StartPosition, EndPosition, transform));
        }

        public void MoveBackward(bool instancyFlag = false)
        {
            if (transform.localPosition.Equals(StartPosition))
                return;
            
            if (instancyFlag)
            {
                transform.localPosition = StartPosition;
            }
            else
            {
                StartCoroutine(Utils.MoveFromTo(EndPosition, StartPosition, transform));    
            }
            // Invoked right away with the flag, not on arrival, and only when the object was not
            // already at StartPosition.
            OnBackwardEvent.Invoke(instancyFlag);
        }
    }
}
