/*
 * Runs a star-sequence puzzle: after any first star, each next star must have an id one higher,
 * and selecting the star whose id equals stars.Length ends the attempt. If every star is selected
 * at that point the puzzle is won; otherwise the attempt resets. A wrong star turns off all star
 * colliders and shows its mistake mark for 0.3 seconds before Reset clears the marks and turns the
 * colliders back on.
 */
using System.Collections;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;


using Gameplay.Games;

namespace Gameplay.Games.GameZoomCode
{
    public class GameZoomCode : AbstractGame
    {
        public UnityEvent winEvent; // Ивент, который будет вызван при победе

        [SerializeField]
        GameObject moonOff, moonOn, chainClosed, chainOpen;

        [SerializeField]
        Star[] stars;

        Star currentStar;


        public void SelectedStar(Star star)
        {
            if (currentStar != null)
            {
                // Any star is accepted first; after that, only the id one above the last one
                // passes. Example: after 3, only 4.
                if (star.id != currentStar.id + 1)
                {
                    Mistake(star);
                    return;
                }
            }

            currentStar = star;
            currentStar.Select(true);

            if (currentStar.id == stars.Length)
            {
                CheckWin();
                return;
            }

            GameManager.PlaySound(ChapterOneSound.ВыборЗвезды);
        }


        public void StartWinAnim()
        {
            StartCoroutine(WinAnim());
        }


        void Mistake(Star star)
        {
            GameManager.PlaySound(ChapterOneSound.НеправильнаяСледующаяЗвезда);

            stars.ToList().ForEach(s => s.DisableCollider(false));

            star.Mistake(true);

            StartCoroutine(Utils.DelayedAction(0.3f, Reset));
        }

        void CheckWin()
        {
            // A sequence started partway reaches the last id with earlier stars unselected, as
            // with 3, 4, 5 of five stars, and is reset.
            if (stars.All(s => s.isSelected))
            {
                Win();
                return;
            }

            GameManager.PlaySound(ChapterOneSound.СобраныНеВсеЗвезды);

            Reset();
        }


        /// <summary>
        /// Runs only through StartWinAnim: slides moonOff for 0.7 seconds, fades moonOn to white
        /// over 0.3 seconds, then swaps the chain objects.
        /// </summary>
        IEnumerator WinAnim()
        {
            StartCoroutine(Utils.MoveFromTo(moonOff.transform.localPosition, new Vector3(0.875f, 2.67f), moonOff.transform, 0.7f));
            yield return new WaitForSeconds(0.7f);

            StartCoroutine(Utils.FadeFromTo(moonOn.GetComponent<SpriteRenderer>(), Color.white, 0.3f));
            yield return new WaitForSeconds(0.3f);

            chainClosed.SetActive(false);
            chainOpen.SetActive(true);
        }


        protected override void Win()
        {
            base.Win();

            stars.ToList().ForEach(star => star.DisableCollider(false));

            if (winEvent != null)
                winEvent.Invoke();
        }

        public override void Reset()
        {
            stars.ToList().ForEach(s => s.Select(false));
            stars.ToList().ForEach(s => s.Mistake(false));
            stars.ToList().ForEach(s => s.DisableCollider(true));

            currentStar = null;
        }


        protected override void Skip()
        {
            base.Skip();
            Win();
        }
    }
}
