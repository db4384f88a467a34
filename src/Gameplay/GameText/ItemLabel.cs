/*
 * Fills the TextMesh with a localized name, then sizes BackPlane to twice the rendered text width
 * and a fixed 0.7 height. The bounds are read after the text is set.
 */
using UnityEngine;

using GameSettings.Localization;

namespace Gameplay.GameText
{
    public class ItemLabel : MonoBehaviour
    {
        public GameObject BackPlane;

        private Bounds _bounds;

        public void Init(int nameId)
        {
            gameObject.GetComponent<TextMesh>().text = DataManager.GetTranslate(nameId);

            _bounds = gameObject.GetComponent<Renderer>().bounds;

            Vector3 textBackPlaneSize = new Vector2(_bounds.size.x * 2, 0.7f);
            BackPlane.transform.localScale = textBackPlaneSize;
        }
    }
}
