/*
 * Shows one collectible hint pickup per location and respawns pickups as they are collected, up to
 * a cap. On Start, ActivateAll picks one hint object from each location's list. Each HintFly event
 * raises the shared Utils.HintNo counter, which is capped at HintNum, and hides the current
 * location's hints. Below the cap, one new hint is shown in that location after SpawnTime seconds.
 * At the cap, every hint is hidden and pending respawns are cancelled. A HintDone event resets the
 * counter and, after the same delay, shows one hint in every location again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Gameplay.Animation.Fade;
using Gameplay.Logic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Gameplay.Hint
{
    public class HintActivator: MonoBehaviour
    {
        [System.Serializable]
        public struct HintCollectLists
        {
            public GameObject[] HintsToCollect;
        }
        
        /// <summary>
        /// One entry per location, in location order; ActivateOne reads entry locationNo - 1, so
        /// entry 0 belongs to location 1.
        /// </summary>
        public List<HintCollectLists> HintLists;

        private const int HintNum = 5;
        private const float SpawnTime = 15;
        /// <summary>
        /// Index of the last hint shown in each location, with -1 meaning none yet; ActivateAll
        /// rebuilds it before any ActivateOne call reads it.
        /// </summary>
        private int[] _previousRandomList;

        private void Start()
        {
            // When the active scene has build index 2, the first location shows its first hint
            // instead of a random one.
            if (SceneManager.GetActiveScene().buildIndex == 2)
            {
                ActivateAll(true);   
            }
            else
            {
                ActivateAll();
            }
        }

        private void OnEnable()
        {
            EventManager.StartListening(MyEventType.HintFly.ToString(), Activate);
            EventManager.StartListening(MyEventType.HintDone.ToString(), RestoreHints);
        }

        private void OnDisable()
        {
            EventManager.StopListening(MyEventType.HintFly.ToString(), Activate);
            EventManager.StopListening(MyEventType.HintDone.ToString(), RestoreHints);
        }

        private void ActivateAll(bool isFirstTime = false)
        {
            // Once HintNum hints have been counted, nothing is shown until RestoreHints puts the
            // counter back to 0.
            if(Utils.HintNo >= HintNum)
                return;
            
            _previousRandomList = new int[HintLists.Count];
            
            for (var i = 0; i < HintLists.Count; i++)
            {
                _previousRandomList[i] = -1;
                ActivateOne(i + 1, isFirstTime);
            }
        }

        private void Activate()
        {
            // Example: a count of 4 becomes 5, which equals HintNum, so everything is hidden and
            // no respawn is scheduled; the clamp keeps further events from pushing the count past
            // 5.
            Utils.HintNo++;
            if (Utils.HintNo > HintNum)
                Utils.HintNo = HintNum;
            
            // Hides every hint in the current location, not only the one that was collected.
            DeactivateOne();

            if (Utils.HintNo == HintNum)
            {
                Deactivate();
            }
            else
            {
                StartCoroutine(Wait(SpawnTime));
            }
        }
        
        private void ActivateOne(int locationNo, bool isFirstTime = false)
        {
            // locationNo is 1-based, matching Utils.LocationNo.
            var hints = HintLists[locationNo - 1].HintsToCollect;
            
            var rand = Random.Range(0, hints.Length);
            
            // First time activate first item
            if (isFirstTime && locationNo == 1)
            {
                rand = 0;
            }
            else
            {
                // Keeps the same hint from showing twice in a row: with 3 hints and a previous
                // index of 2, a roll of 2 becomes 3 and wraps to 0. With a single hint, the wrap
                // lands back on 0.
                if (rand == _previousRandomList[locationNo - 1])
                {
                    rand++;
                    if (rand == hints.Length)
                        rand = 0;
                }
            }
            _previousRandomList[locationNo - 1] = rand;
            
            hints[rand].GetComponent<FadeTo>().FadeFromToExecute();
            hints[rand].GetComponentInChildren<FadeLoop>(true).gameObject.SetActive(true);
            hints[rand].GetComponent<PuzzleClick>().EnableCollider();
        }

        private void RestoreHints()
        {
            Utils.HintNo = 0;
            StartCoroutine(WaitAndRestore(SpawnTime));
        }

        private void Deactivate()
        {
            // Cancels pending Wait and WaitAndRestore coroutines, so no hint reappears after the
            // cap is reached.
            StopAllCoroutines();
            
            foreach (var hintLists in HintLists)
            {
                foreach (var e in hintLists.HintsToCollect)
                {
                    e.GetComponent<FadeTo>().ForceInvisible();
                    e.GetComponentInChildren<FadeLoop>(true).gameObject.SetActive(false);
                    e.GetComponent<BoxCollider2D>().enabled = false;
                }
            }
        }
        
        private void DeactivateOne()
        {
            HintLists[Utils.LocationNo - 1].HintsToCollect.ToList().ForEach(hint =>
            {
                hint.GetComponent<FadeTo>().ForceInvisible();
                hint.GetComponentInChildren<FadeLoop>(true).gameObject.SetActive(false);
                hint.GetComponent<BoxCollider2D>().enabled = false;
            });
        }
        
        private IEnumerator Wait(float t)
        {
            // The location is read before the delay, so the respawn goes to the location where the
            // event fired even if the player has moved since.
            var sceneNo = Utils.LocationNo;
            yield return new WaitForSeconds(t);
            ActivateOne(sceneNo);
        }
        
        private IEnumerator WaitAndRestore(float t)
        {
            yield return new WaitForSeconds(t);
            // ActivateAll resets every previous index to -1, so after a restore no hint index is
            // excluded from the roll.
            ActivateAll();
        }
    }
}
