/*
 * Runs a sliding puzzle on a 5x5 grid: the selected crystal slides in a chosen direction until the
 * next cell is a wall, another crystal or the grid edge. DragCrystal updates board first, then
 * MoveCrystal animates the crystal's transform by cubeHeight per cell and turns off every
 * collider. MoveCrystal hands CheckWin to the move coroutine; CheckWin turns the colliders back on
 * and wins once each crystal sits on its winning cell. Reset rebuilds board from startingPositions
 * and the transforms from positions captured in Start, so crystals and startingLocalPositions must
 * share indices.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;


using Gameplay.Games;

namespace Gameplay.Games.GameSpotlight
{
    public class GameSpotlight : AbstractGame
    {
        public UnityEvent winEvent; // Ивент, который будет вызван при победе

        [SerializeField]
        List<Collider2D> crystals;
        [SerializeField]
        List<Collider2D> buttons;
        [SerializeField]
        List<SpriteRenderer> highlightedCrystals;
        [SerializeField]
        float cubeHeight; //the height is the same for all cubes

        /// <summary>
        /// Grid indexed [row, column]: -1 is a wall that is never cleared, 0 is an empty cell, and
        /// the crystal with id n is stored as n + 1, so 0 stays free to mean empty.
        /// </summary>
        sbyte[,] board;
        /// <summary>
        /// Tuples are (stored cell value, row, column), so (1, 1, 0) puts crystal 0 at row 1,
        /// column 0.
        /// </summary>
        List<(sbyte, sbyte, sbyte)> startingPositions;
        /// <summary>
        /// Tuples are (crystal id, row, column), unlike startingPositions; all three crystals win
        /// on row 2, in the columns they start in.
        /// </summary>
        List<(sbyte, sbyte, sbyte)> winingPositions;

        /// <summary>
        /// Index into crystals and highlightedCrystals, or -1 when nothing is selected.
        /// </summary>
        sbyte selectedCrystal;
        /// <summary>
        /// Filled in Start with one entry per crystal in list order; Reset and Skip read it by
        /// crystal index.
        /// </summary>
        List<Vector3> startingLocalPositions;


        void Start()
        {
            crystals.ForEach(c => startingLocalPositions.Add(c.transform.localPosition));
        }

        public GameSpotlight()
        {
            board = new sbyte[,]{ { -1, -1,  0,  0, -1},
                                  { 1,  0,  2,  0,  3},
                                  { 0, -1,  0,  0,  0},
                                  { 0,  0,  0, -1,  0},
                                  { -1, 0,  0,  0, -1}};

            startingPositions = new List<(sbyte, sbyte, sbyte)> { (1, 1, 0),
                                                                  (2, 1, 2),
                                                                  (3, 1, 4)};

            winingPositions = new List<(sbyte, sbyte, sbyte)> { (0, 2, 0),
                                                                (1, 2, 2),
                                                                (2, 2, 4)};

            selectedCrystal = -1;
            startingLocalPositions = new List<Vector3>();
        }

        public void SelectCrystal(int id)
        {
            GameManager.PlaySound(ChapterOneSound.ВыборОтменаЭлементаМИПрожектор);


            // Clicking the selected crystal again clears the selection and its highlight instead
            // of reselecting it.
            if (id == selectedCrystal)
            {
                highlightedCrystals[selectedCrystal].enabled = false;
                selectedCrystal = -1;
                return; //if the same crystal is selected
            }

            selectedCrystal = (sbyte)id;

            // Only one highlight is shown at a time: all are turned off before the new one is lit.
            highlightedCrystals.ForEach(crystal => crystal.enabled = false);
            highlightedCrystals[id].enabled = true;
        }

        public void DragCrystal(int direction)
        {
            // Without a selection there is no crystal to look up, so the direction is ignored.
            if (selectedCrystal == -1)
                return;

            var position = GetPosition(selectedCrystal);
            sbyte posX = position.Item1;
            sbyte posY = position.Item2;

            // Each case walks from the crystal's cell toward the edge and stops on the last free
            // cell, breaking when the next cell is out of range or nonzero. Example: crystal 0 at
            // (1, 0) going down passes (2, 0), reaches (3, 0), sees the wall at (4, 0) and moves 2
            // cells.
            switch (direction)
            {
                case 1: //up
                    for (sbyte i = posX; i >= 0; i--)         //goes from the crystal's position to 0
                    {
                        if (i == 0 || board[i - 1, posY] != 0)
                        {
                            MoveCrystal(direction, selectedCrystal, (sbyte)(posX - i));
                            // Clearing the old cell before writing the new one matters when the
                            // distance is 0: both are the same cell, and the reverse order would
                            // erase the crystal.
                            board[posX, posY] = 0;
                            board[i, posY] = (sbyte)(selectedCrystal + 1);                                 break;
                        }
                    }
                    break;
                case 2: //right
                    for (sbyte i = posY; i <= 4; i++)
                    {
                        if (i == 4 || board[posX, i + 1] != 0)
                        {
                            MoveCrystal(direction, selectedCrystal, (sbyte)(i - posY));
                            board[posX, posY] = 0;
                            board[posX, i] = (sbyte)(selectedCrystal + 1);                                 break;
                        }
                    }
                    break;
                case 3: //down
                    for (sbyte i = posX; i <= 4; i++)
                    {
                        if (i == 4 || board[i + 1, posY] != 0)
                        {
                            MoveCrystal(direction, selectedCrystal, (sbyte)(i - posX));
                            board[posX, posY] = 0;
                            board[i, posY] = (sbyte)(selectedCrystal + 1);                                 break;
                        }
                    }
                    break;
                case 4: //left
                    for (sbyte i = posY; i >= 0; i--)
                    {
                        if (i == 0 || board[posX, i - 1] != 0)
                        {
                            MoveCrystal(direction, selectedCrystal, (sbyte)(posY - i));
                            board[posX, posY] = 0;
                            board[posX, i] = (sbyte)(selectedCrystal + 1);                                 break;
                        }
                    }
                    break;
            }
        }

        (sbyte, sbyte) GetPosition(sbyte id)
        {
            // Row-major scan for the cell holding id + 1; (-1, -1) means the crystal is not on the
            // board.
            for (sbyte i = 0; i < 5; i++)
                for (sbyte j = 0; j < 5; j++)
                    if (board[i, j] == id + 1)
                        return (i, j);
            return (-1, -1);
        }

        void MoveCrystal(int direction, sbyte id, sbyte distance)
        {
            // Returning before the colliders are turned off keeps input live, since no animation
            // runs to call CheckWin and turn them back on.
            if (distance == 0)
                return;

            // Crystal and button colliders stay off while the crystal moves, so no new selection
            // or drag can change board mid-animation.
            crystals.ForEach(c => c.enabled = false);
            buttons.ForEach(c => c.enabled = false);

            Transform currentCrystal = crystals[id].transform;
            Vector3 startPos = currentCrystal.localPosition;
            // Each cell takes 0.2 seconds, so a 2-cell slide lasts 0.4 seconds.
            float animationDuration = distance * 0.2f;

            // Row index grows downward, so up adds to local y and down subtracts from it; right
            // and left change x by the same cubeHeight per cell.
            switch (direction)
            {
                case 1: //up
                    StartCoroutine(Utils.MoveFromTo(startPos,
                        new Vector3(startPos.x, startPos.y + cubeHeight * distance, startPos.z),
                        currentCrystal,
                        animationDuration, CheckWin));
                    break;
                case 2: //right
                    StartCoroutine(Utils.MoveFromTo(startPos,
                        new Vector3(startPos.x + cubeHeight * distance, startPos.y, startPos.z),
                        currentCrystal,
                        animationDuration, CheckWin));
                    break;
                case 3: //down
                    StartCoroutine(Utils.MoveFromTo(startPos,
                        new Vector3(startPos.x, startPos.y - cubeHeight * distance, startPos.z),
                        currentCrystal,
                        animationDuration, CheckWin));
                    break;
                case 4: //left
                    StartCoroutine(Utils.MoveFromTo(startPos,
                        new Vector3(startPos.x - cubeHeight * distance, startPos.y, startPos.z),
                        currentCrystal,
                        animationDuration, CheckWin));
                    break;
                default: break;
            }
        }

        void CheckWin()
        {
            // Input is restored here because this is the callback that ends each move animation.
            crystals.ForEach(c => c.enabled = true);
            buttons.ForEach(c => c.enabled = true);

            // Each winning tuple is looked up by crystal id and compared with its row and column;
            // one crystal off its cell blocks the win.
            if (winingPositions.All(p =>
            {
                var current = GetPosition(p.Item1);
                return current.Item1 == p.Item2 && current.Item2 == p.Item3;
            }))
                Win();
        }


        public override void Reset()
        {
            // Stopping coroutines first keeps an unfinished move from overwriting the restored
            // positions or calling CheckWin; colliders are re-enabled below because that callback
            // will not run.
            StopAllCoroutines();

            // Walls are skipped so only crystal and empty cells are cleared before the starting
            // crystals are written back.
            for (sbyte i = 0; i < 5; i++)
                for (sbyte j = 0; j < 5; j++)
                    if (board[i, j] != -1)
                        board[i, j] = 0; //clearing all the board

            startingPositions.ForEach(p => board[p.Item2, p.Item3] = p.Item1); //fill the starting positions

            for (int i = 0; i < crystals.Count; i++)
                crystals[i].transform.localPosition = startingLocalPositions[i];

            crystals.ForEach(c => c.enabled = true);
            buttons.ForEach(c => c.enabled = true);

            highlightedCrystals.ForEach(crystal => crystal.enabled = false);
            selectedCrystal = -1;
        }

        protected override void Win()
        {
            base.Win();

            // With colliders off, the solved puzzle can no longer be changed.
            crystals.ForEach(c => c.enabled = false);
            buttons.ForEach(c => c.enabled = false);

            highlightedCrystals.ForEach(crystal => crystal.enabled = false);

            if (winEvent != null)
                winEvent.Invoke();
        }

        /// <summary>
        /// Each crystal is placed one cubeHeight below its start, one row down, which is row 2 for
        /// crystals starting on row 1.
        /// </summary>
        protected override void Skip()
        {
            //drag all the crystals
            for (int i = 0; i < crystals.Count; i++)
                crystals[i].transform.localPosition = new Vector3(startingLocalPositions[i].x, startingLocalPositions[i].y - cubeHeight, startingLocalPositions[i].z);

            base.Skip();
            Win();
        }
    }
}
