/*
 * Plays a dialogue sequence. StartDialog blocks input and darkens the screen, and after 0.5 s it
 * fades the dark overlay out, turns on the dialog camera and shows the first line. Update then
 * calls NextDialog on each left click, but only once 1.5 s have passed since the last advance and
 * the pause view is not active. NextDialog hides the previous line, then writes and fades in the
 * next localized line. After the last line it fades the overlay back in, and 0.5 s later it
 * unblocks input, disables itself and the camera, and invokes onCompleteEvent.
 */
using GameSettings.Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Gameplay.GameText
{
    public class DialogController : MonoBehaviour
    {
        [System.Serializable]
        public struct DialogText
        {
            public Image textBg;
            public ushort speechId;
            public Text speechPlace;
        }
        
        public DialogText[] dialogs;
        public UnityEvent onCompleteEvent;
        public GameObject block;
        public GameObject mainBlock;
        public Camera dialogCamera;
        public Image dark;
        public GameObject bable;
        
        private bool _started;
        private bool _dialogStarted;
        /// <summary>
        /// Starts at -1 so the first NextDialog shows dialogs[0].
        /// </summary>
        private short _dialogIndex = -1;
        private float _time;
        
        private void Start()
        {
            // The overlay starts visible, and the first fade-out runs from full opacity.
            dark.enabled = true;
        }
        
        private void Update()
        {
            if (!_started)
                return;
            _time += Time.deltaTime;
            
            // _time also counts from the moment the first line appears, so clicks in the first 1.5
            // s of every line are ignored.
            if (Input.GetMouseButtonDown(0) && _time > 1.5f && !GameManager.Inventory.pauseView.IsActive)
            {
                _time = 0f;
                NextDialog();
            }
        }

        public void StartDialog()
        {
            // One-shot: _dialogStarted is never cleared, so later calls on this component do
            // nothing.
            if (_dialogStarted)
                return;
            _dialogStarted = true;

            block.SetActive(true);
            mainBlock.SetActive(true);
            GameManager.Inventory.inventoryBlock.SetActive(true);
            GameManager.GoingDark(true);
            
            // The first line appears 0.5 s after the screen starts going dark.
            StartCoroutine(Utils.DelayedAction(0.5f, () =>
            {
                bable.SetActive(false);
                StartCoroutine(Utils.FadeFromTo(1, 0f, dark, 0.5f, 0, null));
                dialogCamera.enabled = true;
                _started = true;
                NextDialog();
            }));
        }

        private void NextDialog()
        {
            _dialogIndex++;
            // Past the last entry, the sequence closes. _started is cleared at once, so Update
            // stops advancing during the closing fade.
            if (_dialogIndex >= dialogs.Length)
            {
                _started = false;
                StartCoroutine(Utils.FadeFromTo(0f, 1, dark, 0.5f, 0, null));
                StartCoroutine(Utils.DelayedAction(0.5f, () =>
                {
                    block.SetActive(false);
                    GameManager.Inventory.inventoryBlock.SetActive(false);
                    mainBlock.SetActive(false);
                    // Disabling the component stops Update, so clicks can no longer reach
                    // NextDialog.
                    enabled = false;
                    dialogCamera.enabled = false;
                    onCompleteEvent?.Invoke();
                    GameManager.GoingDark(false);
                }));
                return;
            }
            
            if (_dialogIndex > 0)
            {
                // When both lines use the same Text object, the old line is hidden instantly
                // rather than faded, because the code below refills that Text and fades it in. The
                // background is left visible in this case.
                if (dialogs[_dialogIndex - 1].speechPlace == dialogs[_dialogIndex].speechPlace)
                {
                    var c = dialogs[_dialogIndex - 1].speechPlace.color;
                    dialogs[_dialogIndex - 1].speechPlace.color = new Color(c.r, c.g, c.b, 0f);
                }
                else
                {
                    StartCoroutine(
                        Utils.FadeFromTo(1, 0f, dialogs[_dialogIndex - 1].speechPlace, 0.25f, 0, null));
                    if (dialogs[_dialogIndex - 1].textBg != null &&
                        dialogs[_dialogIndex - 1].textBg != dialogs[_dialogIndex].textBg)
                    {
                        StartCoroutine(Utils.FadeFromTo(1, 0f, dialogs[_dialogIndex - 1].textBg, 0.25f, 0, null));
                    }
                }
            }

            // A background that is already visible, for example one shared with the previous line,
            // is not faded in again.
            if (dialogs[_dialogIndex].textBg != null && dialogs[_dialogIndex].textBg.color.a == 0f)
            {
                StartCoroutine(Utils.FadeFromTo(0f, 1, dialogs[_dialogIndex].textBg, 0.25f, 0, null));
            }
            
            dialogs[_dialogIndex].speechPlace.text = DataManager.GetTranslate(dialogs[_dialogIndex].speechId);
            StartCoroutine(Utils.FadeFromTo(0f, 1, dialogs[_dialogIndex].speechPlace, 0.25f, 0, null));
        }
    }
}
