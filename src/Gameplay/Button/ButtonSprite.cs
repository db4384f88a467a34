/*
 * Gives a sprite button idle, highlight and pushed looks through three optional SpriteRenderers,
 * driven by Unity mouse messages on the required Collider2D. OnEnable resets the button to idle.
 * Entering and leaving swap idle and highlight, and entering plays a hover sound. Both mouse down
 * and mouse up call OnMouseDownUp, which toggles IsPushed and flips each renderer, so a press
 * followed by its release cancels out. Subclasses hook in through the virtual OnMouseDown,
 * OnMouseUp and OnMouseDownUp.
 */
using UnityEngine;

namespace Gameplay.Button
{
    [RequireComponent(typeof(Collider2D))]
    public class ButtonSprite : MonoBehaviour
    {
        public SpriteRenderer IdleSprite;
        public SpriteRenderer HighlightSprite;
        public SpriteRenderer PushSprite;
        public ChapterOneSound onEnterSound;
        public ushort onEnterSoundId;
        public UISound overrideOnEnterUISound;

        /// <summary>
        /// True between mouse down and mouse up.
        /// </summary>
        protected bool IsPushed;

        protected void OnEnable()
        {
            IsPushed = false;
            if (IdleSprite)
            {
                Utils.Visible(IdleSprite);
                IdleSprite.enabled = true;
            }
            if (HighlightSprite)
            {
                Utils.Invisible(HighlightSprite);
                HighlightSprite.enabled = true;
            }
            if (PushSprite)
                Utils.Invisible(PushSprite);
        }

        public virtual void OnMouseDown()
        {
            OnMouseDownUp();
        }

        public virtual void OnMouseUp()
        {
            OnMouseDownUp();
        }

        protected void OnMouseEnter()
        {
            // Idle is hidden only when a highlight exists, so a button without one keeps its idle
            // sprite.
            if (IdleSprite && HighlightSprite)
                Utils.Invisible(IdleSprite);
            if (HighlightSprite)
                Utils.Visible(HighlightSprite);
            OnMouseEnterExit();
            // Uses the same sum rule as ButtonEvent: the offset enum member first, then the
            // override, then the default highlight sound.
            if ((ushort)onEnterSound + onEnterSoundId != 0)
                GameManager.PlaySound(onEnterSound + onEnterSoundId);
            else if (overrideOnEnterUISound != 0)
                GameManager.PlayUISound(overrideOnEnterUISound);
            else
                GameManager.PlayUISound(UISound.ButtonHighlight);
        }

        protected void OnMouseExit()
        {
            if (IdleSprite && HighlightSprite)
                Utils.Visible(IdleSprite);
            if (HighlightSprite)
                Utils.Invisible(HighlightSprite);
            OnMouseEnterExit();
        }

        private void OnMouseEnterExit()
        {
            // The push sprite is hidden only when the button is not pushed, so leaving while the
            // button is held keeps it shown.
            if (PushSprite && !IsPushed)
            {
                Utils.Invisible(PushSprite);
            }
        }

        protected virtual void OnMouseDownUp()
        {
            IsPushed = !IsPushed;
            if (IdleSprite)
                Utils.FlipRenderer(IdleSprite);
            if (HighlightSprite)
                Utils.FlipRenderer(HighlightSprite);
            if (PushSprite)
                Utils.FlipVisibility(PushSprite);
        }
    }
}
