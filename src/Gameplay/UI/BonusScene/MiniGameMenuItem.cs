/*
 * Menu entry for one mini-game: Init sets its picture and the string id that its SetText component
 * shows. GameMenu attaches the click listener to the public button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.UI.BonusScene
{
    public class MiniGameMenuItem : MonoBehaviour
    {
        public UnityEngine.UI.Button button;
        [SerializeField] private Image image;
        [SerializeField] private GameSettings.Localization.SetText setText;


        public void Init(Sprite sprite, short titleId)
        {
            image.sprite = sprite;
            setText.stringId = titleId;
        }
    }
}
