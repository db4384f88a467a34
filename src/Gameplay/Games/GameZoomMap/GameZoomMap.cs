/*
 * Runs a map puzzle of circle fragments that must be both placed and rotated. A circle already on
 * its target position turns 45 degrees per click. Otherwise the first click enlarges and remembers
 * a circle, and a second click on a circle at a different position swaps their places and position
 * ids. Each move turns off every collider for one second, then turns them back on and runs
 * CheckWin, which updates each circle's condition and wins once all circles report CheckWin.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.Events;


using Gameplay.Games;

namespace Gameplay.Games.GameZoomMap
{
    public class GameZoomMap : AbstractGame
    {
        public UnityEvent winEvent; // Ивент, который будет вызван при победе

        [SerializeField]
        Circle[] circles;
        Circle previousCircle;


        public void SelectedCircle(Circle circle)
        {
            // A finished circle ignores clicks.
            if (circle.CheckWin())
                return;

            if (circle.CheckWinPosition())
            {
                RotateCircle(circle);
                return;
            }

            if (previousCircle != null)
            {
                // The enlargement from the first click is undone whether or not a swap follows.
                previousCircle.transform.localScale = new Vector3(1f, 1f, 1f);

                if (previousCircle.currentPositionId != circle.currentPositionId)
                {
                    // The clicked circle's id is saved before it is overwritten so the two ids can
                    // be exchanged.
                    int clickedCircleId = circle.currentPositionId;

                    SwapCircles(circle.transform, previousCircle.transform);

                    circle.currentPositionId = previousCircle.currentPositionId;
                    previousCircle.currentPositionId = clickedCircleId;

                    circle.Raise();
                    previousCircle.Raise();

                    // previousCircle is cleared below before the delayed action runs, so the
                    // lambda keeps its own reference.
                    Circle tempPreviousCircle = previousCircle;

                    StartCoroutine(Utils.DelayedAction(1f, () =>
                    {
                        // After the one-second flight all circles are lowered; the placement sound
                        // plays if either swapped circle landed on its target.
                        circles.ToList().ForEach(c => c.Lower());

                        if (circle.CheckWinPosition() || tempPreviousCircle.CheckWinPosition())
                            GameManager.PlaySound(ChapterOneSound.ФрагментУстановленНаСвоеМесто);
                    }));


                }
                else
                {
                    GameManager.PlaySound(ChapterOneSound.ВыборФрагмента);
                }

                previousCircle = null;

                return;
            }

            circle.transform.localScale = new Vector3(1.2f, 1.2f, 1f);

            previousCircle = circle;

            GameManager.PlaySound(ChapterOneSound.ВыборФрагмента);
        }


        void RotateCircle(Circle circle)
        {
            GameManager.PlaySound(ChapterOneSound.ВращенияФрагмента);

            // Each turn subtracts 45 degrees from the current z angle over one second, so eight
            // turns make a full circle.
            StartCoroutine(Utils.RotateFromTo(circle.transform, circle.transform.localRotation.eulerAngles.z, circle.transform.localRotation.eulerAngles.z - 45f, 1f));

            StartCoroutine(Utils.DelayedAction(1f, () =>
            {
                if (circle.CheckWin())
                {
                    GameManager.PlaySound(ChapterOneSound.ФрагментУстановленВерно);
                }

            }));

            ShortDisableColliders(1f);
        }

        void SwapCircles(Transform circle1, Transform circle2)
        {
            GameManager.PlaySound(ChapterOneSound.ПерелетФрагмента);

            Vector3 circle1LocalPosition = circle1.localPosition;
            Vector3 circle2LocalPosition = circle2.localPosition;

            StartCoroutine(Utils.MoveFromTo(circle1LocalPosition, circle2LocalPosition, circle1, 1f));
            StartCoroutine(Utils.MoveFromTo(circle2LocalPosition, circle1LocalPosition, circle2, 1f));

            ShortDisableColliders(1f);
        }

        void CheckWin()
        {
            circles.ToList().ForEach(c => c.CheckCondition());

            if (!circles.All(c => c.CheckWin()))
                return;

            Win();
        }

        void ShortDisableColliders(float duration = 1f)
        {
            DisableColliders(false);

            // Colliders come back and the win check runs only once the move has finished, so a
            // half-done swap or turn is never judged.
            StartCoroutine(Utils.DelayedAction(duration, () =>
            {
                DisableColliders(true);
                CheckWin();
            }));
        }

        /// <summary>
        /// Called with false to block clicks and with true to restore them, as
        /// ShortDisableColliders uses it.
        /// </summary>
        void DisableColliders(bool disableFlag = false)
        {
            circles.ToList().ForEach(circle => circle.DisableCollider(disableFlag));
        }


        protected override void Skip()
        {
            // As in Reset, a move still under way must not carry on or win again after the skip.
            StopAllCoroutines();
            circles.ToList().ForEach(circle =>
            {
                // Each circle takes the starting position of the circle whose startPositionId
                // equals its own target, and its id and rotation are then set to match.
                circle.SetPosition(circles.FirstOrDefault(c => c.startPositionId == circle.targetPositionId).startPosition);
                circle.currentPositionId = circle.targetPositionId;
                circle.transform.localRotation = Quaternion.identity;
                circle.SetCondition(3);
            });

            base.Skip();
            Win();
        }


        public override void Reset()
        {
            // Stopping coroutines keeps a pending delayed action from turning colliders back on or
            // calling CheckWin after the reset.
            StopAllCoroutines();

            circles.ToList().ForEach(c => c.Reset());

            previousCircle = null;
        }



        protected override void Win()
        {
            base.Win();

            if (winEvent != null)
                winEvent.Invoke();
        }
    }
}
