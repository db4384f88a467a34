/*
 * Shows one board cell's mirror and reports clicks on it: OnMouseUpAsButton raises Action with
 * posX and posY, which GameMirrorRooftop treats as board coordinates. SetState hides the sprite
 * for -1, or shows it rotated 0 degrees for code 20 and 90 degrees for any other code. Two extra
 * renderers show the glow where a ray strikes either face. Awake must run before SetState or
 * Reset, because both use the cached SpriteRenderer.
 */
using System;
using Gameplay.Games.GameLyre;
using UnityEngine;

namespace Gameplay.Games.GameMirrorRooftop
{
    public class Partition : MonoBehaviour
    {
        
        public event Action<sbyte, sbyte> Action;

        /// <summary>
        /// These must equal this object's cell on the game board, since the game finds objects by
        /// these two values.
        /// </summary>
        public sbyte posX;
        public sbyte posY;
        
        [SerializeField] private SpriteRenderer firstCollisionSprite;
        [SerializeField] private SpriteRenderer secondCollisionSprite;

        private bool startState = true;
        private bool currentState;
        private SpriteRenderer sprite;

        private float secondStateRotation = 90f;
        private float firstStateRotation = 0f;

        private void Awake()
        {
            sprite = GetComponent<SpriteRenderer>();
            currentState = startState;
        }

        public void OnMouseUpAsButton()
        {
            Action?.Invoke(posX, posY);
        }

        public void Reset()
        {
            // Returns the object to a hidden, unrotated look at scale 1, undoing the 1.2 scale
            // used while it is lifted.
            transform.localRotation = Quaternion.Euler(0, 0, firstStateRotation);
            transform.localScale = new Vector3(1f, 1f, 1f);
            sprite.enabled = false;
            currentState = startState;
            DisableCollisionImages();
        }

        /// <summary>
        /// isFirst true shows the first glow and false the second; a null image leaves the renderer
        /// enabled but empty.
        /// </summary>
        public void SetCollisionSprite(bool isFirst, Sprite image)
        {
            // Neither branch turns off the other renderer, so a mirror struck on both faces shows
            // both glows until DisableCollisionImages, which CheckWin calls before each retrace.
            if (isFirst)
            {
                firstCollisionSprite.enabled = true;
                firstCollisionSprite.sprite = image;
            }
            else
            {
                secondCollisionSprite.enabled = true;
                secondCollisionSprite.sprite = image;
            }
        }

        public void DisableCollisionImages()
        {
            firstCollisionSprite.enabled = false;
            secondCollisionSprite.enabled = false;
        }

        public void SetState(sbyte state)
        {
            if (state == -1)
            {
                sprite.enabled = false;
                return;
            }
            sprite.enabled = true;
            transform.localRotation = Quaternion.Euler(0, 0, state == 20 ? firstStateRotation : secondStateRotation);
        }
    }
}
