/*
 * Obsolete pause panel: enabling it stops game time and shows the buttons that suit the current
 * scene, and disabling it restores a time scale of 1. OnOk saves through GameManager, shows the
 * load screen and, after a delay, loads scene 1 and hides the panel.
 */
using Gameplay.Logic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameSettings
{
    [System.Obsolete]
    public class Options : MonoBehaviour
    {
        public GameObject toMenuButton;
        public GameObject continueButton;
        public GameObject continueButton2;

        private void OnDisable()
        {
            Time.timeScale = 1;
        }

        private void OnEnable()
        {
            // Build index 1 is the scene that SplashLoader loads after the splash, and there only
            // continueButton2 is shown.
            toMenuButton.SetActive(SceneManager.GetActiveScene().buildIndex != 1);
            continueButton.SetActive(SceneManager.GetActiveScene().buildIndex != 1);
            continueButton2.SetActive(SceneManager.GetActiveScene().buildIndex == 1);

            Time.timeScale = 0;
        }

        public void OnOk()
        {
            GameManager.SaveGame();
            GameManager.ShowLoadScreen(true);

            StartCoroutine(Utils.DelayedAction(0.5f, () =>
            {
                SceneManager.LoadScene(1);
                gameObject.SetActive(false);
            }, true));
        }

        //gui item to cancel changes
        public void OnCancel()
        {
            //Cancel saving. Deactivate gameobject
            gameObject.SetActive(false);
        }

        public void OnFullScreen()
        {
            Screen.fullScreen = !Screen.fullScreen;
        }

        public void OnSystemCursor()
        {
            // The flag is toggled before the event fires, so handlers of the event, which is
            // raised by the enum's name string, read the new value.
            Utils.IsSystemCursor = !Utils.IsSystemCursor;
            EventManager.TriggerEvent(MyEventType.SystemCursorСhange.ToString());
        }
    }
}
