/*
 * A swap puzzle over four roses, where each rose has one fork sprite per possible position and
 * positions[rose] holds which fork that rose shows. SelectRose takes two picks, and SwapForks
 * animates the exchange and swaps the two entries. After 0.9 seconds it unlocks input and runs
 * CheckWin. A rose that already shows its winning fork ignores selection, so once solved it never
 * moves. CheckWin fades in that rose's overlay once and raises winEvent when all four match.
 * roses, rosesSprites and winningPositions need at least four entries each.
 */
using System.Linq;
using Gameplay.Games.Util;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games
{
    public class TuningforkInteractive : MonoBehaviour
    {
        public UnityEvent       winEvent;
        [SerializeField] private Rose[] roses;
        [SerializeField] private SpriteRenderer[] rosesSprites;
        [SerializeField] private int[]            winningPositions;

        /// <summary>
        /// Starts as the identity; a rose whose winning entry equals its start value is locked from
        /// the beginning, though its overlay appears only after the check that follows the first
        /// swap.
        /// </summary>
        private int[]    positions = {0, 1, 2, 3}; // id of fork | forks positions from top to bottom
        private sbyte    previousRose = -1;        // id of chosen fork before second chosen fork
        private bool     animationIsPlaying;

        /// <summary>
        /// One flag per rose, so each overlay fade and activation sound happens once.
        /// </summary>
        readonly bool[] _correctSpriteShown = {false, false, false, false};

        [System.Serializable]
        public struct Rose
        {
            public SpriteRenderer[] forks;
        }

        public void SelectRose(int id)
        {
            // ыбор слова после окончания анимации
            if (animationIsPlaying)
                return;
            
            // This check comes before either pick branch, so a solved rose can be neither the
            // first nor the second choice.
            if (positions[id] == winningPositions[id])
                return;

            // выбор первого слова
            if (previousRose == -1)
            {
                previousRose = (sbyte) id;
                roses[previousRose].forks[positions[previousRose]].transform.localScale = new Vector3(1.2f, 1.2f, 1);
                GameManager.PlaySound(ChapterOneSound.ВыборКамертона);
            }
            // выбор второго слова
            else
            {
                roses[previousRose].forks[positions[previousRose]].transform.localScale = new Vector3(1, 1, 1);
                if (previousRose != id)
                {
                    SwapForks((sbyte)id, previousRose);
                }
                else
                {
                    GameManager.PlaySound(ChapterOneSound.ВыборКамертона);
                }

                previousRose = -1;
            }
        }

        public void EnableFinalForks()
        {
            // Changes the display only: every fork turns transparent, then each rose's winning
            // fork turns white, while positions and the overlays keep their state.
            roses.ToList().ForEach(rose =>
            {
                rose.forks.ToList().ForEach(fork =>
                {
                    fork.color = Color.clear;
                });
            });
            
            for (ushort i = 0; i < winningPositions.Length; i++)
            {
                roses[i].forks[winningPositions[i]].color = Color.white;
            }
        }

        private void SwapForks(sbyte id1, sbyte id2)
        {
            GameManager.PlaySound(ChapterOneSound.ПоменятьМестамиКамертоны);
            animationIsPlaying = true;
            
            // 1) swap
            // 2) write changes in positions
            // 3) return sprites to default positions
            // 4) check if overlays are already shown or not. if are not, enable overlays
            
            var sprite1 = roses[id1].forks[positions[id1]];
            // sprite1 and sprite2 are the forks visible now; sprite3 and sprite4 are hidden forks
            // of the same roses at the other rose's index, and they are the ones shown once
            // positions is swapped.
            var sprite2 = roses[id2].forks[positions[id2]];
            var sprite3 = roses[id1].forks[positions[id2]]; // to position path
            var sprite4 = roses[id2].forks[positions[id1]]; // to position path

            var sprite1localPos = sprite1.transform.localPosition;
            var sprite2localPos = sprite2.transform.localPosition;
            var sprite1localRot = sprite1.transform.localRotation;
            var sprite2localRot = sprite2.transform.localRotation;

            // Over 0.5 s each visible fork moves to the pose of its counterpart on the other rose,
            // so the forks seem to cross over.
            StartCoroutine(Utils.MoveFromTo(sprite1.transform.localPosition, sprite4.transform.localPosition, sprite1.transform, .5f));
            StartCoroutine(Utils.RotateFromTo(sprite1.transform, sprite1.transform.eulerAngles.z, sprite4.transform.eulerAngles.z, .5f));

            StartCoroutine(Utils.MoveFromTo(sprite2.transform.localPosition, sprite3.transform.localPosition, sprite2.transform, .5f));
            StartCoroutine(Utils.RotateFromTo(sprite2.transform, sprite2.transform.eulerAngles.z, sprite3.transform.eulerAngles.z, .5f));

            // At 0.5 s the moving forks fade out; at 0.7 s, while still hidden, they snap back to
            // their saved poses and the replacement forks fade in.
            StartCoroutine(Utils.DelayedAction(.5f, delegate
            {
                StartCoroutine(Utils.FadeFromTo(sprite1, Color.clear, .2f));
                StartCoroutine(Utils.FadeFromTo(sprite2, Color.clear, .2f));
            }));
            StartCoroutine(Utils.DelayedAction(.7f, delegate
            {
                sprite1.transform.localPosition = sprite1localPos;
                sprite2.transform.localPosition = sprite2localPos;
                
                sprite1.transform.localRotation = sprite1localRot;
                sprite2.transform.localRotation = sprite2localRot;
                StartCoroutine(Utils.FadeFromTo(sprite3, Color.white, .2f));
                StartCoroutine(Utils.FadeFromTo(sprite4, Color.white, .2f));
            }));

            // Write position changes
            var temp = positions[id1];
            // The swap happens at once, not after the animation, because the lambdas use sprites
            // picked before it. Example: {0,1,2,3}, swapping roses 0 and 2, becomes {2,1,0,3}, so
            // rose 0 now shows forks[2].
            positions[id1] = positions[id2];
            positions[id2] = temp;
            
            StartCoroutine(Utils.DelayedAction(.9f, delegate
            {
                animationIsPlaying = false;
                CheckWin();
            }));
        }

        private void CheckWin()
        {
            var win = true;
            
            for (ushort i = 0; i < positions.Length; i++)
            {
                if (positions[i] != winningPositions[i])
                {
                    win = false;
                } 
                else // if correct, show overlay
                {
                    if (!_correctSpriteShown[i])
                    {
                        StartCoroutine(Utils.FadeFromTo(rosesSprites[i], Color.white, .5f));
                        GameManager.PlaySound(ChapterOneSound.АктивацияРозы);
                        _correctSpriteShown[i] = true;   
                    }
                }
            }

            // win stays true only if every rose matched; overlays for matched roses still appear
            // when other roses fail.
            if (win)
            {
                winEvent?.Invoke();
            }
        }
    }
}
