/*
 * Runs short tutorial sequences. Each sequence is a TutorialDictionary that maps a localized text
 * ID to an optional CanvasGroup to highlight. A Start*Tutorial method picks a dictionary, resets
 * the index, activates the object and calls PlayTutorial. Each PlayTutorial call shows one step
 * and advances _currentIndex. Later steps come from outside callers such as CloseBook and the
 * book-animation coroutines, or, for the first tutorial only, from one-shot event listeners. When
 * the index runs past the end, Deactivate slides the panel away and disables the object; once the
 * saved skip flag is set, PlayTutorial returns at once.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Gameplay.Logic;

namespace Gameplay
{
    public class Tutorial : MonoBehaviour
    {
        public CanvasGroup tutorialGroup;

        public RectTransform tutorialPanel;

        public Text tutorialText;
        
        public GameObject block;

        public TutorialDictionary firstTutorial;
        public TutorialDictionary secondTutorial;
        public TutorialDictionary thirdTutorial;
        public TutorialDictionary fourthTutorial;
        
        /// <summary>
        /// Index of the next step to show. Steps are read with ElementAt, so order follows the
        /// dictionary's enumeration order.
        /// </summary>
        private ushort _currentIndex;
        
        private TutorialDictionary _currentTutorial;
        private CanvasGroup _currentCanvasGroup;
        /// <summary>
        /// Set only by StartFirstTutorial; the event handlers advance steps only while it is true.
        /// </summary>
        private bool _firstTutorial;
        
        private void Start()
        {
            Camera cam = GetComponentInChildren<Camera>();
            // Clamps wider screens to 16:9 (1.7777778 is 16/9), so a 21:9 display with aspect
            // about 2.33 renders at 16:9.
            if (cam != null && cam.aspect > 1.78f)
            {
                cam.aspect = 1.7777778f;
            }
        }

        public void StartFirstTutorial()
        {
            // Returns when the started flag is saved; that flag is written only by
            // SetTutorialStartKey.
            if (Utils.GetBool(SaveKey.S1TutorialStarted.ToString()))
            {
                return;
            }

            // Each handler removes itself after its first call, so each of these four events can
            // advance the first tutorial at most once.
            EventManager.StartListening(MyEventType.ItemHintActivated.ToString(), ChekOnItemHint);
            EventManager.StartListening(MyEventType.HintClick.ToString(), ChekOnHint);
            EventManager.StartListening(MyEventType.HintDone.ToString(), ChekOnHintDone);
            EventManager.StartListening(MyEventType.ItemComplete.ToString(), ChekItemComplete);

            _currentTutorial = firstTutorial;
            _currentIndex = 0;
            gameObject.SetActive(true);

            _firstTutorial = true;
            PlayTutorial();
        }
        
        public void StartSecondTutorial()
        {
            if (Utils.GetBool(SaveKey.S1SkipTutorial.ToString()))
            {
                return;
            }

            // Turns the panel and its input back on, because Deactivate switched interactable and
            // raycast blocking off.
            tutorialPanel.gameObject.SetActive(true);
            tutorialGroup.interactable = true;
            tutorialGroup.blocksRaycasts = true;

            _currentTutorial = secondTutorial;
            _currentIndex = 0;
            gameObject.SetActive(true);
            
            _firstTutorial = false;
            PlayTutorial();
        }
        
        public void StartThirdTutorial()
        {
            if (Utils.GetBool(SaveKey.S1SkipTutorial.ToString()))
            {
                return;
            }

            tutorialPanel.gameObject.SetActive(true);
            tutorialGroup.interactable = true;
            tutorialGroup.blocksRaycasts = true;

            _currentTutorial = thirdTutorial;
            _currentIndex = 0;
            gameObject.SetActive(true);
            
            _firstTutorial = false;
            PlayTutorial();
        }
        
        public void StartFourthTutorial()
        {
            if (Utils.GetBool(SaveKey.S1SkipTutorial.ToString()))
            {
                return;
            }

            tutorialPanel.gameObject.SetActive(true);
            tutorialGroup.interactable = true;
            tutorialGroup.blocksRaycasts = true;

            _currentTutorial = fourthTutorial;
            _currentIndex = 0;
            gameObject.SetActive(true);
            
            _firstTutorial = false;
            PlayTutorial();
        }

        public void PlayTutorial()
        {
            if (Utils.GetBool(SaveKey.S1SkipTutorial.ToString()))
            {
                return;
            }
            
            // Calls that arrive after the delayed disable in Deactivate are ignored.
            if (!gameObject.activeSelf)
            {
                return;
            }
            
            // The call after the last step closes the tutorial, so a three-step dictionary takes
            // four calls: three steps, then Deactivate.
            if (_currentTutorial == null || _currentIndex >= _currentTutorial.Count)
            {
                Deactivate();
                return;
            }

            _currentCanvasGroup = _currentTutorial.ElementAt(_currentIndex).Value;
            ushort textId = _currentTutorial.ElementAt(_currentIndex).Key;

            // Steps with these text IDs hide the inventory block; every other step shows it.
            if (textId == 295 || textId == 297 || textId == 300 || textId == 303 || textId == 304)
            {
                GameManager.Inventory.inventoryBlock.SetActive(false);
            }
            else
            {
                GameManager.Inventory.inventoryBlock.SetActive(true);
            }

            // The first step sets its text at once with no fade and slides the panel up from y 540
            // to 642.
            if (_currentIndex == 0)
            {
                tutorialText.text = GameSettings.Localization.DataManager.GetTranslate(textId);

                if (_currentCanvasGroup != null)
                {
                    StartCoroutine(Utils.FadeCanvasGroup(true, _currentCanvasGroup, 10f));
                    ActivateCanvasGroup(_currentCanvasGroup);
                }

                // On the first step the index advances at once; on later steps it advances inside
                // the delayed action.
                _currentIndex++;
                
                block.SetActive(true);

                const float duration = 1f;
                const float startYPos = 540f;
                const float targetYPos = 642f;
                StartCoroutine(Utils.MoveGObjAlongY(startYPos, tutorialPanel, 0f, duration, targetYPos));
            }
            else
            {
                // A later step fades the old text out over 0.1 s, fades out the previous step's
                // group and stops it blocking raycasts, then swaps the text and fades it back in.
                StartCoroutine(Utils.FadeFromTo(1f, 0f, tutorialText, 0.1f));
                if (_currentTutorial.ElementAt(_currentIndex - 1).Value != null)
                {
                    StartCoroutine(Utils.FadeCanvasGroup(false, _currentTutorial.ElementAt(_currentIndex - 1).Value,
                        10f));
                    ActivateCanvasGroup(_currentTutorial.ElementAt(_currentIndex - 1).Value, false);
                }

                if (_currentCanvasGroup != null)
                {
                    ActivateCanvasGroup(_currentCanvasGroup);
                }
                else
                {
                    // A step with no group turns block off.
                    block.SetActive(false);
                }

                StartCoroutine(Utils.DelayedAction(0.1f, () =>
                {
                    tutorialText.text = GameSettings.Localization.DataManager.GetTranslate(textId);
                    StartCoroutine(Utils.FadeFromTo(0f, 1f, tutorialText, 0.1f));
                    if (_currentCanvasGroup != null)
                    {
                        StartCoroutine(Utils.FadeCanvasGroup(true, _currentCanvasGroup, 10f));
                    }

                    // The index only advances here, after the 0.1 s delay, so a second call inside
                    // that window reads the same index and shows the same step again.
                    _currentIndex++;
                }, true));
            }
        }

        public void Deactivate()
        {
            // Switches off block, the inventory block and tutorial input at once, but the object
            // stays active until the slide back from 642 to 540 has run.
            block.SetActive(false);
            GameManager.Inventory.inventoryBlock.SetActive(false);
            tutorialGroup.interactable = false;
            tutorialGroup.blocksRaycasts = false;
            if (_currentCanvasGroup != null)
            {
                ActivateCanvasGroup(_currentCanvasGroup, false);
                StartCoroutine(Utils.FadeCanvasGroup(false, _currentCanvasGroup, 10f));
            }

            const float duration = 0f;
            const float startYPos = 642f;
            const float targetYPos = 540f;
            StartCoroutine(Utils.MoveGObjAlongY(startYPos, tutorialPanel, 0.5f, 1f, targetYPos));
            // Disables the object after 1.5 s, which equals the 0.5 and 1 values passed to the
            // slide.
            StartCoroutine(Utils.DelayedAction(duration + 1.5f, () =>
            {
                gameObject.SetActive(false);
            }, true));
        }

        public void Skip()
        {
            // The flag is saved before Deactivate runs, so every later PlayTutorial call and
            // skip-guarded entry point returns early.
            Utils.SetBool(SaveKey.S1SkipTutorial.ToString(), true);
            Deactivate();
        }

        public void CloseBook()
        {
            if (Utils.GetBool(SaveKey.S1SkipTutorial.ToString()))
            {
                return;
            }
            GameManager.Inventory.CloseBook();
           
            PlayTutorial();
        }
        
        public void PlayBookAnimation()
        {
            if (Utils.GetBool(SaveKey.S1SkipTutorial.ToString()))
            {
                return;
            }
            StartCoroutine(BookAnimation());
        }
        private IEnumerator BookAnimation()
        {
            GameManager.Inventory.PlayIllustrationAnimation(0, false);
            PlayTutorial();
            // Shows one step now and the next one 7 s later; BookAnimation2 uses the same pattern
            // with a 5 s gap.
            yield return new WaitForSeconds(7f);
            PlayTutorial();
        }
        
        public void PlayBookAnimation2()
        {
            if (Utils.GetBool(SaveKey.S1SkipTutorial.ToString()))
            {
                return;
            }
            
            StartCoroutine(BookAnimation2());
        }

        public void SetTutorialStartKey()
        {
            Utils.SetBool(SaveKey.S1TutorialStarted.ToString(), true);
        }
        
        private IEnumerator BookAnimation2()
        {
            PlayTutorial();
            GameManager.Inventory.OpenPuzzle();
            yield return new WaitForSeconds(5f);
            PlayTutorial();
        }
        
        /// <summary>
        /// Raycast blocking changes at once, but interactable becomes true only 1 s later, so the
        /// group's controls do not respond during the fade-in. Deactivating leaves interactable as
        /// it is.
        /// </summary>
        private void ActivateCanvasGroup(CanvasGroup group, bool activate = true)
        {
            if (activate)
            {
                StartCoroutine(Utils.DelayedAction(1f, () => { group.interactable = true; }, true));
            }
            group.blocksRaycasts = activate;
        }
        
        private void ChekOnItemHint()
        {
            if (gameObject.activeSelf && _firstTutorial)
            {
                // Waits 1 s before advancing, while the other three handlers advance at once.
                StartCoroutine(Utils.DelayedAction(1f, PlayTutorial,true));
            }
            // Unsubscribes even when no step was played, so an event fired while the tutorial is
            // inactive still uses up this listener.
            EventManager.StopListening(MyEventType.ItemHintActivated.ToString(), ChekOnItemHint);
        }
        
        private void ChekOnHint()
        {
            if (gameObject.activeSelf && _firstTutorial)
            {
                PlayTutorial();
            }
            EventManager.StopListening(MyEventType.HintClick.ToString(), ChekOnHint);
        }
        
        private void ChekOnHintDone()
        {
            if (gameObject.activeSelf && _firstTutorial)
            {
                PlayTutorial();
            }
            EventManager.StopListening(MyEventType.HintDone.ToString(), ChekOnHintDone);
        }
        
        private void ChekItemComplete()
        {
            if (gameObject.activeSelf && _firstTutorial)
            {
                PlayTutorial();
            }
            EventManager.StopListening(MyEventType.ItemComplete.ToString(), ChekItemComplete);
        }
    }
}
