/*
 * Builds a row of page buttons, with optional arrow buttons before and after it. It tracks which
 * button is selected and raises Action with the zero-based id whenever a button or an arrow
 * selects an item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.UI
{
    public class NavigationPanel : MonoBehaviour
    {
        [SerializeField] private NavigationPanelItem itemPrefab;
        [SerializeField] private GameObject content;
        
        [SerializeField] private bool activateArrows;
        [SerializeField] private GameObject leftArrow;
        [SerializeField] private GameObject rightArrow;
        
        private List<NavigationPanelItem> items = new List<NavigationPanelItem>();

        private int currentItemId;

        public event Action<int> Action;
        
        /// <summary>
        /// number must be at least 1, because items[0] is selected at the end.
        /// </summary>
        public void SpawnItems(int number)
        {
            if (activateArrows)
            {
                GameObject lArrow = Instantiate(leftArrow, content.transform);
                lArrow.GetComponent<UnityEngine.UI.Button>()?.onClick.AddListener(SelectLeftArrow);
            }
                
            for (int i = 0; i < number; i++)
            {
                var item = Instantiate(itemPrefab, content.transform);
                // Each id equals the item's list index, which SelectItem relies on when it indexes
                // items by id.
                item.id = i;
                item.button.onClick.AddListener(() => SelectItem(item));
                items.Add(item);
            }

            if (activateArrows)
            {
                GameObject rArrow = Instantiate(rightArrow, content.transform);
                rArrow.GetComponent<UnityEngine.UI.Button>()?.onClick.AddListener(SelectRightArrow);
            }
                
            items[0].Select();
            currentItemId = 0;
        }

        public void DeleteItems()
        {
            items.ForEach(i =>
            {
                // Arrow objects are not in items, so they stay when the items are deleted.
                i.button.onClick.RemoveAllListeners();
                Destroy(i.gameObject);
            });
            items.Clear();
        }
        
        private void SelectItem(NavigationPanelItem item)
        {
            items[currentItemId].Select(false);
            currentItemId = item.id;
            items[currentItemId].Select();
            
            // Fires even when the same item is clicked again; listeners decide whether anything
            // changed.
            Action?.Invoke(item.id);
        }

        private void SelectLeftArrow()
        {
            // The arrows do nothing at either end, so no event is raised there.
            if (currentItemId == 0)
            {
                return;
            }
            
            SelectItem(items.FirstOrDefault(item => item.id == currentItemId - 1));
        }
        
        private void SelectRightArrow()
        {
            if (currentItemId == items.Count - 1)
            {
                return;
            }
            
            SelectItem(items.FirstOrDefault(item => item.id == currentItemId + 1));
        }
    }
}
