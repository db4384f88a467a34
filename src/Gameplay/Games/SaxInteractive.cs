/*
 * Runs a sax puzzle in which the player repeats note sequences, one melodyRules entry per round.
 * PressNote checks each press against the current melody by position, moving ahead on a match and
 * starting over on a miss. A finished melody arms the bellows and turns off the lever.
 * PressBellows fires that round's completeEvents entry and turns the lever back on while rounds
 * remain. Replay plays the current melody through the animation. After the last melody, _replaying
 * stays set and notes are ignored.
 */
using System;
using Gameplay.Animation;
using Gameplay.Logic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Gameplay.Games
{
    public class SaxInteractive : MonoBehaviour
    {
        [Serializable]
        public struct Melody
        {
            public ushort[] notes;
        }
        
        public Transform[] notesTriggers;
        public Melody[] melodyRules;
        public UnityEvent[] completeEvents;
        public BoxCollider2D leverCollider;
        public BoxCollider2D bellowsCollider;

        public SimpleSpineAnimControl saxAnimation;

        /// <summary>
        /// Per-note lock held for the 1.25 s its animation plays, so the same note cannot register
        /// twice in that window.
        /// </summary>
        private readonly bool[] _processFlags = new bool[5];
        /// <summary>
        /// Index of the melody being played, which also equals the number of completed rounds.
        /// </summary>
        private ushort _winCounter;
        private bool _replaying;
        private bool _bellowsReady;
        /// <summary>
        /// How many notes of the current melody have been matched in a row.
        /// </summary>
        private ushort _pressCount;
        
        /// <summary>
        /// Round action waiting for PressBellows to invoke it.
        /// </summary>
        private UnityEngine.Events.UnityAction _action;

        public void PressNote(int noteIndex)
        {
            if (_bellowsReady)
            {
                return;
            }
            if (_replaying)
            {
                return;
            }
            GameManager.PlaySound(ChapterOneSound.НажатиеНаГриб);
            // Ignores indexes out of range, notes still locked, and presses beyond the melody's
            // length.
            if (noteIndex >= 0 && noteIndex < notesTriggers.Length && !_processFlags[noteIndex] && _pressCount < melodyRules[_winCounter].notes.Length)
            {
                _processFlags[noteIndex] = true;
                
                // Melodies store 1-based notes, so index 0 matches a stored 1. Example: for melody
                // {2, 1, 3}, pressing indexes 1 then 0 brings _pressCount to 2, and a wrong third
                // press resets it to 0.
                if (melodyRules[_winCounter].notes[_pressCount] == (noteIndex + 1))
                {
                    saxAnimation.AnimAfterPlayAnim = "idle1";
                    saxAnimation.PlayAnimation("action" + (noteIndex + 1));
                    
                    StartCoroutine(Utils.DelayedAction(1.25f, () => { _processFlags[noteIndex] = false; }));
                    
                    _pressCount++;
                }
                else
                {
                    saxAnimation.AnimAfterPlayAnim = "idle1";
                    saxAnimation.PlayAnimation("reaction" + (noteIndex + 1));
                    
                    StartCoroutine(Utils.DelayedAction(1.25f, () => { _processFlags[noteIndex] = false; }));
                    
                    _pressCount = 0;
                }

                if (_pressCount == melodyRules[_winCounter].notes.Length)
                {
                    // Runs at 1.26 s, just after the last note's 1.25 s lock has been released.
                    StartCoroutine(Utils.DelayedAction(1.26f, () =>
                    {
                        _pressCount = 0;
                        _winCounter++;

                        if (_winCounter - 1 < completeEvents.Length)
                        {
                            _bellowsReady = true;
                            bellowsCollider.enabled = true;
                            leverCollider.enabled = false;
                            saxAnimation.SetLoopAnimation("idle2");
                            GameManager.PlaySound(ChapterOneSound.НадуваниеШарика);
                            // Reads _winCounter only when invoked; it cannot change before then,
                            // because notes are ignored while _bellowsReady is set.
                            _action = () =>
                            {
                                completeEvents[_winCounter - 1]?.Invoke();
                            };
                        }
                        // After the final melody, _replaying stays true, so PressNote keeps
                        // returning early.
                        if (_winCounter >= melodyRules.Length)
                        {
                            _replaying = true;
                        }
                    }));
                    
                }
            }
        }

        public void PressBellows()
        {
            GameManager.PlaySound(ChapterOneSound.ВыстрелПалкой);
            _bellowsReady = false;
            bellowsCollider.enabled = false;
            // The lever comes back only if more melodies remain.
            leverCollider.enabled = _winCounter < melodyRules.Length;
            _action?.Invoke();
        }

        /// <summary>
        /// Plays the lever animation, then after 1 s plays each note of the current melody at 1.25
        /// s intervals, and unlocks input and the lever once the last note's slot ends.
        /// </summary>
        public void Replay()
        {
            GameManager.PlaySound(ChapterOneSound.НажатиеНаРычаг);
            saxAnimation.PlayAnimation("action");
            leverCollider.enabled = false;
            _replaying = true;
            
            StartCoroutine(Utils.DelayedAction(1f, () =>
            {
                float summaryTime = 0;
                // Indexes by _winCounter; the bellows leave the lever off after the last melody.
                ushort[] notes = melodyRules[_winCounter].notes;
                foreach (var note in notes)
                {
                    StartCoroutine(Utils.DelayedAction(summaryTime, () =>
                    {
                        saxAnimation.PlayAnimation("action" + (note));
                    }));
                    summaryTime += 1.25f;
                }

                StartCoroutine(Utils.DelayedAction(summaryTime, () =>
                {
                    _replaying = false;
                    leverCollider.enabled = true;
                    saxAnimation.SetLoopAnimation("idle1");
                }));
            }));
        }
    }
}
