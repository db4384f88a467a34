/*
 * One page button. Its image switches between the normal and selected sprites, and its id is
 * assigned by NavigationPanel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.UI
{
    public class NavigationPanelItem : MonoBehaviour
    {
        public int id;
        public UnityEngine.UI.Button button;

        [SerializeField] private Image image;
        [SerializeField] private Sprite normalSprite;
        [SerializeField] private Sprite selectedSprite;
        
        public void Select(bool flag = true)
        {
            image.sprite = flag ? selectedSprite : normalSprite;
        }
    }
}
