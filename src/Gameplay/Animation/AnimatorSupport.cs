/*
 * Sets a named bool parameter on the assigned Animator to true or false, through one-argument
 * string methods that events can call.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Animation
{
    public class AnimatorSupport : MonoBehaviour
    {
        public Animator animator;

        public void SetBoolTrue(string boolName)
        {
            animator.SetBool(boolName, true);
        }
        
        public void SetBoolFalse(string boolName)
        {
            animator.SetBool(boolName, false);
        }
    }
}
