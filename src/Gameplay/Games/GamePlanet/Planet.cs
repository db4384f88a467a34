/*
 * Holds one planet's grid position ids and type, records its starting id and coordinates on Start,
 * and restores them on Reset.
 */
using UnityEngine;

namespace Gameplay.Games.GamePlanet
{
    public class Planet : MonoBehaviour
    {
        private Collider2D collider;

        public int startPositionId;
        public int winPositionId;
        public Vector3 startPosition;
        public int type;
        public int currentPositionId;


        void Start()
        {
            currentPositionId = startPositionId;
            startPosition = transform.localPosition;
            collider = GetComponent<Collider2D>();
        }

        public void Reset()
        {
            transform.localPosition = startPosition;
            currentPositionId = startPositionId;
            DisableCollider(true);
        }

        /// <summary>
        /// The argument is written straight to enabled, so calling with no argument switches the
        /// collider off.
        /// </summary>
        public void DisableCollider(bool disableFlag = false)
        {
            collider.enabled = disableFlag;
        }

        public void SetPosition(Vector3 position)
        {
            transform.localPosition = position;
        }
    }
}
