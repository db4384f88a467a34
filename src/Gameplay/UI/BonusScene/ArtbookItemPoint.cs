/*
 * Toggles a hotspot's description panel and uses the group's blocksRaycasts as its shown state.
 * ShowDescription flips that state with a fade, while HideDescription clears it at once without
 * one.
 */
using UnityEngine;

namespace Gameplay.UI.BonusScene
{
    public class ArtbookItemPoint : MonoBehaviour
    {
        [SerializeField] private CanvasGroup  description;
        
        public void ShowDescription()
        {
            ShowHideCanvasGroup(description, !description.blocksRaycasts);
        }

        public void HideDescription()
        {
            description.blocksRaycasts = false;
            description.alpha = 0;
        }

        private void ShowHideCanvasGroup(CanvasGroup group, bool showFlag = true)
        {
            group.blocksRaycasts = showFlag;
            StartCoroutine(Utils.FadeCanvasGroup(showFlag, group));
        }
    }
}
