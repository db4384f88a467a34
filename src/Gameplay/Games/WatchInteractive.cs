/*
 * Six stands each have one numeral sprite per value, and positions[stand] holds which one shows.
 * SelectStand takes a pick and then a neighbouring pick. SwapNumerals swaps the two entries and
 * cross-fades the sprites, and after 0.8 seconds it unlocks input and runs CheckWin, which raises
 * winEvent when every stand matches winningPositions. Unlike the roses, matched stands stay
 * selectable and there are no overlays.
 */
using System;
using System.Linq;
using Gameplay.Games.Util;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games
{
    public class WatchInteractive : MonoBehaviour
    {
        public UnityEvent       winEvent;
        [SerializeField] private Stand[] stands;
        [SerializeField] private int[]            winningPositions;

        private int[]    positions = {2, 4, 0, 5, 1, 3}; // id of stand | numeral shown on it
        private sbyte    previousStand = -1;        // id of chosen stand before second chosen stand
        private bool     animationIsPlaying;

        [System.Serializable]
        public struct Stand
        {
            public SpriteRenderer[] numeral;
        }

        public void SelectStand(int id)
        {
            // ыбор слова после окончания анимации
            if (animationIsPlaying)
                return;

            // With a stand already picked, a stand more than one away is ignored and the pick
            // stays. For example, with stand 2 picked, stand 4 does nothing, stand 3 swaps, and
            // stand 2 cancels.
            if (previousStand != -1 && Math.Abs(previousStand - id) > 1)
                return;
            
            // выбор второго слова
            if (previousStand != -1)
            {
                stands[previousStand].numeral[positions[previousStand]].transform.localScale = new Vector3(1, 1, 1);
                if (previousStand != id)
                {
                    SwapNumerals((sbyte)id, previousStand);
                }
                else
                {
                    GameManager.PlaySound(ChapterOneSound.ВыборЦифры);
                }

                previousStand = -1;
            }
            // выбор первого слова
            else
            {
                previousStand = (sbyte) id;
                // The 1.2 scale marks the picked numeral until the second pick restores it.
                stands[previousStand].numeral[positions[previousStand]].transform.localScale = new Vector3(1.2f, 1.2f, 1);
                GameManager.PlaySound(ChapterOneSound.ВыборЦифры);
            }
        }

        public void EnableFinalNumerals()
        {
            // Changes the display only: hides every numeral and shows each stand's winning one,
            // leaving positions unchanged.
            stands.ToList().ForEach(stand =>
            {
                stand.numeral.ToList().ForEach(numeral => { numeral.color = Color.clear; });
            });
            
            for (ushort i = 0; i < winningPositions.Length; i++)
            {
                stands[i].numeral[winningPositions[i]].color = Color.white;
            }
        }

        private void SwapNumerals(sbyte id1, sbyte id2)
        {
            GameManager.PlaySound(ChapterOneSound.ПоменятьМестамиЦифры);
            animationIsPlaying = true;

            var sprite1 = stands[id1].numeral[positions[id1]];
            var sprite2 = stands[id2].numeral[positions[id2]];
            // Taken before positions is swapped, so sprite3 and sprite4 are the numerals each
            // stand shows afterwards.
            var sprite3 = stands[id1].numeral[positions[id2]]; // to position path
            var sprite4 = stands[id2].numeral[positions[id1]]; // to position path

            // Example: {2,4,0,5,1,3}, swapping stands 0 and 1, becomes {4,2,0,5,1,3}.
            var temp = positions[id1];
            positions[id1] = positions[id2];
            positions[id2] = temp;

            StartCoroutine(Utils.FadeFromTo(sprite1, Color.clear, .4f));
            StartCoroutine(Utils.FadeFromTo(sprite2, Color.clear, .4f));

            StartCoroutine(Utils.DelayedAction(.4f, delegate
            {
                StartCoroutine(Utils.FadeFromTo(sprite3, Color.white, .4f));
                StartCoroutine(Utils.FadeFromTo(sprite4, Color.white, .4f));
            }));
            
            // The fade-out takes 0.4 s and the fade-in 0.4 s more, so input unlocks once both have
            // finished.
            StartCoroutine(Utils.DelayedAction(.8f, delegate
            {
                animationIsPlaying = false;
                CheckWin();
            }));
        }

        private void CheckWin()
        {
            var win = true;
            
            for (ushort i = 0; i < positions.Length; i++)
                if (positions[i] != winningPositions[i])
                    win = false;

            if (win)
                winEvent?.Invoke();
        }
    }
}
