/*
 * Holds one artbook page: its hotspot points, a full-screen image group and the button that hides
 * that image. ShowFullScreenImage toggles the image and the button together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.UI.BonusScene
{
    public class ArtbookViewItem : MonoBehaviour
    {
        [SerializeField] private List<ArtbookItemPoint> points;
        [SerializeField] private CanvasGroup fullScreenImage;
        [SerializeField] private GameObject hideButton;
        
        public void ShowFullScreenImage(bool showFlag)
        {
            ShowHideCanvasGroup(fullScreenImage, showFlag);
            hideButton.SetActive(showFlag);
        }

        public void HideDescription()
        {
            points.ForEach(p => p.HideDescription());
        }

        /// <summary>
        /// blocksRaycasts is set right away, so input follows the target state while the Utils fade
        /// coroutine runs on this component.
        /// </summary>
        private void ShowHideCanvasGroup(CanvasGroup group, bool showFlag = true)
        {
            group.blocksRaycasts = showFlag;
            StartCoroutine(Utils.FadeCanvasGroup(showFlag, group));
        }
    }
}
