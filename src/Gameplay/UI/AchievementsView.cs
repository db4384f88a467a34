/*
 * Builds one item per achievement from localization data and shows them six to a page, using the
 * navigation panel to switch pages. UpdateAchievements sets each item's unlocked state from the
 * saved flags, matched by index.
 */
using System;
using System.Linq;
using UnityEngine;
using Data;
using System.Collections.Generic;

namespace Gameplay.UI
{
    public class AchievementsView : MonoBehaviour
    {
        [SerializeField] private NavigationPanel navigationPanel;
        [SerializeField] private GameObject content;
        [SerializeField] private AchievementsViewItem achievementsViewItemPrefab;

        private int currentPageNumber = 1;
        private int pageSize = 6;
        private List<AchievementsViewItem> items = new List<AchievementsViewItem>();

        private int numberOfPages;
        
        public void UpdateAchievements()
        {
            for (var i = 0; i < items.Count; i++)
            {
                // Items beyond the saved-data length keep their current sprite; items and save
                // data must share the same order.
                if (i < Utils.AchievementsSaveData.Length)
                {
                    items[i].Activate(Utils.AchievementsSaveData[i]);
                }
            }
        }
        
        private void Start()
        {
            GameSettings.Localization.DataManager.GetAchievements.ToList().ForEach(achievement =>
            {
                AchievementsViewItem item =
                    Instantiate(achievementsViewItemPrefab, content.transform);
                item.Init(achievement.activeImage, achievement.inactiveImage, achievement.titleId, achievement.descriptionId);
                items.Add(item);
            });
            // Only the first page, indices 0 to 5, is visible at start.
            items.Where((item, i) => i >= pageSize).ToList().ForEach(item => item.gameObject.SetActive(false));
            
            // Rounds up, so 13 achievements give 3 pages and zero achievements give 0 pages.
            numberOfPages = (int) Math.Ceiling((double) items.Count / pageSize);
            navigationPanel.SpawnItems(numberOfPages);
            navigationPanel.Action += ChangePage;
        }
        
        /// <summary>
        /// The panel sends zero-based ids while pages are one-based; id 1 shows indices 6 to 11.
        /// The sound plays only when the page actually changes.
        /// </summary>
        private void ChangePage(int id)
        {
            if (currentPageNumber != id + 1)
            {
                GameManager.PlayUISound(UISound.WindowActivity);
            }
            currentPageNumber = id + 1;
            items.ForEach(item => item.gameObject.SetActive(false));
            items.Where((item, i) => i >= (currentPageNumber - 1) * pageSize && i < currentPageNumber * pageSize)
                .ToList().ForEach(item => item.gameObject.SetActive(true));
        }
    }
}
