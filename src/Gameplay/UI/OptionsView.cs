/*
 * Toggles the options overlay. It stops game time while the overlay is open and hooks Esc to close
 * it. The volume sliders push values to GameManager only while the view is open, so when
 * UpdateSlidersValues sets the sliders on a closed view, no volume is applied and no sound plays.
 */
using Gameplay.Logic;
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.UI
{
    public class OptionsView : MonoBehaviour
    {
        [SerializeField] private CanvasGroup optionsView;
        [SerializeField] private GameObject toMenuButton;
        [SerializeField] private Slider soundSlider;
        [SerializeField] private Slider musicSlider;

        private Coroutine soundVolumeChange;
        
        public void UpdateSlidersValues()
        {
            soundSlider.value = Utils.SoundVolume;
            musicSlider.value = Utils.MusicVolume;
        }
        
        public void OpenView(bool isGameScene)
        {
            // Whether the view opens or closes depends only on blocksRaycasts.
            if (!optionsView.blocksRaycasts)
            {
                toMenuButton.SetActive(isGameScene);
                StartCoroutine(Utils.FadeCanvasGroup(true, optionsView, 10f));
                optionsView.blocksRaycasts = true;
                Time.timeScale = 0f;
                // The Esc handler is added on open and removed on close, so it is never subscribed
                // twice.
                GameManager.pressedESC += OnEscPressed;
            }
            else
            {
                GameManager.pressedESC -= OnEscPressed;
                StartCoroutine(Utils.FadeCanvasGroup(false, optionsView, 10f));
                optionsView.blocksRaycasts = false;
                // Always restores a time scale of 1, whatever it was before opening.
                Time.timeScale = 1f;
                EventManager.TriggerEvent(MyEventType.ClosedOptions.ToString());
            }
        }

        public void OnFullScreen()
        {
            Screen.fullScreen = !Screen.fullScreen;
        }

        public void OnSystemCursor()
        {
            Utils.IsSystemCursor = !Utils.IsSystemCursor;
            EventManager.TriggerEvent(MyEventType.SystemCursorСhange.ToString());
        }

        public void OnOk()
        {
            GameManager.SaveGame();
            GameManager.LoadMainMenu();
            GameManager.Inventory.inventoryBlock.SetActive(false);
        }

        public void OnSoundVolumeChange()
        {
            if (optionsView.blocksRaycasts)
            {
                if (soundVolumeChange != null)
                {
                    StopCoroutine(soundVolumeChange);
                }
                // Each change cancels the pending sound and restarts the 0.2 s delay, so a quick
                // drag plays the slider sound once, after the last change.
                soundVolumeChange = StartCoroutine(Utils.DelayedAction(0.2f, () =>
                {
                    GameManager.PlaySound(ChapterOneSound.ЗвукПолзунка);
                }, true));
                GameManager.SetSoundVolume(soundSlider.value);
            }
        }
        
        public void OnMusicVolumeChange()
        {
            if (optionsView.blocksRaycasts)
            {
                GameManager.SetMusicVolume(musicSlider.value);
            }
        }

        private void OnEscPressed()
        {
            // Esc closes the view through the inventory's Options call rather than calling
            // OpenView directly.
            GameManager.Inventory.Options(false);
        }
    }
}
