/*
 * Lets a UI puzzle piece be dragged inside a rectangle and turned by clicks, and reports both to
 * its PuzzleGame. OnBeginDrag records the pointer-to-piece offset and moves the piece under
 * puzzle.topRoot. OnDrag follows the pointer, clamped to the border rectangle. OnEndDrag hands the
 * piece to puzzle.RelocateGObj and then puts it back under the shared parent. The borders and the
 * parent are static: the first piece whose Start runs captures them, and every piece then uses the
 * same values.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Gameplay.Games
{
    public class DragAndDropPuzzle : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
    {
        public  PuzzleGame puzzle;
        public  Image      puzzleImage;
        public  byte       PuzzleIndex { get; set; }
        private Vector2    _deltaXy;
        /// <summary>
        /// Upper-left corner of the drag area in world space; _rightBorder is the lower-right
        /// corner, since OnDrag clamps X between the two and Y from this top down to that bottom.
        /// </summary>
        private static Vector2 _leftBorder  = Vector2.zero;
        private static Vector2 _rightBorder = Vector2.zero;
        private        Vector2 _startPosition;

        // when user move puzzle, we set position if it's valid
        // else we drag back to start position
        private Vector2        _validPosition;
        private bool           _isMoved;
        private static Transform _puzzlesParent;

        public void Start()
        {
            // Zero means the borders have not been read yet, so only the first piece to start
            // copies them.
            if (_leftBorder == Vector2.zero) 
            {
                _leftBorder  = puzzle.leftBorder.position;
                _rightBorder = puzzle.rightBorder.position;
            }

            _startPosition = transform.localPosition;
            _validPosition = _startPosition;

            if (_puzzlesParent == null)
            {
                _puzzlesParent = transform.parent;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // The offset from pointer to piece is added back in OnDrag, so the piece keeps its
            // grab point and its pivot does not jump to the cursor.
            _deltaXy = transform.position - puzzle.sceneCamera.ScreenToWorldPoint(Input.mousePosition);
            transform.SetParent(puzzle.topRoot.transform);
            GameManager.PlayUISound(UISound.PuzzleTaken);
        }


        public void OnDrag(PointerEventData eventData)
        {
            var screenMouse = puzzle.sceneCamera.ScreenToWorldPoint(Input.mousePosition);
            var screenPosX  = screenMouse.x + _deltaXy.x;
            var screenPosY  = screenMouse.y + _deltaXy.y;

            // Example: with borders (-5, 3) and (5, -3), a pointer at (7, 1) and a zero offset,
            // the piece goes to (5, 1); keeping the z value leaves the draw depth unchanged.
            if (screenPosX <= _leftBorder.x)
                screenPosX = _leftBorder.x;
            else if (screenPosX >= _rightBorder.x)
                screenPosX = _rightBorder.x;

            if (screenPosY >= _leftBorder.y)
                screenPosY = _leftBorder.y;
            else if (screenPosY <= _rightBorder.y)
                screenPosY = _rightBorder.y;

            transform.position = new Vector3(screenPosX, screenPosY, transform.position.z);

            _isMoved = true;
        }


        public void OnEndDrag(PointerEventData eventData)
        {
            // if we move puzzle, we don't catch it on the current node
            if (!_startPosition.Equals(_validPosition))
                puzzle.ClearNodeFlag(new Vector2(_validPosition.x, _validPosition.y));

            // Runs after the flag of the last valid node is cleared and before the piece is
            // reparented away from topRoot.
            puzzle.RelocateGObj(this);

            transform.SetParent(_puzzlesParent);
            _isMoved = false;
            GameManager.PlayUISound(UISound.PuzzleRelease);
        }


        public void OnPointerClick(PointerEventData eventData)
        {
            // when we only try to move forward or move backward puzzles, we shouldn't turn it
            if (_isMoved)
                return;

            // Rounding to whole degrees before adding 90 stops float drift from building up over
            // many turns; for example, z 89.9997 becomes 90, so the piece turns to 180.
            var delta = Quaternion.Euler(0, 0, Mathf.Round(transform.localRotation.eulerAngles.z) + 90);
            transform.localRotation = delta;

            puzzle.CheckWin(PuzzleIndex, false);
            GameManager.PlayUISound(UISound.PuzzleTurn);
        }

        public void SetValidPosition(Vector3 position)
        {
            _validPosition = position;
        }

        /// <summary>
        /// Makes the current spot both the start and the last valid spot, which
        /// RestoreStartPosition and OnEndDrag's comparison then use.
        /// </summary>
        public void SetNewDefaultPositions()
        {
            var pos = transform.localPosition;
            _validPosition  = pos;
            _startPosition  = pos;
        }

        public void RestoreStartPosition()
        {
            transform.localPosition = _startPosition;
            _validPosition = _startPosition;
        }
    }
}
