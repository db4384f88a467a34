/*
 * Drifts a cloud leftward in local space at a random speed and wraps it back to RightBorder when
 * it reaches LeftBorder.x.
 */
using UnityEngine;

namespace Gameplay.Animation
{
    public class CloudAnimation : MonoBehaviour
    {
        public Vector2 LeftBorder;
        public Vector2 RightBorder;

        private float _speed;

        private void Start()
        {
            // Spawns at least 10 units inside each border, so the clouds start spread out.
            transform.localPosition = new Vector3(Random.Range(LeftBorder.x + 10, RightBorder.x - 10), transform.localPosition.y, 0);
            _speed = Random.value;
            // Speed ends up in [1, 2]; scaled by 0.25, that is 0.25 to 0.5 units per second.
            _speed++;
        }

        private void Update()
        {
            transform.Translate(Vector3.left * Time.deltaTime * _speed * .25f);
            var position = transform.localPosition;
            if (position.x.CompareTo(LeftBorder.x) <= 0)
            {
                // The Vector2 to Vector3 conversion sets z to 0 and also takes RightBorder.y.
                transform.localPosition = RightBorder;
            }
        }
    }
}
