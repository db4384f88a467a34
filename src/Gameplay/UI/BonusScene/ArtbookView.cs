/*
 * Shows one artbook page at a time. Start activates the first item, deactivates the rest and asks
 * the navigation panel for one entry per item. The panel's Action then switches pages by index,
 * and at least one item is required.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Gameplay.UI.BonusScene
{
    public class ArtbookView : MonoBehaviour
    {
        [SerializeField] private NavigationPanel navigationPanel;
        [SerializeField] private List<ArtbookViewItem> items;

        private ArtbookViewItem currentItem;
        
        void Start()
        {
            currentItem = items[0];
            currentItem.gameObject.SetActive(true);
            items.Where((item, i) => i > 0).ToList().ForEach(item => item.gameObject.SetActive(false));
            
            navigationPanel.SpawnItems(items.Count);
            navigationPanel.Action += ChangePage;
        }

        void ChangePage(int id)
        {
            // The sound plays only when the chosen page differs from the current one, and the old
            // page's descriptions are closed before it is hidden.
            if (currentItem != items[id]) GameManager.PlayUISound(UISound.WindowActivity);
            currentItem.HideDescription();
            currentItem.gameObject.SetActive(false);
            currentItem = items[id];
            currentItem.gameObject.SetActive(true);
        }
        
        public void HideFullScreenImage()
        {
            currentItem.ShowFullScreenImage(false);
        }
    }
}
