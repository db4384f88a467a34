/*
 * Shows a localized description while this component is enabled, using one description object
 * shared by every instance. The first Awake instantiates that object from its own prefab and
 * records the object's position, and each instance fetches its own translated text by
 * DescriptionId. OnEnable writes that text, shows the object and plays its animation; OnDisable
 * hides it and restores the recorded position.
 */
using Gameplay.Animation;
using GameSettings.Localization;
using UnityEngine;

namespace Gameplay.Games.Util
{
    public class GameDescription : MonoBehaviour
    {
        public GameObject DescriptionPrefab;
        public int        DescriptionId;

        private string     _description;
        private static GameObject _descriptionObj = null;

        private static Vector3 _startPosition;

        private void Awake()
        {
            if (_descriptionObj == null)
            {
                _descriptionObj = Instantiate(DescriptionPrefab);
                _descriptionObj.SetActive(false);
                _startPosition = _descriptionObj.transform.position;
            }
            _description = DataManager.GetTranslate(DescriptionId);
        }

        private void OnEnable()
        {
            _descriptionObj.GetComponent<TextMesh>().text = _description;
            _descriptionObj.SetActive(true);
            _descriptionObj.GetComponent<MyAnimation>().PlayAnimation(false);
        }

        private void OnDisable()
        {
            _descriptionObj.SetActive(false);
            _descriptionObj.transform.position = _startPosition;
        }
    }
}
