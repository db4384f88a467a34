/*
 * Fills one notification entry with a sprite plus a title and description translated from their
 * string IDs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.UI
{
    public class AchievementsNotificationItem : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] private Text titleText;
        [SerializeField] private Text descriptionText;

        public void Init(Sprite sprite, short titleId, short descriptionId)
        {
            image.sprite = sprite;
            titleText.text = GameSettings.Localization.DataManager.GetTranslate(titleId);
            descriptionText.text = GameSettings.Localization.DataManager.GetTranslate(descriptionId);
        }
    }
}
