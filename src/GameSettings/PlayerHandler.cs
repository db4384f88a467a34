/*
 * Draws one profile row: its numbered name, and a selected or unselected look set by toggling the
 * delete button and recolouring the name and the select button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameSettings
{
    public class PlayerHandler : MonoBehaviour
    {
        public Text playerNameText;
        public Button deleteProfileButton;
        public Button selectProfileButton;

        public void Initialize(ushort index,string playerName)
        {
            // index is zero-based and shown one-based: index + 1 is summed before the string is
            // joined, so 0 and Player give "1. Player".
            playerNameText.text = index + 1 + ". " + playerName;
        }
        public void Selected()
        {
            selectProfileButton.image.color = Color.white;
            deleteProfileButton.gameObject.SetActive(true);
            // The colour is assigned only if the hex string parses; otherwise the name keeps its
            // previous colour.
            if (ColorUtility.TryParseHtmlString("#C2F3FF", out Color c))
            {
                playerNameText.color = c;
            }
        }
        public void Unselected()
        {
            selectProfileButton.image.color = Color.clear;
            deleteProfileButton.gameObject.SetActive(false);
            if (ColorUtility.TryParseHtmlString("#48B3CE", out Color c))
            {
                playerNameText.color = c;
            }
        }
    }
}
