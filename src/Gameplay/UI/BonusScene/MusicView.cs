/*
 * Lists soundtrack entries five per page, plays one track at a time and copies track files to a
 * per-user folder on request. Start builds the folder paths and one MusicViewItem per MusicData,
 * wiring its download and play buttons. PlaySong and the StopSound coroutine share previousSound
 * and stopSoundCoroutine. The playing item shows its stop sprite until the clip ends, it is
 * pressed again, another item is chosen or OnCloseMusicView runs.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace Gameplay.UI.BonusScene
{
    public class MusicView : MonoBehaviour
    {
        [Serializable]
        public class MusicData
        {
            public AudioClip sound;
            public short titleId;
            public string fileName;
        }
        
        [SerializeField] private NavigationPanel navigationPanel;
        [SerializeField] private MusicData[] sounds;
        [SerializeField] private MusicViewItem musicViewItemPrefab;
        [SerializeField] private GameObject content;

        [SerializeField] private CanvasGroup popup;
        [SerializeField] private Text message;
        

        private int numberOfPages;
        private MusicViewItem previousSound;

        private Coroutine stopSoundCoroutine;

        private string getSongsPath;
        private string saveSongsPath;
        
        private List<MusicViewItem> items = new List<MusicViewItem>();
        private int currentPageNumber = 1;
        private int pageSize = 5;

        private Coroutine popupCoroutine;
        
        public void OnCloseMusicView()
        {
            // Cancels the pending end-of-clip callback so it cannot reset an item after the view
            // has closed.
            if (stopSoundCoroutine != null) StopCoroutine(stopSoundCoroutine);
            GameManager.StopSound();
            if (previousSound != null) previousSound.SwitchImage();
            previousSound = null;
        }
        
        void Start()
        {
            // Source files are read from the Sounds folder under StreamingAssets. On Windows the
            // copies go under Documents in the user profile, and elsewhere directly under the
            // profile.
            getSongsPath = Path.Combine(Application.streamingAssetsPath, "Sounds");
            if (Application.platform == RuntimePlatform.WindowsPlayer ||
                Application.platform == RuntimePlatform.WindowsEditor)
            {
                saveSongsPath = Path.Combine (Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents", "A_Tale_for_Anna_CE", "Sounds");
            }
            else
            {
                saveSongsPath =  Path.Combine (Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "A_Tale_for_Anna_CE", "Sounds");
            }
            
            sounds.ToList().ForEach(sound =>
            {
                var i = Instantiate(musicViewItemPrefab, content.transform);
                i.Init(sound.titleId);
                
                // Each ForEach call captures its own sound and item, so every button acts on its
                // own entry.
                i.downloadButton.onClick.AddListener(() => { DownloadSong(sound.fileName); });
                i.playButton.onClick.AddListener(() => { PlaySong(sound.sound, i);  });
                i.gameObject.SetActive(true);
                
                items.Add(i);
            });
            
            // Only the first page stays active; all items were activated above.
            items.Where((item, i) => i >= pageSize).ToList().ForEach(item => item.gameObject.SetActive(false));
            
            numberOfPages = (int)Math.Ceiling((double)items.Count / pageSize);
            
            navigationPanel.SpawnItems(numberOfPages);
            navigationPanel.Action += ChangePage;
        }

        void ChangePage(int id)
        {
            if (currentPageNumber != id + 1) GameManager.PlayUISound(UISound.WindowActivity);
            currentPageNumber = id + 1;
            
            items.ForEach(item => item.gameObject.SetActive(false));
            items.Where((item, i) => i >= (currentPageNumber - 1) * pageSize && i < currentPageNumber * pageSize)
                .ToList().ForEach(item => item.gameObject.SetActive(true));
        }

        void DownloadSong(string fileName)
        {
            // Appends the target folder to the message only once, because later calls find the
            // text already ending with it.
            if (!message.text.EndsWith(saveSongsPath)) message.text += saveSongsPath;
            
            // Restarting the timer keeps the popup visible for 3 seconds after the latest click.
            if (popupCoroutine != null) StopCoroutine(popupCoroutine);
            
            popup.alpha = 1;
            popupCoroutine = StartCoroutine(Utils.DelayedAction(3f, () =>
            {
                popup.alpha = 0;
            }));

            // The popup is shown even when nothing is copied, since a missing source or an
            // existing copy returns here. An existing copy is therefore never overwritten, which
            // also keeps File.Copy from throwing on an existing target.
            if (!File.Exists(Path.Combine(getSongsPath, fileName)) || File.Exists(Path.Combine(saveSongsPath, fileName))) return;
            
            if(!Directory.Exists(saveSongsPath))
            {
                Directory.CreateDirectory(saveSongsPath);
            }
            
            File.Copy(Path.Combine(getSongsPath, fileName), Path.Combine(saveSongsPath, fileName));
        }
        

        void PlaySong(AudioClip clip, MusicViewItem item)
        {
            // Pressing the playing item again stops playback and clears previousSound. Pressing
            // another item resets the old item's sprite and falls through to play the new clip.
            if (previousSound != null)
            {
                previousSound.SwitchImage();
                if (previousSound == item)
                {
                    if (stopSoundCoroutine != null) StopCoroutine(stopSoundCoroutine);
                    GameManager.StopSound();
                    previousSound = null;
                    return;
                }
            }

            GameManager.PlaySound(clip);
            if (stopSoundCoroutine != null) StopCoroutine(stopSoundCoroutine);
            // The stop timer uses clip.length, so a 95-second clip resets its item after 95
            // seconds unless the timer is cancelled first.
            stopSoundCoroutine = StartCoroutine(StopSound(clip.length));
            item.SwitchImage(true);
            previousSound = item;
        }

        /// <summary>
        /// Ends playback after the given seconds and returns the playing item to its play sprite.
        /// </summary>
        private IEnumerator StopSound(float time)
        {
            yield return new WaitForSeconds(time);
            GameManager.StopSound();
            if (previousSound != null)
                previousSound.SwitchImage();
            previousSound = null;
        }
    }
}
