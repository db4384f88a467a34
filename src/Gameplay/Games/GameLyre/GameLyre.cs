/*
 * Runs a sequence puzzle. Each stone press launches the bubble with the same index, and presses
 * that follow sequence light one seaweed light per step until the whole sequence is entered and
 * the game is won. A pressed stone's collider stays off until its bubble reports the end of its
 * flight, so it cannot be pressed again mid-flight. The stone id indexes buttons and bubbles,
 * while the step count indexes sequence and seaweedLights, so seaweedLights needs at least
 * sequence.Length entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games.GameLyre
{
    public class GameLyre : AbstractGame
    {
        public UnityEvent winEvent;
        [SerializeField] private ushort[] sequence;
        [SerializeField] private List<Bubble> bubbles;
        [SerializeField] private List<Collider2D> buttons;
        [SerializeField] private List<GameObject> seaweedLights;
        
        private ushort _pressCount = 0;
        
        private void Start()
        {
            bubbles.ForEach(bubble => bubble.Action += EndOfAnimation);
        }

        public void SelectStone(int id)
        {
            // Once the full sequence is entered, further presses are ignored until Reset sets the
            // count back to zero.
            if (_pressCount == sequence.Length) return;
            
            buttons[id].enabled = false;
            bubbles[id].PlayAnimation();
            // Example with sequence {2, 0, 1}: pressing 2 lights light 0 and makes the count 1.
            // Pressing 1 next misses, so the count returns to 0, and that 1 is not taken as a new
            // first step.
            if (sequence[_pressCount] == id)
            {
                // Only the light for the step just completed stays on.
                seaweedLights.ForEach(l => l.SetActive(false));
                seaweedLights[_pressCount].SetActive(true);
                _pressCount++;
                if (_pressCount == sequence.Length)
                {
                    Win();
                    return;
                }
            }
            else
            {
                _pressCount = 0;
                seaweedLights.ForEach(l => l.SetActive(false));
                GameManager.PlaySound(ChapterOneSound.СбросКомбинацииМИЛира);
            }
        }

        private void EndOfAnimation(int id)
        {
            buttons[id].enabled = true;
        }

        public override void Reset()
        {
            _pressCount = 0;
            // This is needed because StopAnimation halts bubbles before they raise Action, so
            // EndOfAnimation would never re-enable their buttons.
            buttons.ForEach(button => button.enabled = true);
            bubbles.ForEach(bubble => bubble.StopAnimation());
            seaweedLights.ForEach(l => l.SetActive(false));
        }

        private void OnDestroy()
        {
            bubbles.ForEach(bubble => bubble.Action -= EndOfAnimation);
        }

        protected override void Win()
        {
            base.Win();
            winEvent?.Invoke();
        }

        protected override void Skip()
        {
            base.Skip();
            Win();
        }
    }
}
