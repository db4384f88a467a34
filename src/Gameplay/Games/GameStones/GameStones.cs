/*
 * Runs a stone-moving puzzle: Stone and Cell objects raise their Action event on click, and
 * GameStones subscribes in Start and unsubscribes in OnDestroy. A click selects or deselects a
 * stone; a later click on a free, linked cell starts a one-second move during which
 * animationIsPlaying blocks input. After the move, CheckWin asks every stone whether it sits on
 * its target line. Randomize scatters the stones over distinct cells at start and on Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games.GameStones
{
    /// <summary>
    /// Clickable board cell; its id is the value a stone's id takes while the stone stands on it.
    /// </summary>
    public class Cell : MonoBehaviour
    {
        public int id;

        public event Action<Cell> Action;

        void OnMouseUpAsButton()
        {
            Action?.Invoke(this);
        }
    }

    public class GameStones : AbstractGame
    {
        public UnityEvent winEvent; // Ивент, который будет вызван при победе

        [SerializeField]
        List<Stone> stones;
        [SerializeField]
        List<Cell> cells;

        Stone selectedStone;
        bool animationIsPlaying;

        void Start()
        {
            stones.ForEach(stone => stone.Action += SelectStone);
            cells.ForEach(cell => cell.Action += SelectCell);

            Randomize();
        }

        void SelectStone(Stone stone)
        {
            if (animationIsPlaying)
                return;

            if (selectedStone != null)
            {
                selectedStone.Highlight(false);

                if (selectedStone == stone)
                {
                    selectedStone = null;
                    GameManager.PlaySound(ChapterOneSound.ОтменаЭлементаМИКамни);
                    return;
                }
            }

            selectedStone = stone;
            selectedStone.Highlight(true);
            GameManager.PlaySound(ChapterOneSound.ВыборЭлементаМИКамни);
        }

        void SelectCell(Cell cell)
        {
            if (selectedStone == null)
                return;

            if (animationIsPlaying)
                return;

            // A stone's id is the id of the cell it occupies, so a match means the cell is taken.
            if (stones.Any(stone => stone.id == cell.id))
                return;

            // A move is refused unless the ids differ by 1 or 10, one side is cell 11 and the
            // other is in the 20s, or both share a tens digit and differ by 7. Example: 21 to 28
            // passes the last test, and 11 to 24 passes the second.
            if ((Mathf.Abs(selectedStone.id - cell.id) != 1 && Mathf.Abs(selectedStone.id - cell.id) != 10) &&
                (!(cell.id == 11 && selectedStone.id / 10 == 2)) &&
                (!(selectedStone.id == 11 && cell.id / 10 == 2)) &&
                !(cell.id / 10 == selectedStone.id / 10 && Mathf.Abs(selectedStone.id - cell.id) == 7))
                return;

            StartCoroutine(Animation(selectedStone, cell));

            selectedStone.Highlight(false);
            selectedStone = null;
        }

        IEnumerator Animation(Stone stone, Cell cell)
        {
            GameManager.PlaySound(ChapterOneSound.ПеремещениеЭлементаМИКамни);
            animationIsPlaying = true;
            // The id changes at once, so while the stone is moving its target cell already counts
            // as occupied.
            stone.id = cell.id;

            // Stones are kept at z -2, the same depth Randomize uses.
            StartCoroutine(Utils.MoveFromTo(stone.transform.localPosition,
                new Vector3(cell.transform.localPosition.x, cell.transform.localPosition.y, -2f), stone.transform, 1f));

            yield return new WaitForSeconds(1f);

            // Input reopens only after the fixed one-second wait, which matches the move duration.
            animationIsPlaying = false;

            CheckWin();
        }

        void Randomize()
        {
            List<int> indexList = new List<int>();

            cells.ForEach(cell => indexList.Add(cell.id));

            stones.ForEach(stone =>
            {
                int rnd = UnityEngine.Random.Range(0, indexList.Count);

                Cell target = cells.FirstOrDefault(cell => cell.id == indexList[rnd]);

                // No stone may start on cell 11, so the draw repeats until another cell comes up.
                while (target.id == 11)
                {
                    rnd = UnityEngine.Random.Range(0, indexList.Count);

                    target = cells.FirstOrDefault(cell => cell.id == indexList[rnd]);
                }

                stone.transform.localPosition = new Vector3(target.transform.localPosition.x,
                    target.transform.localPosition.y,
                    -2f);

                stone.id = target.id;

                // Removing the drawn id keeps two stones from being placed on the same cell.
                indexList.RemoveAt(rnd);
            });
        }

        void CheckWin()
        {
            if (stones.All(stone => stone.CheckWin()))
                Win();
        }



        public override void Reset()
        {
            StopAllCoroutines();

            Randomize();

            // StopAllCoroutines can halt Animation before it clears the flag, so it is cleared
            // here.
            animationIsPlaying = false;

            if (selectedStone != null)
            {
                selectedStone.Highlight(false);
                selectedStone = null;
            }
        }


        protected override void Skip()
        {
            base.Skip();

            // Each stone jumps back to its scene position recorded in Awake.
            stones.ForEach(stone => stone.Skip());

            Win();
        }

        void OnDestroy()
        {
            stones.ForEach(stone => stone.Action -= SelectStone);
            cells.ForEach(cell => cell.Action -= SelectCell);
        }


        protected override void Win()
        {
            base.Win();

            if (winEvent != null)
                winEvent.Invoke();
        }
    }
}
