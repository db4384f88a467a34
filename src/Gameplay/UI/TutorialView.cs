/*
 * Tutorial panel whose pages are switched through a navigation panel. OpenView toggles the panel,
 * using blocksRaycasts as its open state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay.UI
{
    public class TutorialView : MonoBehaviour
    {
        [SerializeField] private NavigationPanel navigationPanel;
        [SerializeField] private List<GameObject> pages;
        [SerializeField] private CanvasGroup tutorialView;
        
        public void OpenView()
        {
            if (tutorialView.blocksRaycasts)
            {
                // ESC is handled only while the panel is open: the handler is added on opening and
                // removed on closing.
                GameManager.pressedESC -= OnEscPressed;
                StartCoroutine(Utils.FadeCanvasGroup(false, tutorialView));
                tutorialView.blocksRaycasts = false;
            }
            else
            {
                StartCoroutine(Utils.FadeCanvasGroup(true, tutorialView));
                tutorialView.blocksRaycasts = true;
                GameManager.pressedESC += OnEscPressed;
            }

        }

        void Start()
        {
            // Only the first page is activated here. Other pages keep their scene state until
            // ChangePage deactivates all but the chosen one.
            pages[0].SetActive(true);
            navigationPanel.SpawnItems(pages.Count);
            navigationPanel.Action += ChangePage;
        }

        void ChangePage(int id)
        {
            // The sound plays only when the chosen page was not already active.
            if (!pages[id].activeSelf) GameManager.PlayUISound(UISound.WindowActivity);
            pages.ForEach(page => page.SetActive(false));
            pages[id].SetActive(true);
        }
        
        void OnEscPressed()
        {
            // ESC is passed on to GameManager.Inventory.TutorialView instead of closing the panel
            // here.
            GameManager.Inventory.TutorialView();
        }
    }
}
