/*
 * List row for one music track: Init sets its localized title id. SwitchImage shows the stop
 * sprite when passed true and the play sprite otherwise, which is the default.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Gameplay.UI.BonusScene
{
    public class MusicViewItem : MonoBehaviour
    {
        public UnityEngine.UI.Button playButton;
        public UnityEngine.UI.Button downloadButton;
        [SerializeField] private GameSettings.Localization.SetText setTitleText;
        
        [SerializeField] private Image image;
        [SerializeField] private Sprite playSprite;
        [SerializeField] private Sprite stopSprite;

        public void Init(short titleId)
        {
            setTitleText.stringId = titleId;
        }
        public void SwitchImage(bool flag = false)
        {
            image.sprite = flag ? stopSprite : playSprite;
        }
    }
}
