/*
 * Drives the bonus scene's main menu and routes ESC to whichever button is registered as the
 * current close button. The play button is unlocked from Utils.SceneNo, and the menu fades between
 * itself and sub-panels. Sub-panels call SetCloseButton when they open, and ResetCloseButton goes
 * back to the quit button. Every change of close button blocks ESC for 0.4 seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using UnityEngine.EventSystems;

namespace Gameplay.UI.BonusScene
{
    public class BonusSceneMenu : MonoBehaviour
    {
        [SerializeField] private CanvasGroup bonusSceneMainMenu;

        [SerializeField] private UnityEngine.UI.Button playButton;
        [SerializeField] private Text playButtonText;
        [SerializeField] private GameObject playButtonTooltip;
        [SerializeField] private Image lockClosed;
        [SerializeField] private Image lockOpen; 
        
        [SerializeField] private UnityEngine.UI.Button quitButton;

        [SerializeField] private List<SkeletonAnimation> mainAnimations;

        private UnityEngine.UI.Button currentCloseButton;
        private bool closeButtonBlocker;
        private Coroutine closeButtonBlockerCoroutine;

        private void Start()
        {
            // The play button, its event trigger and its text colour are enabled only when SceneNo
            // equals 5. Otherwise the closed lock and the tooltip are shown.
            var isCompletedTheGame = Utils.SceneNo == 5;
            playButton.interactable = isCompletedTheGame;
            playButton.GetComponent<EventTrigger>().enabled = isCompletedTheGame;
            lockClosed.enabled = !isCompletedTheGame;
            // Color takes 0..1 floats: the byte values are divided by 255.
            playButtonText.color = isCompletedTheGame ? new Color(0, 252 / 255f, 1, 1) : new Color(236 / 255f, 236 / 255f, 236 / 255f, 1);
            playButtonTooltip.gameObject.SetActive(!isCompletedTheGame);
            
            GameManager.pressedESC += OnEscPressed;
                
            ResetCloseButton();
        }

        public void PlayGame()
        {
            // Stops further clicks on the main menu before the scene change is requested.
            bonusSceneMainMenu.blocksRaycasts = false;
            GameManager.PlayGame();
        }

        public void CloseScene()
        {
            bonusSceneMainMenu.blocksRaycasts = false;
            GameManager.LoadMainMenu();
        }

        public void HideCanvasGroup(CanvasGroup group)
        {
            // Clears the UI selection so no button of the panel being left stays selected.
            EventSystem.current.SetSelectedGameObject(null);

            ShowHideCanvasGroup(group, false);
            // The main menu and its Spine animations fade back in 0.2 seconds after the sub-panel
            // starts fading out.
            StartCoroutine(Utils.DelayedAction(0.2f, () =>
            {
                ShowHideCanvasGroup(bonusSceneMainMenu);
                mainAnimations.ForEach(a => StartCoroutine(Utils.FadeFromTo(0, 1, a)));
            }));
        }

        public void ShowCanvasGroup(CanvasGroup group)
        {
            EventSystem.current.SetSelectedGameObject(null);

            ShowHideCanvasGroup(bonusSceneMainMenu, false);
            mainAnimations.ForEach(a => StartCoroutine(Utils.FadeFromTo(1, 0, a)));
            StartCoroutine(Utils.DelayedAction(0.2f, () =>
            {
                ShowHideCanvasGroup(group);
            }));
        }

        public void PlayUIButtonSound(bool press)
        {
            GameManager.PlayUISound(press ? UISound.ButtonPress : UISound.ButtonHighlight);
        }

        public void SetCloseButton(UnityEngine.UI.Button button)
        {
            currentCloseButton = button;
            BlockCloseButton();
        }

        public void ResetCloseButton()
        {
            currentCloseButton = quitButton;
            BlockCloseButton();
        }

        /// <summary>
        /// Stops any running timer before starting a new one, so repeated calls keep ESC blocked
        /// for 0.4 seconds after the latest call.
        /// </summary>
        private void BlockCloseButton()
        {
            closeButtonBlocker = true;
            if (closeButtonBlockerCoroutine != null) StopCoroutine(closeButtonBlockerCoroutine);
            closeButtonBlockerCoroutine = StartCoroutine(Utils.DelayedAction(0.4f, () => closeButtonBlocker = false));
        }

        void OnEscPressed()
        {
            // Invokes the registered button's onClick as if it were clicked. Nothing happens while
            // the blocker is set or when no button is registered.
            if (currentCloseButton != null && !closeButtonBlocker)
                currentCloseButton.onClick.Invoke();
        }

        private void OnDestroy()
        {
            // Removes the handler from the static ESC event so it is not called on this destroyed
            // menu.
            GameManager.pressedESC -= OnEscPressed;
        }
        
        private void ShowHideCanvasGroup(CanvasGroup group, bool showFlag = true)
        {
            group.blocksRaycasts = showFlag;
            StartCoroutine(Utils.FadeCanvasGroup(showFlag, group));
        }
    }
}
