/*
 * Fades a SpriteRenderer's alpha between From and To. It uses Utils.FadeFromTo on enable and its
 * own coroutine on request, and that coroutine can follow scaled or unscaled time.
 */
using UnityEngine;

namespace Gameplay.Animation.Fade
{
    public class FadeTo : MonoBehaviour
    {
        public float FadeDuration = 1.0f;
        public bool IsTimeScaled = true;
        public bool PlayOnStart = true;

        public SpriteRenderer Sprite;

        [Range(0, 1)] public float From;
        [Range(0, 1)] public float To;

        private void OnEnable()
        {
            if (PlayOnStart == false) return;

            StartCoroutine(Utils.FadeFromTo(From, To, Sprite, FadeDuration, 0.5f));

        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Chains fades: the previous target becomes the start, so calling with 0.2 after fading to
        /// 1 fades from 1 to 0.2.
        /// </summary>
        public void SetToExecute(float newTo)
        {
            From = To;
            To = newTo;
            
            FadeFromToExecute();
        }

        public void FadeToFromExecute()
        {
            StartCoroutine(FadeFromTo(To, From));
        }
        
        public void FadeFromToExecute()
        {
            StartCoroutine(FadeFromTo(From, To));
        }
        
        public void FadeToFromExecute(float delayTime)
        {
            StartCoroutine(FadeFromTo(To, From, delayTime));
        }
        
        public void FadeFromToExecute(float delayTime)
        {
            StartCoroutine(FadeFromTo(From, To, delayTime));
        }

        public void ForceInvisible()
        {
            StopAllCoroutines();
            Utils.Invisible(Sprite);
        }

        private System.Collections.IEnumerator FadeFromTo(float from, float to, float delayTime = 0f)
        {
            yield return new WaitForSeconds(delayTime);

            var t = 0f;

            while (t <= 1.0f)
            {
                // Each frame rewrites the whole colour, so RGB is reset to white. t advances by
                // frame time over FadeDuration, so a 2-second fade at 0.02 seconds per frame takes
                // about 100 frames.
                Sprite.color = new Color(1f, 1f, 1f, Mathf.Lerp(from, to, t));
                if (IsTimeScaled)
                {
                    t += Time.deltaTime / FadeDuration;
                }
                else
                {
                    t += Time.unscaledDeltaTime / FadeDuration;
                }

                yield return null;
            }

            // t usually overshoots 1 on the last step, so the exact target alpha is set after the
            // loop.
            Sprite.color = new Color(1f, 1f, 1f, to);
        }
    }
}
