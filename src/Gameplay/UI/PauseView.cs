/*
 * Pause overlay. Opening saves the current time scale and the locking zone's active state, then
 * forces the zone on and time to zero; closing restores both saved values.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.UI
{
    public class PauseView : MonoBehaviour
    {
        [SerializeField] private CanvasGroup pauseView;

        private float timeScale;
        private bool lockingZone;

        public bool IsActive => pauseView.blocksRaycasts;
        
        public void OpenView()
        {
            // This guard keeps a second OpenView call from overwriting the saved time scale with
            // zero.
            if (pauseView.blocksRaycasts)
            {
                return;
            }
            StartCoroutine(Utils.FadeCanvasGroup(true, pauseView, 10f));
            pauseView.blocksRaycasts = true;
            lockingZone = GameManager.Inventory.lockingZone.activeSelf;
            GameManager.Inventory.lockingZone.SetActive(true);
            timeScale = Time.timeScale;
            Time.timeScale = 0f;
        }
        
        /// <summary>
        /// There is no guard here, so a call on a closed view restores whatever values were last
        /// saved.
        /// </summary>
        public void CloseView()
        {
            StartCoroutine(Utils.FadeCanvasGroup(false, pauseView, 10f));
            pauseView.blocksRaycasts = false;
            Time.timeScale = timeScale;
            GameManager.Inventory.lockingZone.SetActive(lockingZone);
        }
    }
}
