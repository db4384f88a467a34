/*
 * Drag handle that maps a volume between 0 and 1 onto the x range between two border transforms.
 * At Start it places itself from the stored volume, and while dragged it writes the volume back
 * through GameManager.
 */
using Gameplay.Logic;
using UnityEngine;

namespace GameSettings
{
    public class VolumeSlider : MonoBehaviour
    {
        public Transform leftBorder;
        public Transform rightBorder;

        public bool soundSlider;

        /// <summary>
        /// Static, so every slider shares it, and only the first one to start fetches it from the
        /// inventory camera.
        /// </summary>
        private static Camera _camera;

        float _x;

        float _deltaX;

        float _positionLx;
        float _positionRx;

        float _positionZ;
        float _positionY;

        void Start()
        {
            if (_camera == null)
            {
                _camera = GameManager.Inventory.inventoryCamera;
            }

            _positionLx = leftBorder.position.x;
            _positionRx = rightBorder.position.x;

            _deltaX = _positionRx - _positionLx;

            Vector3 tempPos = transform.position;
            _positionZ = tempPos.z;
            _positionY = tempPos.y;

            if (soundSlider)
            {
                // With borders at -2 and 2, a volume of 0.75 puts the handle at x = 1.
                transform.position = new Vector3(_deltaX * Utils.SoundVolume + _positionLx, _positionY, _positionZ);
            }
            else
            {
                transform.position = new Vector3(_deltaX * Utils.MusicVolume + _positionLx, _positionY, _positionZ);
            }
        }

        private void OnMouseDrag()
        {
            _x = Mathf.Clamp(_camera.ScreenToWorldPoint(Input.mousePosition).x, _positionLx, _positionRx);

            transform.position = new Vector3(_x, _positionY, _positionZ);

            if (soundSlider)
            {
                // The inverse of the Start mapping; the clamp above keeps the ratio between 0 and
                // 1.
                GameManager.SetSoundVolume((_x - _positionLx) / _deltaX);
            }
            else
            {
                GameManager.SetMusicVolume((_x - _positionLx) / _deltaX);
            }
        }
    }
}
