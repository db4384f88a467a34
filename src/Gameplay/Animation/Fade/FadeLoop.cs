/*
 * A looping fade: while its object is active, the sprite's alpha goes from From to To and back
 * again, each way in Duration seconds. HintActivator turns it on and off with its hint petal.
 */
using UnityEngine;

namespace Gameplay.Animation.Fade
{
    /// <summary>
    /// Loops the sprite's alpha between From and To for as long as the object is active; every
    /// activation starts again at From.
    /// </summary>
    public class FadeLoop : MonoBehaviour
    {
        public float Duration = 1.0f;

        public SpriteRenderer Sprite;

        [Range(0, 1)] public float From;
        [Range(0, 1)] public float To = 1f;

        private float _time;

        private void OnEnable()
        {
            _time = 0f;
            Sprite.color = new Color(1f, 1f, 1f, From);
        }

        private void Update()
        {
            _time += Time.deltaTime;

            // t runs 0..2 per cycle; past 1 it comes back down.
            var t = _time / Duration % 2f;
            if (t > 1f)
            {
                t = 2f - t;
            }
            Sprite.color = new Color(1f, 1f, 1f, Mathf.Lerp(From, To, t));
        }
    }
}
