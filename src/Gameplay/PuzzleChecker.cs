/*
 * Decides whether the puzzle is solved by looking at the PuzzleClick pieces under a parent object.
 * It fires the win event if the puzzle is solved. Otherwise it locks the inventory, fades in a
 * checker panel and lets ESC hide it again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Gameplay;

namespace Gameplay
{
    public class PuzzleChecker : MonoBehaviour
    {
        [SerializeField] private UnityEvent winEvent;
        [SerializeField] private GameObject puzzlesParent;
        [SerializeField] private CanvasGroup puzzleCheckerView;

        public void CheckPuzzles()
        {
            // Called with no arguments, GetComponentsInChildren skips components on inactive
            // objects.
            var puzzles = puzzlesParent.GetComponentsInChildren<PuzzleClick>();

            if (puzzles.Length == 0)
            {
                InvokeWinEvent();
                return;
            }

            var puzzlesList = puzzles.ToList();
            var isWin = puzzlesList.All(p => !p.gameObject.activeSelf);

            if (isWin)
            {
                InvokeWinEvent();
            }
            else
            {
                GameManager.Inventory.lockingZone.SetActive(true);
                puzzleCheckerView.blocksRaycasts = true;
                StartCoroutine(Utils.FadeCanvasGroup(true, puzzleCheckerView, 10));
                // Each failed check adds one subscription, and each hide removes one.
                GameManager.pressedESC += HidePuzzleCheckerView;
            }
        }

        public void HidePuzzleCheckerView()
        {
            GameManager.Inventory.lockingZone.SetActive(false);
            puzzleCheckerView.blocksRaycasts = false;
            StartCoroutine(Utils.FadeCanvasGroup(false, puzzleCheckerView, 10));
            GameManager.pressedESC -= HidePuzzleCheckerView;
        }

        /// <summary>
        /// Цепляется на кнопку, вызывающую событие при правильном составлении пазла
        /// </summary>
        public void InvokeWinEvent()
        {
            // Null-conditional, so a missing event does nothing.
            winEvent?.Invoke();
        }
    }
}
