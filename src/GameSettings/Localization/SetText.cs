/*
 * Shows the translation for stringId in the sibling Text once at Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameSettings.Localization
{
    public class SetText : MonoBehaviour
    {
        public short stringId;

        private Text _text;

        private void Awake()
        {
            _text = GetComponent<Text>();
        }

        private void Start() 
        {
            ShowText();
        }

        private void ShowText()
        {
            string translatedText = DataManager.GetTranslate(stringId);
            // GetTranslate returns the empty string for an unknown ID, so a bad stringId shows the
            // placeholder instead of blank text.
            if (string.IsNullOrEmpty(translatedText))
            {
                _text.text = "Text error!";
                return;
            }
            _text.text = translatedText;
        }
    }
}
