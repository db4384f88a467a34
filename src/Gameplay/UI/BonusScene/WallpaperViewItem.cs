/*
 * One wallpaper tile: Init sets its preview sprite, and WallpaperView wires the two public buttons
 * to downloads from its two folders.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.UI.BonusScene
{
    public class WallpaperViewItem : MonoBehaviour
    {
        [SerializeField]
        private Image previewImage;
        public UnityEngine.UI.Button button1;
        public UnityEngine.UI.Button button2;

        public void Init(Sprite sprite)
        {
            previewImage.sprite = sprite;
        }
    }
}
