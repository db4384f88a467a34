/*
 * Plays the credits animation from the start and closes the view through the State event, either
 * once the "Authors" clip length has passed or when CloseView is called early.
 */
using System.Collections;
using Gameplay.Logic;
using UnityEngine;

namespace Gameplay.UI
{
    public class AuthorsView : MonoBehaviour
    {
        [SerializeField] private UnityEngine.Animation contentAnimation;
        [SerializeField] private State closeView;

        public void Show()
        {
            contentAnimation.Stop();
            contentAnimation.Play();
            StartCoroutine(SpaceChecker(contentAnimation["Authors"].clip.length));
        }

        public void CloseView()
        {
            // Stops the timer so it cannot raise the close event a second time.
            StopAllCoroutines();
            contentAnimation.Stop();
            closeView.InvokeEvent(true);
        }

        private IEnumerator SpaceChecker(float duration)
        {
            float t = 0f;
            while (t < duration)
            {
                // Uses scaled time, so the timer stops while Time.timeScale is zero.
                t += Time.deltaTime;
                yield return null;
            }
            contentAnimation.Stop();
            closeView.InvokeEvent(true);
        }
    }
}
