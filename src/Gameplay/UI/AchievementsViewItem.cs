/*
 * One achievement entry. It sets the string IDs on two SetText components and keeps both sprites,
 * so Activate can switch between the unlocked and locked images.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.UI
{
    public class AchievementsViewItem : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] private GameSettings.Localization.SetText setTitleText;
        [SerializeField] private GameSettings.Localization.SetText setDescriptionText;

        private Sprite activeImage;
        private Sprite inactiveImage;

        /// <summary>
        /// activeSprite is the unlocked image and is shown until Activate is called.
        /// </summary>
        public void Init(Sprite activeSprite, Sprite inactiveSprite, short titleId, short descriptionId)
        {
            image.sprite = activeSprite;
            setTitleText.stringId = titleId;
            setDescriptionText.stringId = descriptionId;
            activeImage = activeSprite;
            inactiveImage = inactiveSprite;
        }

        public void Activate(bool flag)
        {
            // A true flag shows the unlocked sprite, a false flag the locked one.
            image.sprite = flag ? activeImage : inactiveImage;            
        }
    }
}
