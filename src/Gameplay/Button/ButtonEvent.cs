/*
 * On a full click, invokes Event and then plays one sound. If onClickSound plus onClickSoundId is
 * nonzero, it plays that enum member, so a base of value 10 with id 3 plays member 13. Otherwise
 * it plays the override UI sound if one is set, or the default press sound.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Button
{
    public class ButtonEvent : ButtonSprite 
    {
        public UnityEvent Event;
        public ChapterOneSound onClickSound;
        public ushort onClickSoundId;
        public UISound overrideOnClickUISound;

        public void DisableCollider()
        {
            GetComponent<BoxCollider2D>().enabled = false;
        }
        
        public void OnMouseUpAsButton()
        {
            Event.Invoke();
            if ((ushort)onClickSound + onClickSoundId != 0)
                GameManager.PlaySound(onClickSound + onClickSoundId);
            else if (overrideOnClickUISound != 0)
                GameManager.PlayUISound(overrideOnClickUISound);
            else
                GameManager.PlayUISound(UISound.ButtonPress);
        }
    }
}
