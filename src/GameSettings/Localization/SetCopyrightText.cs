using UnityEngine;
using UnityEngine.UI;

namespace GameSettings.Localization
{
    public class SetCopyrightText : MonoBehaviour
    {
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
            // The file name is the language's enum name, such as English.txt; a missing file
            // leaves the text empty.
            string path = System.IO.Path.Combine(Application.streamingAssetsPath, "Copyright", DataManager.GetLanguage + ".txt");
            _text.text = System.IO.File.Exists(path)
                ? System.IO.File.ReadAllText(path)
                : "";
        }
    }
}
