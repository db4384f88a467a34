/*
 * A circle piece that remembers its starting slot, position and rotation, and shows one of three
 * sprites for its state: dark when unsolved, light when it is in its target slot, and the main
 * sprite when it is also unrotated. Position is judged by ids set from outside, comparing
 * currentPositionId with targetPositionId, while rotation is read from the transform. Start must
 * run before Reset or SetCondition, because it caches the collider and the renderer.
 */
using UnityEngine;

namespace Gameplay.Games.GameZoomMap
{
    public class Circle : MonoBehaviour
    {
        private Quaternion startRotation;
        private Collider2D collider;
        private SpriteRenderer spriteRenderer;
        public SpriteRenderer spriteRendererLight;
        public SpriteRenderer spriteRendererDark;
        
        public Vector3 startPosition;
        public int startPositionId;
        public int targetPositionId;
        public int currentPositionId;

        void Start()
        {
            currentPositionId = startPositionId;
            startPosition = transform.localPosition;
            startRotation = transform.localRotation;
            collider = GetComponent<Collider2D>();
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// True when the local z angle reads below 0.01 degrees.
        /// </summary>
        private bool CheckWinRotation()
        {
            return Mathf.Abs(transform.localRotation.eulerAngles.z) < 0.01f;
        }

        public void Reset()
        {
            currentPositionId = startPositionId;
            transform.localPosition = startPosition;
            transform.localRotation = startRotation;
            transform.localScale = new Vector3(1, 1, 1);
            // Passing true enables the collider, because DisableCollider assigns the flag to
            // enabled as it is.
            DisableCollider(true);
            Lower();
            SetCondition(1);
        }

        public bool CheckWinPosition()
        {
            return currentPositionId == targetPositionId;
        }

        public bool CheckWin()
        {
            return CheckWinPosition() && CheckWinRotation();
        }

        public void SetPosition(Vector3 position)
        {
            transform.localPosition = position;
        }

        public void Raise()
        {
            // Draws the dark sprite one sorting step higher than Lower does.
            spriteRendererDark.sortingOrder = 6;
        }

        public void Lower()
        {
            spriteRendererDark.sortingOrder = 5;
        }

        public void DisableCollider(bool disableFlag = false)
        {
            collider.enabled = disableFlag;
        }

        public void CheckCondition()
        {
            // When neither check passes, the sprite shown stays as it is.
            if (CheckWin())
            {
                SetCondition(3);
            }
            else if (CheckWinPosition())
            {
                SetCondition(2);
            }
        }
        
        public void SetCondition(ushort id)
        {
            // All three are hidden first so that exactly one shows; an id other than 1, 2 or 3
            // leaves none of them visible.
            spriteRenderer.enabled = false;
            spriteRendererLight.enabled = false;
            spriteRendererDark.enabled = false;
            
            switch (id)
            {
                case 1:
                    spriteRendererDark.enabled = true;
                    break;
                case 2:
                    spriteRendererLight.enabled = true;
                    break;
                case 3:
                    spriteRenderer.enabled = true;
                    break;
            }
        }
    }
}
