/*
 * Runs a half-second move-and-scale between StartPosition and EndPosition through
 * Utils.SubAnimation, forward or reversed, then snaps to the exact final pose. Execute stops every
 * coroutine on this component before starting the chosen one, and both coroutines share _time.
 */
using System.Collections;
using UnityEngine;

namespace Gameplay.Animation
{
    public class ScaleAnimation : MonoBehaviour
    {
        public Vector2 StartPosition;
        public Vector2 EndPosition;

        private float _time = 0;

        /// <summary>
        /// Calling Execute while a run is active stops that run and starts over.
        /// </summary>
        public void Execute(bool isScaleIn = true)
        {
            StopAllCoroutines();
            _time = 0;
            if (isScaleIn)
            {
                StartCoroutine(ScaleAndTransfer());
                return;
            }
            
            StartCoroutine(ScaleAndTransferReversed());
        }

        /// <summary>
        /// Ends at StartPosition with scale zero.
        /// </summary>
        private IEnumerator ScaleAndTransferReversed()
        {
            while (_time <= 1f)
            {
                Utils.SubAnimation(gameObject, StartPosition, EndPosition, _time, isReverseAnim: true);

                // Advances by twice deltaTime, so going from 0 to 1 takes about 0.5 s.
                _time += Time.deltaTime * 2;
                yield return null;
            }
            
            gameObject.transform.localPosition = StartPosition;
            gameObject.transform.localScale = Vector3.zero;
        }

        /// <summary>
        /// Ends at EndPosition with scale one.
        /// </summary>
        private IEnumerator ScaleAndTransfer()
        {
            while (_time <= 1f)
            {
                Utils.SubAnimation(this.gameObject, StartPosition, EndPosition, _time, isReverseAnim: false);

                _time += Time.deltaTime * 2;
                yield return null;
            }
            
            gameObject.transform.localPosition = EndPosition;
            gameObject.transform.localScale = Vector3.one;
        }
    }
}
