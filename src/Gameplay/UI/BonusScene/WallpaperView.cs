/*
 * Bonus-scene gallery that shows wallpapers in pages of four and copies a chosen one from
 * StreamingAssets to a Wallpaper folder under the user's documents. Start builds one item per
 * WallpaperData with two buttons, one for each source folder, and hides every item after the first
 * page. It then gives the page count to the NavigationPanel, whose Action calls ChangePage with a
 * zero-based page index. Each download first shows a popup naming the save folder for three
 * seconds, then copies the file only if the source exists and the target does not.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.UI.BonusScene
{
    public class WallpaperView : MonoBehaviour
    {
        [SerializeField]
        private NavigationPanel navigationPanel;
        [SerializeField]
        private WallpaperData[] wallpapers;
        [SerializeField]
        private WallpaperViewItem wallpaperViewItemPrefab;
        [SerializeField]
        private GameObject content;
        [SerializeField]
        private CanvasGroup popup; 
        [SerializeField]
        private Text message;

        private List<WallpaperViewItem> items = new List<WallpaperViewItem>();
        private int numberOfPages;
        /// <summary>
        /// One-based page number; ChangePage converts the panel's zero-based id.
        /// </summary>
        private int currentPageNumber = 1;
        private int pageSize = 4;
        private string getWallpaperPath;
        private string saveWallpaperPath;
        private string firstFolderName = "1920";
        private string secondFolderName = "1600";
        private Coroutine popupCoroutine;

        [Serializable]
        public class WallpaperData
        {
            public Sprite previewImage;
            public string fileName;
        }

        private void Start()
        {
            getWallpaperPath = Path.Combine(Application.streamingAssetsPath, "Wallpaper");
            if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
            {
                // On macOS an extra Documents folder is added under the MyDocuments path.
                saveWallpaperPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Documents", "A_Tale_for_Anna_CE", "Wallpaper");
            }
            else
            {
                saveWallpaperPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "A_Tale_for_Anna_CE", "Wallpaper");
            }

            wallpapers.ToList().ForEach(wallpaper => {
                var wallpaperViewItem = Instantiate(wallpaperViewItemPrefab, content.transform);
                wallpaperViewItem.Init(wallpaper.previewImage);
                // The lambdas capture this iteration's wallpaper, so each button copies its own
                // file.
                wallpaperViewItem.button1.onClick.AddListener(() => DownloadImage(firstFolderName, wallpaper.fileName));
                wallpaperViewItem.button2.onClick.AddListener(() => DownloadImage(secondFolderName, wallpaper.fileName));
                wallpaperViewItem.gameObject.SetActive(true);

                items.Add(wallpaperViewItem);
            });

            items.Where((item, i) => i >= pageSize).ToList().ForEach(item => { item.gameObject.SetActive(false); });

            // Example: 10 wallpapers give ceil(10 / 4) = 3 pages.
            numberOfPages = (int)Math.Ceiling((double)items.Count / pageSize);
            navigationPanel.SpawnItems(numberOfPages);
            navigationPanel.Action += ChangePage;
        }

        private void ChangePage(int id)
        {
            // The sound plays only when the page actually changes.
            if (currentPageNumber != id + 1)
            {
                GameManager.PlayUISound(UISound.WindowActivity);
            }
            currentPageNumber = id + 1;
            items.ForEach(item => { item.gameObject.SetActive(false); });
            // Example: id 2 is page 3, which shows items 8 to 11.
            items
            .Where((item, i) => i >= ((currentPageNumber - 1) * pageSize) && i < (currentPageNumber * pageSize))
            .ToList()
            .ForEach(item => { item.gameObject.SetActive(true); });
        }

        private void DownloadImage(string folderName, string fileName)
        {
            // popup
            if (!message.text.EndsWith(saveWallpaperPath))
            {
                message.text += saveWallpaperPath;
            }

            // A running hide timer is stopped so that a new click gets the full three seconds.
            if (popupCoroutine != null)
            {
                StopCoroutine(popupCoroutine);
            }

            popup.alpha = 1;
            popupCoroutine = StartCoroutine(Utils.DelayedAction(3, () => popup.alpha = 0, true));

            // check file
            if (!File.Exists(Path.Combine(getWallpaperPath, folderName, fileName)) || File.Exists(Path.Combine(saveWallpaperPath, folderName, fileName)))
            {
                // A missing source or an existing copy ends the download here, after the popup has
                // already shown; existing files are never overwritten.
                return;
            }

            if (!Directory.Exists(Path.Combine(saveWallpaperPath, folderName)))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(Path.Combine(saveWallpaperPath, folderName));
            }

            File.Copy(Path.Combine(getWallpaperPath, folderName, fileName), Path.Combine(saveWallpaperPath, folderName, fileName));
        }
    }
}
