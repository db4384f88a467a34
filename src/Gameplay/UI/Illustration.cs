/*
 * Book panel that shows story pictures one page at a time. _storyId selects the page, and the
 * saved flags decide whether the picture or the locked panel appears. The animation methods run
 * IllustrationItem reveals, mark each revealed page unlocked, and then open the last revealed
 * page. A static field keeps the first instance and destroys later ones.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.UI
{
    public class Illustration : MonoBehaviour
    {
        public Sprite[] storyPicList;
        public IllustrationItem[] illustrationItemList;
        public Image storyPic;
        public UnityEngine.UI.Button toLeftButton;
        public UnityEngine.UI.Button toRightButton;
        public CanvasGroup panel;
        public CanvasGroup storyLockedPanel;
        public CanvasGroup puzzleBackground;

        private static Illustration _instance;
        private byte _storyId;

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
            else if (_instance != this)
            {
                Debug.Log("There is more than one instance of Illustration class!");
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Relies on CheckButtons disabling the arrow at each end to keep _storyId inside
        /// storyPicList.
        /// </summary>
        public void NextPage(bool isNext)
        {
            if (isNext)
            {
                _storyId++;
            }
            else
            {
                _storyId--;
            }                
            
            GameManager.PlayUISound(UISound.BookPageScroll);
            Initialization();
        }
        
        public void OpenPanel()
        {
            Initialization();
            StartCoroutine(Utils.FadeCanvasGroup(true, panel, 10f));
            StartCoroutine(Utils.FadeCanvasGroup(false, puzzleBackground, 10f));
            panel.blocksRaycasts = true;
            // On an open where illustration 0 is still locked and no locking zone is active, shows
            // the locking zone and, after 1 s, plays illustration 0, which hides the zone again
            // when it finishes.
            if (!Utils.IllustrationsSaveData[0] && !GameManager.Inventory.LockingZoneIsActive)
            {
                GameManager.Inventory.HideLockingZone(true);
                StartCoroutine(Utils.DelayedAction(1f, () =>
                {
                    PlayIllustrationAnimation(0, true);
                }, true));
            }
        }
        
        public void ClosePanel()
        {
            // Closes only when the panel is almost fully visible (alpha within 0.1 of 1) or still
            // blocks raycasts, so repeated close calls on a hidden panel start no fades.
            if (Math.Abs(panel.alpha - 1) < 0.1f || panel.blocksRaycasts)
            {
                StartCoroutine(Utils.FadeCanvasGroup(false, panel, 10f));
                StartCoroutine(Utils.FadeCanvasGroup(true, puzzleBackground, 10f));
                panel.blocksRaycasts = false;
            }
        }
        
        public void PlayIllustrationAnimation(byte id, bool autoHideLockingZone)
        {
            // Hides the picture and the locked panel while the reveal plays; the callback shows
            // the picture again without a fade.
            storyLockedPanel.alpha = 0;
            storyPic.gameObject.SetActive(false);
            illustrationItemList[id].PlayIllustrationAnimation(() =>
            {
                Utils.IllustrationsSaveData[id] = true;
                storyPic.gameObject.SetActive(true);
                _storyId = id;
                Initialization(false);
                if (autoHideLockingZone)
                {
                    GameManager.Inventory.HideLockingZone(false);
                }
            });
        }

        public void PlayIllustrationsAnimation(byte startId, byte finId)
        {
            storyLockedPanel.alpha = 0;
            storyPic.gameObject.SetActive(false);
            PlayIllustrationsAnimations(startId, finId);
        }

        /// <summary>
        /// Chains reveals through callbacks: startId 2 and finId 4 play items 2, 3 and 4 in turn,
        /// unlock each one, then show page 4.
        /// </summary>
        private void PlayIllustrationsAnimations(byte startId, byte finId)
        {
            illustrationItemList[startId].PlayIllustrationAnimation(() =>
            {
                Utils.IllustrationsSaveData[startId] = true;
                if (startId == finId)
                {
                    storyPic.gameObject.SetActive(true);
                    _storyId = startId;
                    Initialization(false);
                    GameManager.Inventory.HideLockingZone(false);
                }
                else
                {
                    PlayIllustrationsAnimations((byte)(startId + 1), finId);
                }
            });
        }

        private void Initialization(bool useAnimation = true)
        {
            CheckButtons();

            // Every page change first makes the picture fully transparent and hides the locked
            // panel.
            storyPic.color = new Color(1, 1, 1, 0);
            storyLockedPanel.alpha = 0;

            if (Utils.IllustrationsSaveData[_storyId])
            {
                storyPic.sprite = storyPicList[_storyId];
                // Stops every coroutine on this component, including a locked-panel fade still in
                // progress, before the picture fades in.
                StopAllCoroutines();
                if (useAnimation)
                {
                    StartCoroutine(Utils.FadeFromTo(0f, 1f, storyPic, 0.1f));
                }
                else
                {
                    storyPic.color = Color.white;
                }
            }
            else
            {
                StartCoroutine(Utils.FadeCanvasGroup(true, storyLockedPanel, 10f));
            }
        }

        /// <summary>
        /// The left arrow is disabled on page 0 and the right arrow on the last page; the final
        /// assignment decides the right arrow in every case.
        /// </summary>
        private void CheckButtons()
        {
            if (_storyId == 0)
            {
                toLeftButton.interactable = false;
            }
            else
            {
                toRightButton.interactable = true;
                toLeftButton.interactable = true;
            }

            toRightButton.interactable =
                !(_storyId == storyPicList.Length - 1);
        }
    }
}
