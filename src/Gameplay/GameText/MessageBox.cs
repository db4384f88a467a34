/*
 * Writes the localized string for a text id into the assigned TextMesh.
 */
using UnityEngine;

using GameSettings.Localization;

namespace Gameplay.GameText
{
    public class MessageBox : MonoBehaviour
    {
        public TextMesh TextMesh;

        public void SetText(int textId)
        {
            TextMesh.text = DataManager.GetTranslate(textId);
        }
    }
}
