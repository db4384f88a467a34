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
        /// sprite1 is the unlocked image and is shown until Activate is called.
        /// </summary>
        public void Init(Sprite sprite1, Sprite sprite2, short titleId, short descriptionId)
        {
            image.sprite = sprite1;
            setTitleText.stringId = titleId;
            setDescriptionText.stringId = descriptionId;
            activeImage = sprite1;
            inactiveImage = sprite2;
        }

        public void Activate(bool flag)
        {
            image.sprite = flag ? activeImage : inactiveImage;            
        }
    }
}
