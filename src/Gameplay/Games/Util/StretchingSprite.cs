/*
 * Draws a band between two points by stretching one of two sprite instances: the forward one from
 * StartPosition to EndPosition, the backward one from EndPosition to StartPosition. Init lays both
 * along the full span. Each frame, while the object holding EndPosition is on the cursor, the
 * forward band runs from StartPosition to the active point. Otherwise, while the object holding
 * StartPosition is on the cursor, the backward band runs from EndPosition to it. SwitchDirection
 * keeps only one renderer visible.
 */
using UnityEngine;

namespace Gameplay.Games.Util
{
    public class StretchingSprite : MonoBehaviour
    {
        /// <summary>
        /// Sprite length in world units at x scale 1; Stretch divides the span by it, so a span of
        /// 4.5 with a length of 9 gives x scale 0.5.
        /// </summary>
        public float      SpriteLength = 9;
        public GameObject SpriteForwardPrefab;
        public GameObject SpriteBackwardPrefab;
        public Transform  StartPosition;
        public Transform  EndPosition;
        public Transform  ActivePosition;

        private GameObject _spriteForward;
        private GameObject _spriteBackward;

        private bool _switchDirection; //          false: StartObj is actived | true: EndObj is actived

        private void Awake()
        {
            _spriteBackward = Instantiate(SpriteBackwardPrefab);
            _spriteBackward.transform.SetParent(transform);
            _spriteBackward.transform.localPosition = Vector3.zero;
            _spriteBackward.GetComponent<SpriteRenderer>().enabled = false;

            _spriteForward = Instantiate(SpriteForwardPrefab);
            _spriteForward.transform.SetParent(transform);
            _spriteForward.transform.localPosition = Vector3.zero;

            Init();
        }

        private void Update()
        {
            if (EndPosition.parent.GetComponent<TakeAndUseObj>().IsOnCursor())
            {
                if (_switchDirection)
                {
                    SwitchDirection();
                }
                // Adding the camera position makes ActivePosition act as an offset from the
                // camera.
                Stretch(_spriteForward.transform, StartPosition.position, ActivePosition.position + Camera.main.transform.position, false);
            }
            else
            {
                if (!StartPosition.parent.GetComponent<TakeAndUseObj>().IsOnCursor()) return;

                if (!_switchDirection)
                {
                    SwitchDirection();
                }

                Stretch(_spriteBackward.transform, EndPosition.position, ActivePosition.position + Camera.main.transform.position,  true);
            }
        }

        public void Init()
        {
            Stretch(_spriteForward.transform, StartPosition.position, EndPosition.position, false);
            Stretch(_spriteBackward.transform, EndPosition.position, StartPosition.position, true);
        }

        private void Stretch(Transform stretchingSprite, Vector2 startPosition, Vector2 endPosition, bool directionFlag)
        {
            var   vec = endPosition - startPosition;
            // Turns local up along vec; the extra +90 degrees then lays local +x along it, and -90
            // lays local -x along it. Because Vector2 drops z, the sprite sits at z 0.
            var  rot = Quaternion.LookRotation(Vector3.forward, vec);
            stretchingSprite.position = (Vector3) startPosition;
            var mod = 1f;
            if (directionFlag) mod = -1f;
            stretchingSprite.localRotation = rot * Quaternion.Euler(0, 0, 90 * mod);
            stretchingSprite.localScale    = new Vector3(vec.magnitude / SpriteLength, 0.4f, 1);
        }

        private void SwitchDirection()
        {
            _spriteForward.GetComponent<SpriteRenderer>().enabled = _switchDirection;
            _spriteBackward.GetComponent<SpriteRenderer>().enabled = !_switchDirection;
            _switchDirection = !_switchDirection;
        } 
    }
}
